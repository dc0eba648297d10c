/*
 * Reads console commands on a background thread and runs each one on the main thread, where
 * Application.Run keeps the WinForms message loop, by blocking Send calls through a
 * WindowsFormsSynchronizationContext. Run splits a line into words, picks a case by the first
 * word, makes one DriverLib call or property access and prints the result. A recognised command
 * returns right after printing. An unknown word, an empty line or a caught parse or argument error
 * falls through to the help text. Quitting disconnects the driver and ends the message loop from
 * that same thread.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using TeleScope;

namespace DriverHost
{
	/// <summary>
	/// Does the host's part for the driver calls that the main window does not offer: creates
	/// DriverLib on the profile, as the program does, and calls it on typed commands, one a line.
	/// The WinForms message loop runs on the main thread for the EM200 window and the driver's
	/// dialogs; the commands run on it too.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// Printed whenever Run does not return early, so it also serves as the usage message for
		/// bad input.
		/// </summary>
		const string Help = "commands: connect | disconnect | pos | pulse N|S|E|W ms | track 0..4 | round [ra dec] | pre [ra dec] | slow [ra dec] | backlash [ra dec] | metcalf ra SET PLUS MINUS | metcalf dec SET DEC | metcalf on|off | moveto RA_ARCSEC DEC_ARCSEC | homea AZ ALT | dest RA DEC | quit";

		/// <summary>
		/// Created before the reader starts and used only inside delegates passed to ui.Send, so
		/// every driver call happens on the main thread.
		/// </summary>
		static DriverLib driver;

		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			driver = new DriverLib();
			// Created on the main thread, so Send from the reader marshals onto it; each Send
			// waits until the message loop has run the delegate, so commands run one at a time and
			// in input order.
			SynchronizationContext ui = new WindowsFormsSynchronizationContext();
			Thread reader = new Thread(() =>
			{
				string line;
				// Stops at end of input, when ReadLine returns null, or at a line that is "quit"
				// after trimming, such as "  quit ".
				while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				{
					// Gives the lambda its own variable for this iteration instead of the loop's
					// line.
					string command = line;
					ui.Send(s => Run(command), null);
				}
				// Also runs on the main thread; the disconnect happens before ExitThread lets
				// Application.Run return.
				ui.Send(s => { driver.DisconnectEnd(); Application.ExitThread(); }, null);
			});
			// A background thread does not keep the process alive, so ending the message loop ends
			// the program even while ReadLine is still blocked.
			reader.IsBackground = true;
			reader.Start();
			Application.Run();
		}

		static double Number(string text)
		{
			// Invariant culture makes "12.5" parse the same under any regional setting; a bad
			// number throws FormatException, which Run catches.
			return double.Parse(text, CultureInfo.InvariantCulture);
		}

		static void Run(string line)
		{
			// Removing empty entries lets words be separated by several spaces; a blank line
			// yields zero words.
			string[] w = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// Receive the values the Get calls fill through ref.
			int ra = 0, dec = 0;
			try
			{
				// An empty line switches on "", which matches no case and reaches the help text.
				switch (w.Length == 0 ? "" : w[0])
				{
					case "connect":
						Console.WriteLine("connected: {0}", driver.Connect());
						return;
					case "disconnect":
						driver.Disconnect();
						Console.WriteLine("connected: {0}", driver.Connected);
						return;
					case "pos":
						Console.WriteLine("RA {0} Dec {1} Az {2:F4} Alt {3:F4} side {4} moving {5} pulse-guiding {6}",
							Utility.ConvertRAToString(driver.RightAscension), Utility.ConvertDecToString(driver.Declination),
							driver.Azimuth, driver.Altitude, driver.GetSideOfPier(), driver.Moving, driver.IsPulseGuiding);
						return;
					case "pulse":
						// A bad letter makes Direction throw ArgumentException, and a missing word
						// gives IndexOutOfRangeException; both end in the help text.
						driver.PulseGuide(Direction(w[1]), int.Parse(w[2]));
						Console.WriteLine("pulse-guiding: {0}", driver.IsPulseGuiding);
						return;
					case "track":
						driver.TrackingMode = int.Parse(w[1]);
						Console.WriteLine("tracking mode: {0}", driver.TrackingMode);
						return;
					case "round":
						// Exactly two numbers after the word select the setter, while "round"
						// alone or "round 5" reads the values instead; arguments are evaluated
						// left to right, so the getter fills ra and dec before they are passed for
						// printing.
						if (w.Length == 3)
							Console.WriteLine("set: {0}", driver.SetRoundPulse(int.Parse(w[1]), int.Parse(w[2])));
						else
							Console.WriteLine("get: {0} {1} {2}", driver.GetRoundPulse(ref ra, ref dec), ra, dec);
						return;
					case "pre":
						if (w.Length == 3)
							Console.WriteLine("set: {0}", driver.SetPreAnnouncePulse(int.Parse(w[1]), int.Parse(w[2])));
						else
							Console.WriteLine("get: {0} {1} {2}", driver.GetPreAnnouncePulse(ref ra, ref dec), ra, dec);
						return;
					case "slow":
						if (w.Length == 3)
							Console.WriteLine("set: {0}", driver.SetSlowDown(int.Parse(w[1]), int.Parse(w[2])));
						else
							Console.WriteLine("get: {0} {1} {2}", driver.GetSlowDown(ref ra, ref dec), ra, dec);
						return;
					case "backlash":
						if (w.Length == 3)
							Console.WriteLine("set: {0}", driver.SetBacklash(int.Parse(w[1]), int.Parse(w[2])));
						else
							Console.WriteLine("get: {0} {1} {2}", driver.GetBacklash(ref ra, ref dec), ra, dec);
						return;
					case "metcalf":
						// "ra" takes three numbers and "dec" two; any other second word calls
						// MetcafEnable, enabling only for "on", so "metcalf off" and "metcalf x"
						// both disable.
						if (w[1] == "ra")
							Console.WriteLine("metcalf ra: {0}", driver.MetcafSetRA(Number(w[2]), Number(w[3]), Number(w[4])));
						else if (w[1] == "dec")
							Console.WriteLine("metcalf dec: {0}", driver.MetcafSetDec(Number(w[2]), Number(w[3])));
						else
							Console.WriteLine("metcalf: {0}", driver.MetcafEnable(w[1] == "on"));
						return;
					case "moveto":
						driver.MoveTo(Number(w[1]), Number(w[2]));
						// Moving is read right after MoveTo returns, so it shows the state at that
						// moment.
						Console.WriteLine("moving: {0}", driver.Moving);
						return;
					case "homea":
						driver.GotoHomeA(Number(w[1]), Number(w[2]));
						Console.WriteLine("moving: {0}", driver.Moving);
						return;
					case "dest":
						Console.WriteLine("side: {0}", driver.SideOfDestinationStar(Number(w[1]), Number(w[2])));
						return;
				}
			}
			catch (Exception ex) when (ex is IndexOutOfRangeException || ex is FormatException || ex is ArgumentException)
			{
			}
			// Reached after an unknown word or a caught IndexOutOfRangeException, FormatException
			// or ArgumentException; other exception types are not caught here.
			Console.WriteLine(Help);
		}

		static TelescopeDirection Direction(string letter)
		{
			// Upper-casing lets "n" and "N" both work.
			switch (letter.ToUpperInvariant())
			{
				case "N": return TelescopeDirection.North;
				case "S": return TelescopeDirection.South;
				case "E": return TelescopeDirection.East;
				case "W": return TelescopeDirection.West;
			}
			// Thrown for any other letter; Run catches it and prints the help text.
			throw new ArgumentException(letter);
		}
	}
}
