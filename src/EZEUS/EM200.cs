/*
 * Simulates a two-axis mount controller inside the process. EM200Write matches a two-letter
 * command, changes the shared motion state and writes a zero-terminated ASCII reply into retinfo,
 * which EM200Read copies out. A System.Threading.Timer started in EM200_Load calls TimerProc every
 * 100 ms. TimerProc advances the RA and Dec pulse counters from the elapsed milliseconds, the
 * sidereal rate, the slew rates and the remaining goto counts, and wraps each counter at its
 * per-revolution pulse count. EM200Write and TimerProc serialize on the timer object through
 * Monitor, so EM200Write needs EM200_Load to have run first. Numbers travel as upper-case hex
 * ASCII: eight digits for positions and two for the PA values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace EZEUS
{
    public class EM200 : Form
    {
        /// <summary>
        /// 3600 * 360 = 1,296,000, the per-revolution pulse count used for both axes until an RD
        /// command sets other values.
        /// </summary>
        const int MaxDegOfArc = 3600 * 360;
        // command 
        // 0:GP
        // 1:DV
        // 2:SP
        // 3:ST
        // 4:RD
        // 5:PA
        static byte[][] cmd =
        {
             new byte[]{0x47,0x50,0x30},  // GP
             new byte[]{0x44,0x56,0x31},  // DV
             new byte[]{0x53,0x50,0x32},
             new byte[]{0x53,0x54,0x33},
             new byte[]{0x52,0x44,0x34},
             new byte[]{0x50,0x41,0x35},
         };

        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// Reply buffer shared by every command. Its 32 bytes cover the longest reply, 21 bytes for
        /// GP and RD including the terminating zero. Each command overwrites only its own bytes, so
        /// older bytes past the zero remain.
        /// </summary>
        static byte[] retinfo;

        /// <summary>
        /// Current axis positions in pulses, kept in the range 0 up to RoundPulseRA or
        /// RoundPulseDec by the wrap in TimerProc.
        /// </summary>
        static int RAStep;
        static int DecStep;
        static double PPST;
        static double FastPPS;
        /// <summary>
        /// TickTime holds the masked Environment.TickCount of the last advance. subtick, subStep
        /// and subFraction are TimerProc's working values, and subFraction carries the sub-pulse
        /// remainder of the sidereal advance from one tick to the next.
        /// </summary>
        static int TickTime;
        static int ExtraTime;
        static int subtick;
        static int subStep;
        static double subFraction;
        static bool MovingRA;
        static bool MovingDec;
        /// <summary>
        /// Signed slew rates in pulses per hour, set by DV; the sign gives the direction.
        /// </summary>
        static double RAFastPPS;
        static double DecFastPPS;
        static bool SiderealDrive;
        /// <summary>
        /// Pulses left in a goto. Zero means no goto is running, so the axis slews freely while its
        /// Moving flag is set.
        /// </summary>
        static int countRA;
        static int countDec;
        static int RoundPulseRA;
        static int RoundPulseDec;
        /// <summary>
        /// Only stored by PA and echoed back in its reply; TimerProc does not read them.
        /// </summary>
        static int PreannouncePulseRA;
        static int PreannouncePulseDec;

        static TimerCallback timerDelegate;
        private System.Windows.Forms.Label label3;
        static System.Threading.Timer timer;

        public EM200()
        {
            // If InitializeComponent or the setup throws, the finally block disposes the
            // half-built form before the exception propagates.
            bool fInitComponentDone = false;
            try
            {
                InitializeComponent();

                retinfo = new byte[32];

                RAStep = 0;
                DecStep = 0;

                PPST = 54147.847438532684; // pulses per hour
                FastPPS = (400.0 * PPST);
                // The form starts with the sidereal drive on and no slew, so RA begins advancing
                // on the first timer tick.
                MovingRA = false;
                MovingDec = false;
                SiderealDrive = true;
                // Masking with Int32.MaxValue keeps the tick count non-negative, the same form
                // TimerProc subtracts it from.
                TickTime = Environment.TickCount & Int32.MaxValue;

                RoundPulseRA = MaxDegOfArc;
                RoundPulseDec = MaxDegOfArc;
                PreannouncePulseRA = 48;
                PreannouncePulseDec = 48;

                fInitComponentDone = true;
            }
            finally
            {
                if (!fInitComponentDone)
                    base.Dispose(true);
            }
        }






        #region Windows Form Designer generated code


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(13, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 23);
            this.label1.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Location = new System.Drawing.Point(13, 54);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 23);
            this.label2.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label3.Location = new System.Drawing.Point(13, 92);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 23);
            this.label3.TabIndex = 2;
            // 
            // EM200
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(121, 124);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "EM200";
            this.Text = "EM200";
            this.Load += new System.EventHandler(this.EM200_Load);
            this.ResumeLayout(false);

        }

        #endregion
        /// <summary>
        /// Runs on the UI thread every 500 ms and reads the counters without taking the lock, only
        /// to display them.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            label1.Text = RAStep.ToString();
            label2.Text = DecStep.ToString();


            timer1.Interval = 500; // ms
            timer1.Enabled = true;
        }

        private void EM200_Load(object sender, EventArgs e)
        {
            // The static fields keep the threading timer referenced so it keeps firing. The same
            // timer object is the lock that EM200Write and TimerProc share.
            timerDelegate = new TimerCallback(TimerProc);
            timer = new System.Threading.Timer(timerDelegate);
            ExtraTime = 20;

            // A due time of 0 runs TimerProc at once, then every 100 ms on a thread-pool thread.
            timer.Change(0, 100);

            timer1.Interval = 500; // ms
            timer1.Enabled = true;


        }
        public void EM200Open()
        {
        }
        public void EM200Close()
        {
        }
        /// <summary>
        /// Copies the first length bytes of the last reply. Array.Copy throws if length exceeds 32
        /// or the size of szpInfo. Otherwise the method always returns true.
        /// </summary>
        public bool EM200Read(ref byte[] szpInfo, int length)
        {
            Array.Copy(retinfo, szpInfo, length);

            return true;
        }




        /// <summary>
        /// Looks the command up by its first two bytes only. An unknown pair leaves iCmd at 0,
        /// which matches no case, so the method returns true and retinfo is left unchanged.
        /// </summary>
        public bool EM200Write(byte[] szCmd, int len)
        {

            byte iCmd = 0;
            byte[] buf;
            int nCmd;

            for (nCmd = 0; nCmd < cmd.Length; ++nCmd)
            {
                buf = cmd[nCmd];
                if (szCmd[0] == buf[0] && szCmd[1] == buf[1])
                {
                    iCmd = buf[2];
                    break;
                }
            }

            // Holding the lock stops TimerProc from advancing the axes while the command rewrites
            // motion state. TimerProc skips that tick instead of waiting for the lock.
            Monitor.Enter(timer);


            switch (iCmd)
            {
                // Reply layout: GP#, then eight hex digits of RAStep at 3..10, then # at 11, then
                // eight hex digits of DecStep at 12..19, then a zero at 20.
                case (byte)'0':
                    {
                        retinfo[0] = (byte)'G';
                        retinfo[1] = (byte)'P';
                        retinfo[2] = (byte)'#';
                        IntToHex(RAStep, ref retinfo, 3);
                        retinfo[11] = (byte)'#';
                        IntToHex(DecStep, ref retinfo, 12);
                        retinfo[20] = 0;
                    }
                    break;
                case (byte)'1':
                    {
                        // Byte 2 selects the axis: 0x52 means RA and any other value means Dec.
                        // Byte 5 selects the speed: 0x30 stops the axis, 0x31 stops the slew (for
                        // RA it keeps the drive on), and 0x32 to 0x34 start a slew.
                        if (szCmd[2] == 0x52)
                        {
                            // Restarting sidereal drive resets TickTime, as SP does, so the pause
                            // is not counted as elapsed time.
                            if (SiderealDrive == false && szCmd[5] != 0x30)
                                TickTime = Environment.TickCount & Int32.MaxValue;
                            if (szCmd[5] == 0x30)
                            {
                                MovingRA = false;
                                SiderealDrive = false;
                            }
                            else if (szCmd[5] == 0x31)
                            {
                                MovingRA = false;
                                SiderealDrive = true;
                            }
                            else
                            {
                                MovingRA = true;
                                SiderealDrive = true;
                                if (szCmd[5] == 0x32) // N0.2
                                {
                                    // Example: 0x33 gives 54147.85 * 32 = 1,732,731 pulses per
                                    // hour, which is about 48 pulses per 100 ms tick.
                                    RAFastPPS = PPST * 0.6;
                                }
                                if (szCmd[5] == 0x33) // N0.3
                                {
                                    RAFastPPS = PPST * 32;
                                }
                                if (szCmd[5] == 0x34) // N0.4
                                {
                                    RAFastPPS = PPST * 400;
                                }
                                // Any direction byte other than 0x46 makes the rate negative.
                                if (szCmd[4] != 0x46) // 0 : Negative direction
                                    RAFastPPS = -RAFastPPS;
                            }
                        }
                        else
                        {
                            if (szCmd[5] == 0x30)
                            {
                                MovingDec = false;
                            }
                            else if (szCmd[5] == 0x31)
                            {
                                MovingDec = false;
                            }
                            else
                            {
                                MovingDec = true;
                                if (szCmd[5] == 0x32) // N0.2
                                {
                                    DecFastPPS = PPST * 0.8;
                                }
                                if (szCmd[5] == 0x33) // N0.3
                                {
                                    DecFastPPS = PPST * 32;
                                }
                                if (szCmd[5] == 0x34) // N0.4
                                {
                                    DecFastPPS = PPST * 400;
                                }
                                if (szCmd[4] != 0x46) // 0 : Negative direction
                                    DecFastPPS = -DecFastPPS;
                            }
                        }
                        // A 15-byte command carries an eight-digit hex distance at bytes 7..14,
                        // and that distance becomes the goto count. A distance of zero cancels the
                        // move.
                        if (len == 15) // goto
                        {
                            if (szCmd[2] == 0x52)  // goto RA
                            {
                                countRA = HexToInt(szCmd, 7);
                                if (countRA == 0) // step0 goto  error
                                    MovingRA = false;
                            }
                            else
                            {
                                countDec = HexToInt(szCmd, 7);
                                if (countDec == 0) // step0 goto  error
                                    MovingDec = false;
                            }
                        }
                        // A shorter command is a free slew or a halt: the distance left by a
                        // stopped goto or guide no longer applies.
                        else if (szCmd[2] == 0x52)
                        {
                            countRA = 0;
                        }
                        else
                        {
                            countDec = 0;
                        }
                        // Every DV command gets the same one-character reply.
                        retinfo[0] = (byte)'#';
                        retinfo[1] = 0;
                    }
                    break;
                case (byte)'2':
                    {
                        MovingRA = false;
                        MovingDec = false;
                        // Both slews stop. A byte 2 of 0x30 also stops the sidereal drive. Any
                        // other value turns the drive on and resets TickTime, so the stopped time
                        // is not advanced.
                        if (szCmd[2] == 0x30)
                            SiderealDrive = false;
                        else
                        {
                            TickTime = Environment.TickCount & Int32.MaxValue;
                            SiderealDrive = true;
                        }
                        retinfo[0] = (byte)'#';
                        retinfo[1] = 0;
                    }
                    break;
                case (byte)'3':
                    {
                        retinfo[0] = (byte)'S';
                        retinfo[1] = (byte)'T';
                        if (MovingRA)
                            retinfo[2] = (byte)'P';
                        else
                            retinfo[2] = (byte)'I';
                        retinfo[3] = (byte)'F';
                        retinfo[4] = (byte)'1';
                        if (MovingDec)
                            retinfo[5] = (byte)'P';
                        else
                            retinfo[5] = (byte)'I';
                        retinfo[6] = (byte)'F';
                        retinfo[7] = (byte)'0';
                        retinfo[8] = 0;
                    }
                    break;
                case (byte)'4':
                    {
                        // A 20-byte command sets new revolution counts from the hex at bytes 3..10
                        // and 12..19. Any other length only reads them back, in the same layout as
                        // GP.
                        if (len == 20)
                        {
                            RoundPulseRA = HexToInt(szCmd, 3);
                            RoundPulseDec = HexToInt(szCmd, 12);
                        }

                        retinfo[0] = (byte)'R';
                        retinfo[1] = (byte)'D';
                        retinfo[2] = (byte)'#';
                        IntToHex(RoundPulseRA, ref retinfo, 3);
                        retinfo[11] = (byte)'#';
                        IntToHex(RoundPulseDec, ref retinfo, 12);
                        retinfo[20] = 0;

                    }
                    break;
                case (byte)'5':
                    {
                        // An 8-byte command sets both values from two hex digits at 3..4 and 6..7.
                        // The reply always echoes the current values as PA#xx#xx.
                        if (len == 8)
                        {
                            PreannouncePulseRA = HexToInt2(szCmd, 3);
                            PreannouncePulseDec = HexToInt2(szCmd, 6);
                        }

                        retinfo[0] = (byte)'P';
                        retinfo[1] = (byte)'A';
                        retinfo[2] = (byte)'#';
                        IntToHex2(PreannouncePulseRA, ref retinfo, 3);
                        retinfo[5] = (byte)'#';
                        IntToHex2(PreannouncePulseDec, ref retinfo, 6);
                        retinfo[8] = 0;
                    }
                    break;
            }

            Monitor.Exit(timer);



            return true;
        }

        void TimerProc(object state)
        {
            // A tick arriving while EM200Write holds the lock is skipped. TickTime is not updated,
            // so the next tick covers the missed time.
            if (Monitor.TryEnter(timer) == false)
                return;

            // With sidereal drive off RA does not move and only a Dec slew is ticked; otherwise
            // TickTime stays old, and SP or DV resets it when the drive is turned on again.
            if (SiderealDrive == false && MovingDec == false)
            {
                Monitor.Exit(timer);
                return;
            }


            int tick = Environment.TickCount & Int32.MaxValue;
            subtick = tick - TickTime;
            // Handles the wrap of the masked tick count. Example: with TickTime at Int32.MaxValue
            // - 10 and tick at 5, the difference is negative, and adding Int32.MaxValue + 1 gives
            // 16 ms.
            if (subtick < 0)
            {
                subtick += Int32.MaxValue;
                subtick += 1; // Environment.Tick Int32.MaxValue + 1 -> 0
            }
            // Sidereal advance for the interval: pulses per hour times milliseconds over
            // 3,600,000. At 100 ms, 100 * 54147.85 / 3600000 = 1.5; the fraction left after the
            // whole pulses is carried to the next tick.
            subFraction += subtick * PPST / 3600000.0;
            subStep = (int)subFraction;
            subFraction -= subStep;

            if (MovingRA == true)
            {
                if (countRA != 0)
                {
                    // During a goto the slew pulses are added to the sidereal pulses, and the
                    // total is clipped to countRA so the move stops exactly on the target.
                    // Example: countRA 30 and subStep 1 + 48 = 49 give a step of 30, leave countRA
                    // at 0 and turn MovingRA off.
                    subStep += (int)(subtick * RAFastPPS / 3600000.0);
                    int abssubStep;
                    abssubStep = subStep;
                    if (subStep < 0) // goto -
                    {
                        abssubStep = -abssubStep;
                    }

                    if (countRA < abssubStep)
                    {
                        abssubStep = countRA;
                        if (subStep < 0) // goto -
                            subStep = -abssubStep;
                        else
                            subStep = abssubStep;
                    }
                    countRA -= abssubStep;
                    if (countRA == 0)
                        MovingRA = false;
                }
                else
                {
                    // In a free slew subStep is recomputed from the slew rate alone, replacing the
                    // sidereal pulses taken from subFraction above. For a positive rate, the whole
                    // sidereal pulses for the interval plus 2 are added back.
                    subStep = (int)(subtick * RAFastPPS / 3600000.0);
                    if (RAFastPPS > 0)
                        subStep += ((int)(subtick * PPST / 3600000.0) + 2);
                }
            }
            // False only while a Dec slew runs with the drive off.
            if (SiderealDrive == true)
            {
                // Wraps by at most one revolution per tick. A negative result becomes RoundPulseRA
                // + RAStep; for example, -3 with 1,296,000 gives 1,295,997.
                RAStep += subStep;
                if (RAStep >= RoundPulseRA)
                {
                    RAStep -= RoundPulseRA;
                }
                else if (RAStep < 0)
                {
                    RAStep = RoundPulseRA + RAStep;
                }
            }



            if (MovingDec == true)
            {
                int subDecStep;
                // Dec has no sidereal part: only the slew rate moves it, and a goto is clipped to
                // countDec in the same way as RA.
                subDecStep = (int)(subtick * DecFastPPS / 3600000.0);
                if (countDec != 0)
                {
                    int absDecStep;
                    absDecStep = subDecStep;
                    if (subDecStep < 0) // goto -
                    {
                        absDecStep = -absDecStep;
                    }

                    if (countDec < absDecStep)
                    {
                        absDecStep = countDec;
                        if (subDecStep < 0) // goto -
                            subDecStep = -absDecStep;
                        else
                            subDecStep = absDecStep;
                    }
                    countDec -= absDecStep;
                    if (countDec == 0)
                        MovingDec = false;
                }
                DecStep += subDecStep;
                if (DecStep >= RoundPulseDec)
                {
                    DecStep -= RoundPulseDec;
                }
                else if (DecStep < 0)
                {
                    DecStep = RoundPulseDec + DecStep;
                }
            }

            // The next interval is measured from this tick.
            TickTime = tick;
            Monitor.Exit(timer);



        }
        /// <summary>
        /// Maps 0..15 to ASCII 0..9 and A..F. Every caller passes a value from a modulo 16.
        /// </summary>
        byte IntToChar(int val)
        {
            byte ret;
            if (val < 10)
                ret = (byte)(val + 48);
            else
                ret = (byte)(val - 10 + 65);
            return ret;
        }
        /// <summary>
        /// Accepts upper- and lower-case hex digits. Any other byte gives -1, which makes the hex
        /// parsers return -1.
        /// </summary>
        int CharToInt(byte cc)
        {
            int ret;
            if (cc >= 48 && cc <= 57)
                ret = cc - 48;
            else if (cc >= 65 && cc <= 70)
                ret = cc - 65 + 10;
            else if (cc >= 97 && cc <= 102)
                ret = cc - 97 + 10;
            else
                ret = -1;

            return ret;

        }

        /// <summary>
        /// Reads exactly eight digits starting at index, most significant first. For example,
        /// 0013C680 gives 1,296,000. hex must hold index + 8 bytes.
        /// </summary>
        int HexToInt(byte[] hex, int index)
        {
            int val = 0;
            int ret1;
            for (int it = 0; it < 8; ++it)
            {
                ret1 = CharToInt(hex[index + it]);
                if (ret1 == -1)
                {
                    return -1;
                }
                val = (val << 4) + ret1;
            }
            return val;
        }

        /// <summary>
        /// Reads two digits, giving 0..255. For example, 30 gives 48, the starting PA values.
        /// </summary>
        int HexToInt2(byte[] hex, int index)
        {
            int val = 0;
            int ret1;
            for (int it = 0; it < 2; ++it)
            {
                ret1 = CharToInt(hex[index + it]);
                if (ret1 == -1)
                {
                    return -1;
                }
                val = (val << 4) + ret1;
            }
            return val;
        }

        /// <summary>
        /// Writes eight upper-case digits into index..index+7, with the least significant digit
        /// written last. The uint casts print a negative value as its two's-complement form, so -1
        /// becomes FFFFFFFF.
        /// </summary>
        bool IntToHex(int val, ref byte[] hex, int index)
        {

            for (int it = 0; it < 8; ++it)
            {
                unchecked
                {
                    hex[index + 7 - it] = IntToChar((int)((uint)val % 0x10));
                    val = (int)((uint)val / 0x10);
                }
            }
            return true;
        }
        /// <summary>
        /// Writes only the low byte as two digits, so values above 255 lose their upper digits. For
        /// example, 48 gives 30.
        /// </summary>
        bool IntToHex2(int val, ref byte[] hex, int index)
        {

            for (int it = 0; it < 2; ++it)
            {
                unchecked
                {
                    hex[index + 1 - it] = IntToChar((int)((uint)val % 0x10));
                    val = (int)((uint)val / 0x10);
                }
            }
            return true;
        }

        /// <summary>
        /// Disposes the designer container, which owns timer1, and then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
