/*
 * Sends short ASCII command lines to a two-axis motor controller, whose axes are called RA and Dec
 * throughout, and parses its line replies. The link is either a serial port or, when emulation is
 * chosen, the em200 object. All state is static and shared: EZEUSCtrlInit must run first to set
 * the port defaults and create Sprt, then OpenEZEUS opens the link and sets OpenFlag, which every
 * public command checks first. Each public command builds its text in a 32-byte buffer, locks
 * Sprt, calls SendCommand and then one of ReceiveAck, ReceiveInfo or ReceiveOK, and releases the
 * lock before parsing. Numbers travel as fixed-width uppercase hex fields, except the decimal
 * field built by ChangeTrackingRate.
 */
using System;
using System.Threading;
using System.IO.Ports;

namespace EZEUS
{
    public class EZEUSCtrl
	{
        /// <summary>
        /// Gates every public command. Only a successful OpenEZEUS sets it, and CloseEZEUS or
        /// EZEUSCtrlInit clear it.
        /// </summary>
        private static bool OpenFlag = false;
        private static string PortName;
        /// <summary>
        /// Also serves as the lock object for every exchange, so one command and its reply finish
        /// before another thread can write. It is null until EZEUSCtrlInit runs.
        /// </summary>
        private static SerialPort Sprt;
        private static int BaudRate;
        private static int DataBits;
        private static Parity Parity;
        private static StopBits StopBits;
        /// <summary>
        /// When true, the dir flag passed to GotoRA, GuideRA and MoveRA maps to 'R' instead of 'F',
        /// reversing the axis. Decmotor does the same for the Dec methods.
        /// </summary>
        private static bool RAmotor;
        private static bool Decmotor;

        /// <summary>
        /// When true, SendCommand and ReceiveInfo go to em200, and ReceiveAck and ReceiveOK report
        /// success without reading anything.
        /// </summary>
        private static bool emulator;
        private static EM200 em200;
        /// <summary>
        /// Appends CR LF after the first length bytes and writes length + 2 bytes, so szCmd needs
        /// two spare bytes past length; the 32-byte buffers used here allow lengths up to 30. In
        /// emulation the command is passed without the line ending and the OpenFlag check is
        /// skipped.
        /// </summary>
        private static bool SendCommand(ref byte[] szCmd, int length)
		{
            if (emulator)
            {
                em200.EM200Write(szCmd, length);
                return true;
            }
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[length + 0] = 0x0D;
            szCmd[length + 1] = 0x0A;
            try
            {
                Sprt.Write(szCmd, 0, length + 2);
            }
            catch (Exception)
            {
                // Any write failure, including the 2000 ms write timeout, returns false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the reply one byte at a time into szpInfo, stopping after the LF or after length +
        /// 2 bytes, whichever comes first. A reply starting with '?' or '!' is a failure, and so is
        /// a read that throws, such as a read timeout. The caller's command buffer is reused, so
        /// bytes past the end of a short reply keep their earlier contents.
        /// </summary>
        private static bool ReceiveInfo(ref byte[] szpInfo, int length)
		{
            if (emulator) {
                em200.EM200Read(ref szpInfo, length);
                return true;
            }
            if (OpenFlag == false)
            {
                return false;
            }
            szpInfo[0] = 0;
            for (int pos = 0; pos < length + 2; pos++)
            {
                try
                {
                    Sprt.Read(szpInfo, pos, 1);
                }
                catch (Exception)
                {
                    return false;
                }
                // If the device sends more than length + 2 bytes before its LF, the excess stays
                // in the port buffer and is read as the start of the next reply.
                if (szpInfo[pos] == 0x0A)
                {
                    break;
                }
            }
            // Only the first byte decides failure here. A reply that ends early without '?' or '!'
            // still returns true, and the caller's checks on separators and hex digits must reject
            // it.
            if (szpInfo[0] == '?')
            {
                return false;
            }
            if (szpInfo[0] == '!')
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Waits for a short acknowledgement of at most 5 bytes. Only a reply whose first byte is
        /// '#' counts as success; '?', '!', any other byte or a failed read gives false.
        /// </summary>
        private static bool ReceiveAck()
		{
			byte[] szpInfo = null;
            if (emulator)
            {
                return true;
            }
			szpInfo = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szpInfo[0] = 0;
            for (int pos = 0; pos < 5; pos++)
            {
                try
                {
                    Sprt.Read(szpInfo, pos, 1);
                }
                catch (Exception)
                {
                    return false;
                }
                if (szpInfo[pos] == 0x0A)
                {
                    break;
                }
            }
            if (szpInfo[0] == '#')
            {
                return true;
            }
            if (szpInfo[0] == '?')
            {
                return false;
            }
            if (szpInfo[0] == '!')
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Maps one ASCII hex digit of either case to its value and any other byte to -1. For
        /// example, '7' gives 7, both 'B' and 'b' give 11, and 'G' gives -1.
        /// </summary>
        private static int CharToInt(byte cc)
        {
            if (cc < '0')
                return -1;
            else if (cc <= '9')
                return cc - '0';
            else if (cc < 'A')
                return -1;
            else if (cc <= 'F')
                return cc - 'A' + 10;
            else if (cc < 'a')
                return -1;
            else if (cc <= 'f')
                return cc - 'a' + 10;
            else
                return -1;
        }

        /// <summary>
        /// Inverse of CharToInt for values 0 to 15, with uppercase 'A' to 'F'. Callers here only
        /// pass remainders below 16 or below 10.
        /// </summary>
        private static byte IntToChar(int val)
        {
            if (val < 10)
                return (byte)(val + '0');
            else
                return (byte)(val - 10 + 'A');
        }

        /// <summary>
        /// Parses exactly eight hex digits starting at index, most significant first, so "0000012C"
        /// gives 300. Any non-hex byte in the field makes the result -1, which callers treat as a
        /// parse failure.
        /// </summary>
        private static int HexToInt(byte[] hex, int index)
        {
            int total = 0;
            for (int i = 0; i < 8; i++)
            {
                int temp = CharToInt(hex[index + i]);
                if (temp == -1)
                {
                    return -1;
                }
                total = total * 0x10 + temp;
            }

            return total;
        }

        /// <summary>
        /// Two-digit form of HexToInt, giving 0 to 255; for example "1F" gives 31. A bad digit
        /// gives -1.
        /// </summary>
        private static int HexToInt2(byte[] hex, int index)
        {
            int total = 0;
            for (int i = 0; i < 2; i++)
            {
                int temp = CharToInt(hex[index + i]);
                if (temp == -1)
                {
                    return -1;
                }
                total = total * 0x10 + temp;
            }

            return total;
        }

        /// <summary>
        /// Writes val as eight uppercase hex digits, filling from the rightmost position, so 300
        /// becomes "0000012C". Working on the unsigned value makes negative numbers come out in
        /// two's complement: -1 becomes "FFFFFFFF". It always returns true.
        /// </summary>
        private static bool IntToHex(int val, ref byte[] hex, int index)
        {
            for (int i = 0; i < 8; i++)
            {
                hex[index + 7 - i] = IntToChar((int)((uint)val % 0x10u));
                val = (int)((uint)val / 0x10u);
            }

            return true;
        }

        /// <summary>
        /// Writes only the low 8 bits as two hex digits and drops higher bits, so 300 (0x12C)
        /// becomes "2C".
        /// </summary>
        private static bool IntToHex2(int val, ref byte[] hex, int index)
        {
            for (int i = 0; i < 2; i++)
            {
                hex[index + 1 - i] = IntToChar((int)((uint)val % 0x10u));
                val = (int)((uint)val / 0x10u);
            }

            return true;
        }

        /// <summary>
        /// Reads a reply of at most 5 bytes as ReceiveAck does, but succeeds only when the first
        /// byte is '?'. Any other first byte or a failed read gives false, and in emulation it
        /// returns true at once.
        /// </summary>
        private static bool ReceiveOK()
		{
			byte[] szpInfo = null;
            if (emulator)
                return true;

			szpInfo = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szpInfo[0] = 0;
            for (int pos = 0; pos < 5; pos++)
            {
                try
                {
                    Sprt.Read(szpInfo, pos, 1);
                }
                catch (Exception)
                {
                    return false;
                }
                if (szpInfo[pos] == 0x0A)
                {
                    break;
                }
            }
            if (szpInfo[0] == '?')
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes val as eight decimal digits with leading zeros, so 1234 becomes "00001234". Only
        /// the last eight digits are kept, so 123456789 becomes "23456789". A negative value is
        /// first taken as its unsigned 32-bit form.
        /// </summary>
        private static bool IntToDec(int val, ref byte[] hex, int index)
        {
            for (int i = 0; i < 8; i++)
            {
                hex[index + 7 - i] = IntToChar((int)((uint)val % 10u));
                val = (int)((uint)val / 10u);
            }
            return true;
        }


        /// <summary>
        /// Resets all shared state to COM1 at 9600 baud, 8 data bits, no parity and one stop bit,
        /// with the link closed and both motor direction flags false. It must run before OpenEZEUS,
        /// which locks Sprt, and Monitor.Enter throws on a null object.
        /// </summary>
        public static void EZEUSCtrlInit(bool emu)
        {
            PortName = "COM1";
            BaudRate = 9600;
            Parity = Parity.None;
            DataBits = 8;
            StopBits = StopBits.One;
            Sprt = new SerialPort();
            OpenFlag = false;
            RAmotor = false;
            Decmotor = false;
            // In emulation em200 is created and shown here, and the serial settings above are
            // stored but not used by the exchanges.
            emulator = emu;
            if (emulator)
            {
                em200 = new EM200();
                em200.Show();
            }
        }

        /// <summary>
        /// If a link is already open, it returns true only when pname equals the open port name and
        /// false otherwise, leaving the open link unchanged; switching ports needs CloseEZEUS
        /// first. Otherwise it applies the stored settings to Sprt and opens it, or opens em200 in
        /// emulation, then marks the link open.
        /// </summary>
        public static bool OpenEZEUS(string pname)
        {
            if (OpenFlag)
            {
                if (string.Compare(pname, PortName) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            
            // 以下は、先方がOPENされていないときのみ有効
            Monitor.Enter(Sprt);
            // The name is stored before the open is tried, so after a failed open PortName holds
            // the rejected name.
            PortName = pname;
            if (emulator)
            {
                em200.EM200Open();
            }
            else
            {
                try
                {
                    // A null or empty name throws here and fails the open like any other error.
                    Sprt.PortName = PortName;
                    Sprt.BaudRate = BaudRate;
                    Sprt.Parity = Parity;
                    Sprt.DataBits = DataBits;
                    Sprt.StopBits = StopBits;
                    Sprt.Open();
                }
                catch (Exception)
                {
                    Monitor.Exit(Sprt);
                    return false;
                }
                // Without these timeouts, Read and Write on SerialPort would wait indefinitely,
                // because its default timeout is infinite.
                Sprt.ReadTimeout = 2000;
                Sprt.WriteTimeout = 2000;
            }
            OpenFlag = true;
            Monitor.Exit(Sprt);
            return true;
        }



        /// <summary>
        /// Does nothing when no link is open. Closing happens under the Sprt lock, so it waits for
        /// a command exchange in progress to finish instead of closing the port under it.
        /// </summary>
        public static void CloseEZEUS()
        {
            // 以下は、先方がOPENされているときのみ有効
            if (OpenFlag)
            {
                Monitor.Enter(Sprt);
                if (emulator)
                {
                    em200.EM200Close();
                }
                else
                {
                    Sprt.Close();
                }
                OpenFlag = false;
                Monitor.Exit(Sprt);
            }
        }


        /// <summary>
        /// Sends "GP" and expects a 20-character reply made of "GP#", eight hex digits, '#' and
        /// eight hex digits. The RA position starts at index 3 and the Dec position at index 12, so
        /// "GP#00001000#00000800" gives RA 4096 and Dec 2048.
        /// </summary>
        public static bool GetCurrentPos(ref int RAPos, ref int DecPos)
		{
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'G';
            szCmd[1] = (byte)'P';
            // Every return after Monitor.Enter calls Monitor.Exit first. Any new early return must
            // do the same, or later commands will wait on the lock forever.
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 2) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveInfo(ref szCmd, 20) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            // The lock is released before parsing because the reply is already in the local
            // buffer.
            if (szCmd[0] != 'G')
            {
                return false;
            }
            if (szCmd[1] != 'P')
            {
                return false;
            }
            if (szCmd[2] != 0x23)
            {
                return false;
            }
            if (szCmd[11] != 0x23)
            {
                return false;
            }
            // Both out parameters are written before validation, so on a false return they may
            // hold -1 or a parsed value.
            RAPos = HexToInt(szCmd, 3);
            DecPos = HexToInt(szCmd, 12);
            if (RAPos == -1)
            {
                return false;
            }
            if (DecPos == -1)
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Uses the same exchange and parsing as GetCurrentPos, but returns false at once, without
		/// waiting, when another thread holds the Sprt lock. A frequent poller therefore never
		/// blocks behind a long command.
		/// </summary>
		public static bool GetCurrentPosT(ref int RAPos, ref int DecPos)
		{
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'G';
            szCmd[1] = (byte)'P';
            if (Monitor.TryEnter(Sprt) == false)
            {
                return false;
            }
            if (SendCommand(ref szCmd, 2) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveInfo(ref szCmd, 20) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            if (szCmd[0] != 'G')
            {
                return false;
            }
            if (szCmd[1] != 'P')
            {
                return false;
            }
            if (szCmd[2] != 0x23)
            {
                return false;
            }
            if (szCmd[11] != 0x23)
            {
                return false;
            }
            RAPos = HexToInt(szCmd, 3);
            DecPos = HexToInt(szCmd, 12);
            if (RAPos == -1)
            {
                return false;
            }
            if (DecPos == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a 15-character command: "DVRA", a direction letter, '4', '#' and the step count
        /// as eight hex digits. With RAmotor false, dir true and step 256 the line is
        /// "DVRAF4#00000100"; with RAmotor true the same call sends 'R'. Success means the
        /// controller answered '#'.
        /// </summary>
        public static bool GotoRA(bool dir, int step)
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'D';
            szCmd[1] = (byte)'V';
            szCmd[2] = (byte)'R';
            szCmd[3] = (byte)'A';
            if (RAmotor)
            {
                if (dir)
                    szCmd[4] = (byte)'R';
                else
                    szCmd[4] = (byte)'F';
            }
            else
            {
                if (dir)
                    szCmd[4] = (byte)'F';
                else
                    szCmd[4] = (byte)'R';
            }
            szCmd[5] = (byte)'4';
            szCmd[6] = (byte)'#';
            // IntToHex fills indexes 7 to 14, which is why the command length is 0xF (15).
            IntToHex(step, ref szCmd, 7);
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 0xF) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }


        /// <summary>
        /// Dec counterpart of GotoRA: it sends "DVDC" instead of "DVRA", and Decmotor chooses the
        /// direction letter.
        /// </summary>
        public static bool GotoDec(bool dir, int step)
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'D';
            szCmd[1] = (byte)'V';
            szCmd[2] = (byte)'D';
            szCmd[3] = (byte)'C';
            if (Decmotor)
            {
                if (dir)
                    szCmd[4] = (byte)'R';
                else
                    szCmd[4] = (byte)'F';
            }
            else
            {
                if (dir)
                    szCmd[4] = (byte)'F';
                else
                    szCmd[4] = (byte)'R';
            }
            szCmd[5] = (byte)'4';
            szCmd[6] = (byte)'#';
            IntToHex(step, ref szCmd, 7);
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 0xF) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }


        /// <summary>
        /// Sends the 3-character "SP1" and succeeds only on a '#' acknowledgement.
        /// </summary>
        public static bool AbortGoto()
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'S';
            szCmd[1] = (byte)'P';
            szCmd[2] = (byte)'1';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 3) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }


        /// <summary>
        /// Works like GotoRA but puts '2' instead of '4' at index 5. A step of 0 returns true
        /// before the open check, so nothing is sent and the call succeeds even with no link open.
        /// </summary>
        public static bool GuideRA(bool dir, int step)
        {
            byte[] szCmd = new byte[32];
            if (step == 0)
            {
                return true;
            }
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'D';
            szCmd[1] = (byte)'V';
            szCmd[2] = (byte)'R';
            szCmd[3] = (byte)'A';
            if (RAmotor)
            {
                if (dir)
                    szCmd[4] = (byte)'R';
                else
                    szCmd[4] = (byte)'F';
            }
            else
            {
                if (dir)
                    szCmd[4] = (byte)'F';
                else
                    szCmd[4] = (byte)'R';
            }
            szCmd[5] = (byte)'2';
            szCmd[6] = (byte)'#';
            IntToHex(step, ref szCmd, 7);
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 0xF) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }

        /// <summary>
        /// Dec counterpart of GuideRA, with the same early success for a step of 0.
        /// </summary>
        public static bool GuideDec(bool dir, int step)
        {
            byte[] szCmd = new byte[32];
            if (step == 0)
            {
                return true;
            }
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'D';
            szCmd[1] = (byte)'V';
            szCmd[2] = (byte)'D';
            szCmd[3] = (byte)'C';
            if (Decmotor)
            {
                if (dir)
                    szCmd[4] = (byte)'R';
                else
                    szCmd[4] = (byte)'F';
            }
            else
            {
                if (dir)
                    szCmd[4] = (byte)'F';
                else
                    szCmd[4] = (byte)'R';
            }
            szCmd[5] = (byte)'2';
            szCmd[6] = (byte)'#';
            IntToHex(step, ref szCmd, 7);
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 0xF) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }

        /// <summary>
        /// Sends a 6-character line: "DVRA", a direction letter and a speed digit, with no step
        /// field. Speed 1 selects '3' and speed 2 selects '4'; every other value, including 0 and
        /// negatives, falls back to '2'.
        /// </summary>
        public static bool MoveRA(bool dir, int speed)
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'D';
            szCmd[1] = (byte)'V';
            szCmd[2] = (byte)'R';
            szCmd[3] = (byte)'A';
            if (RAmotor)
            {
                if (dir)
                    szCmd[4] = (byte)'R';
                else
                    szCmd[4] = (byte)'F';
            }
            else
            {
                if (dir)
                    szCmd[4] = (byte)'F';
                else
                    szCmd[4] = (byte)'R';
            }
            szCmd[5] = (byte)'2';
            if (speed == 1)
                szCmd[5] = (byte)'3';
            if (speed == 2)
                szCmd[5] = (byte)'4';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 6) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }

        /// <summary>
        /// Dec counterpart of MoveRA, with the same speed mapping; Decmotor chooses the direction
        /// letter.
        /// </summary>
        public static bool MoveDec(bool dir, int speed)
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'D';
            szCmd[1] = (byte)'V';
            szCmd[2] = (byte)'D';
            szCmd[3] = (byte)'C';
            if (Decmotor)
            {
                if (dir)
                    szCmd[4] = (byte)'R';
                else
                    szCmd[4] = (byte)'F';
            }
            else
            {
                if (dir)
                    szCmd[4] = (byte)'F';
                else
                    szCmd[4] = (byte)'R';
            }
            szCmd[5] = (byte)'2';
            if (speed == 1)
                szCmd[5] = (byte)'3';
            if (speed == 2)
                szCmd[5] = (byte)'4';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 6) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }

        /// <summary>
        /// Sends a fixed 6-character "DVRA" line whose direction letter is always 'F', whatever
        /// RAmotor holds, and waits for '#'.
        /// </summary>
        public static bool HaltRA()
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'D';
            szCmd[1] = (byte)'V';
            szCmd[2] = (byte)'R';
            szCmd[3] = (byte)'A';
            szCmd[4] = (byte)'F';
            szCmd[5] = (byte)'1';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 6) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }

        /// <summary>
        /// Sends a fixed 6-character "DVDC" line whose direction letter is always 'F', whatever
        /// Decmotor holds, and waits for '#'.
        /// </summary>
        public static bool HaltDec()
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'D';
            szCmd[1] = (byte)'V';
            szCmd[2] = (byte)'D';
            szCmd[3] = (byte)'C';
            szCmd[4] = (byte)'F';
            szCmd[5] = (byte)'0';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 6) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }


        /// <summary>
        /// Sends "SP0", which differs from the "SP1" of AbortGoto only in the last digit, and
        /// succeeds only on '#'.
        /// </summary>
        public static bool Shutdown()
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'S';
            szCmd[1] = (byte)'P';
            szCmd[2] = (byte)'0';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 3) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }


        /// <summary>
        /// Sends "ST" and reads an 8-character status reply that begins with "ST"; index 2
        /// describes RA and index 5 describes Dec. Any letter other than 'I' at either position
        /// counts as moving. Every failure, from a closed link to a malformed reply, also returns
        /// false, so false does not separate stopped from unknown.
        /// </summary>
        public static bool IsMoving()
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'S';
            szCmd[1] = (byte)'T';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 2) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveInfo(ref szCmd, 8) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            bool bMoving = false;
            if (szCmd[0] != 'S')
            {
                return false;
            }
            if (szCmd[1] != 'T')
            {
                return false;
            }
            if (szCmd[2] != 'I')
                bMoving = true;
            if (szCmd[5] != 'I')
                bMoving = true;
            return bMoving;
        }
        /// <summary>
        /// Same query as IsMoving, but it returns a bit mask: 1 when the RA status letter is not
        /// 'I', 2 for Dec, and 3 for both. For a reply with 'P' at index 2 and 'I' at index 5 the
        /// result is 1. Idle axes and any failure both give 0.
        /// </summary>
        public static int IsMovingX()
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return 0;
            }
            szCmd[0] = (byte)'S';
            szCmd[1] = (byte)'T';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 2) == false)
            {
                Monitor.Exit(Sprt);
                return 0;
            }
            if (ReceiveInfo(ref szCmd, 8) == false)
            {
                Monitor.Exit(Sprt);
                return 0;
            }
            Monitor.Exit(Sprt);
            int bX = 0;
            if (szCmd[0] != 'S')
            {
                return 0;
            }
            if (szCmd[1] != 'T')
            {
                return 0;
            }
            if (szCmd[2] != 'I')
                bX |= 1;
            if (szCmd[5] != 'I')
                bX |= 2;
            return bX;
        }

        /// <summary>
        /// Returns true only when the RA status letter at index 2 is 'P'. When another thread
        /// already holds the Sprt lock, it returns true without asking, so a busy link reads as
        /// slewing; other failures give false. Only index 2 of the reply is examined.
        /// </summary>
        public static bool IsSlewingRA()
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'S';
            szCmd[1] = (byte)'T';
            if (Monitor.TryEnter(Sprt) == false)
            {
                return true;
            }
            if (SendCommand(ref szCmd, 2) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveInfo(ref szCmd, 8) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            if (szCmd[2] == 'P')
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Dec counterpart of IsSlewingRA: it reads the status letter at index 5 and also returns
        /// true when the lock is busy.
        /// </summary>
        public static bool IsSlewingDec()
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'S';
            szCmd[1] = (byte)'T';
            if (Monitor.TryEnter(Sprt) == false)
            {
                return true;
            }
            if (SendCommand(ref szCmd, 2) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveInfo(ref szCmd, 8) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            if (szCmd[5] == 'P')
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends "RD" and parses a reply laid out like the GetCurrentPos reply: "RD#", eight hex
        /// digits for RA at index 3, '#' at index 11, then eight hex digits for Dec at index 12.
        /// The out parameters may already be set when false is returned.
        /// </summary>
        public static bool GetRoundStep(ref int RAStep, ref int DecStep)
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'R';
            szCmd[1] = (byte)'D';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 2) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveInfo(ref szCmd, 20) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            if (szCmd[0] != 'R')
            {
                return false;
            }
            if (szCmd[1] != 'D')
            {
                return false;
            }
            if (szCmd[2] != 0x23)
            {
                return false;
            }
            if (szCmd[11] != 0x23)
            {
                return false;
            }
            RAStep = HexToInt(szCmd, 3);
            DecStep = HexToInt(szCmd, 12);
            if (RAStep == -1)
            {
                return false;
            }
            if (DecStep == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the same 20-character layout that GetRoundStep reads and expects a '#'
        /// acknowledgement. For example, RA 200 and Dec 300 give "RD#000000C8#0000012C".
        /// </summary>
        public static bool ChangeRoundStep(int RAStep, int DecStep)
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'R';
            szCmd[1] = (byte)'D';
            // The separators at indexes 2 and 11 bracket the hex fields that IntToHex writes at 3
            // to 10 and 12 to 19.
            szCmd[2] = (byte)'#';
            szCmd[11] = (byte)'#';
            IntToHex(RAStep, ref szCmd, 3);
            IntToHex(DecStep, ref szCmd, 12);
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 20) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }

        /// <summary>
        /// Sends "PA" and expects the 8-character reply "PA#hh#hh", with two-digit hex values at
        /// indexes 3 and 6, so each result lies in 0 to 255. For example, "PA#0A#14" gives RA 10
        /// and Dec 20.
        /// </summary>
        public static bool GetPreannounceStep(ref int RAStep, ref int DecStep)
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'P';
            szCmd[1] = (byte)'A';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 2) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveInfo(ref szCmd, 8) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            if (szCmd[0] != 'P')
            {
                return false;
            }
            if (szCmd[1] != 'A')
            {
                return false;
            }
            if (szCmd[2] != 0x23)
            {
                return false;
            }
            if (szCmd[5] != 0x23)
            {
                return false;
            }
            RAStep = HexToInt2(szCmd, 3);
            DecStep = HexToInt2(szCmd, 6);
            if (RAStep == -1)
            {
                return false;
            }
            if (DecStep == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends "PA#hh#hh" built from the low 8 bits of each value, so 256 goes out as "00", then
        /// expects '#'.
        /// </summary>
        public static bool ChangePreannounceStep(int RAStep, int DecStep)
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'P';
            szCmd[1] = (byte)'A';
            szCmd[2] = (byte)'#';
            szCmd[5] = (byte)'#';
            IntToHex2(RAStep, ref szCmd, 3);
            IntToHex2(DecStep, ref szCmd, 6);
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 8) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }

        /// <summary>
        /// Same two-digit reply layout and range as GetPreannounceStep, with "SL" as the prefix.
        /// </summary>
        public static bool GetSlowdownStep(ref int RAStep, ref int DecStep)
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'S';
            szCmd[1] = (byte)'L';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 2) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveInfo(ref szCmd, 8) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            if (szCmd[0] != 'S')
            {
                return false;
            }
            if (szCmd[1] != 'L')
            {
                return false;
            }
            if (szCmd[2] != 0x23)
            {
                return false;
            }
            if (szCmd[5] != 0x23)
            {
                return false;
            }
            RAStep = HexToInt2(szCmd, 3);
            DecStep = HexToInt2(szCmd, 6);
            if (RAStep == -1)
            {
                return false;
            }
            if (DecStep == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same as ChangePreannounceStep with "SL" in place of "PA"; only the low 8 bits of each
        /// value are sent.
        /// </summary>
        public static bool ChangeSlowdownStep(int RAStep, int DecStep)
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'S';
            szCmd[1] = (byte)'L';
            szCmd[2] = (byte)'#';
            szCmd[5] = (byte)'#';
            IntToHex2(RAStep, ref szCmd, 3);
            IntToHex2(DecStep, ref szCmd, 6);
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 8) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }

        /// <summary>
        /// Sends "BL" and expects a 21-character reply: a mode letter at index 2, '#' at 3, eight
        /// hex digits for RA at 4, '#' at 12 and eight hex digits for Dec at 13. It returns 1 for
        /// mode 'A', 0 for 'N', and -1 for any other letter or any failure. The step values are set
        /// before the mode letter is checked, so they can hold parsed values even when -1 comes
        /// back.
        /// </summary>
        public static int GetBacklashStep(ref int RAStep, ref int DecStep)
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return -1;
            }
            szCmd[0] = (byte)'B';
            szCmd[1] = (byte)'L';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 2) == false)
            {
                Monitor.Exit(Sprt);
                return -1;
            }
            // 21 rather than 20 makes room for the extra mode letter, so up to 23 bytes are read,
            // counting CR LF.
            if (ReceiveInfo(ref szCmd, 21) == false)
            {
                Monitor.Exit(Sprt);
                return -1;
            }
            Monitor.Exit(Sprt);
            if (szCmd[0] != 'B')
            {
                return -1;
            }
            if (szCmd[1] != 'L')
            {
                return -1;
            }
            if (szCmd[3] != 0x23)
            {
                return -1;
            }
            if (szCmd[12] != 0x23)
            {
                return -1;
            }
            RAStep = HexToInt(szCmd, 4);
            DecStep = HexToInt(szCmd, 13);
            if (RAStep == -1)
            {
                return -1;
            }
            if (DecStep == -1)
            {
                return -1;
            }
            if (szCmd[2] == 'A')
            {
                return 1;
            }
            if (szCmd[2] == 'N')
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Sends a 20-character line made of "BL#", eight hex digits, '#' and eight hex digits,
        /// with no mode letter, so its layout differs from the reply GetBacklashStep parses.
        /// Success needs a '#' acknowledgement.
        /// </summary>
        public static bool ChangeBacklashStep(int RAStep, int DecStep)
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'B';
            szCmd[1] = (byte)'L';
            szCmd[2] = (byte)'#';
            szCmd[11] = (byte)'#';
            IntToHex(RAStep, ref szCmd, 3);
            IntToHex(DecStep, ref szCmd, 12);
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 20) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveAck() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }

        /// <summary>
        /// Sends "VR" and accepts a reply only if its first seven bytes spell "E-ZEUS2". Bytes 7 to
        /// 10 are ignored, and the single hex digit at index 11 is returned as 0 to 15. -1 means
        /// failure, including a non-hex byte at index 11.
        /// </summary>
        public static int GetVersion()
        {
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return -1;
            }
            szCmd[0] = (byte)'V';
            szCmd[1] = (byte)'R';
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 2) == false)
            {
                Monitor.Exit(Sprt);
                return -1;
            }
            if (ReceiveInfo(ref szCmd, 14) == false)
            {
                Monitor.Exit(Sprt);
                return -1;
            }
            Monitor.Exit(Sprt);
            if (szCmd[0] != 'E')
            {
                return -1;
            }
            if (szCmd[1] != '-')
            {
                return -1;
            }
            if (szCmd[2] != 'Z')
            {
                return -1;
            }
            if (szCmd[3] != 'E')
            {
                return -1;
            }
            if (szCmd[4] != 'U')
            {
                return -1;
            }
            if (szCmd[5] != 'S')
            {
                return -1;
            }
            if (szCmd[6] != '2')
            {
                return -1;
            }
            return CharToInt(szCmd[11]);
        }

		/// <summary>
		/// Sends "RD&amp;" followed by RAStep as eight decimal digits, 11 characters in all; for
		/// example, 1234 gives "RD&amp;00001234". Unlike the other setters, it uses IntToDec and
		/// waits through ReceiveOK, so success needs a reply that starts with '?'.
		/// </summary>
		public static bool ChangeTrackingRate(int RAStep)
		{
            byte[] szCmd = new byte[32];
            if (OpenFlag == false)
            {
                return false;
            }
            szCmd[0] = (byte)'R';
            szCmd[1] = (byte)'D';
            szCmd[2] = (byte)'&';
            IntToDec(RAStep, ref szCmd, 3);
            Monitor.Enter(Sprt);
            if (SendCommand(ref szCmd, 11) == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            if (ReceiveOK() == false)
            {
                Monitor.Exit(Sprt);
                return false;
            }
            Monitor.Exit(Sprt);
            return true;
        }

		/// <summary>
		/// Takes effect on the next GotoRA, GuideRA or MoveRA call; nothing is sent to the
		/// controller.
		/// </summary>
		public static void SetRAmotor(bool motor)
		{
			RAmotor = motor;
		}

		/// <summary>
		/// Takes effect on the next GotoDec, GuideDec or MoveDec call; nothing is sent to the
		/// controller.
		/// </summary>
		public static void SetDecmotor(bool motor)
		{
			Decmotor = motor;
		}
    }
}
