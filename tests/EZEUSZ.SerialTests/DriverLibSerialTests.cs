/*
 * Drives DriverLib over the serial link at StandIn.Link, checking raw counts through EZEUSCtrl
 * alongside. One static DriverLib, built from a non-emulator profile, serves every test. Each test
 * reconnects and syncs two hours west of the meridian at Dec 30. Dispose sets the tracking mode
 * back to 0 before disconnecting, so the next test starts at the default rate.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using EZEUS;
using TeleScope;
using Xunit;

namespace EZEUSZ.Tests
{
	/// <summary>
	/// DriverLib over the serial path, on the controller stand-in.
	/// </summary>
	[Collection("Mount")]
	public class DriverLibSerialTests : IDisposable
	{
		private static DriverLib driver;

		public DriverLibSerialTests()
		{
			// xUnit builds a new instance per test; the null check keeps one driver, since each
			// construction runs EZEUSCtrlInit again.
			if (driver == null)
			{
				TestMount.WriteProfile(false, StandIn.Link);
				driver = new DriverLib();
			}
			Assert.True(driver.Connect());
			driver.Sync(TestMount.RAFromMeridian(driver, -2.0), 30.0);
		}

		public void Dispose()
		{
			driver.TrackingMode = 0;
			driver.Disconnect();
		}

		/// <summary>
		/// Reads the raw RA count twice, ms apart; Steps takes the short way round, so a count that
		/// wraps past 1296000 still gives a small signed number.
		/// </summary>
		private static int RACountOver(int ms)
		{
			int ra0 = 0, ra1 = 0, dec = 0;
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra0, ref dec));
			System.Threading.Thread.Sleep(ms);
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra1, ref dec));
			return TestMount.Steps(ra0, ra1);
		}

		[Fact]
		public void TrackingModeSendsTheNewRate()
		{
			Assert.Equal(1, driver.Version);
			// Version 1 is what lets the mode change take effect. At the default rate of about 15
			// pulses a second, 2000 ms gives about 30.
			Assert.InRange(RACountOver(2000), 26, 34);
			// Landscape rate: half sidereal
			driver.TrackingMode = 4;
			Assert.Equal(4, driver.TrackingMode);
			// Half rate is about 7.5 pulses a second, about 15 in 2 s.
			Assert.InRange(RACountOver(2000), 11, 19);
			// A mode outside the accepted ones leaves the previous mode, 4, in place.
			driver.TrackingMode = 9;
			Assert.Equal(4, driver.TrackingMode);
		}

		[Fact]
		public void AFailedConnectClosesThePortAgain()
		{
			// Closes the link so Connect below opens the port again from scratch.
			driver.Disconnect();
			// A manual round of zero steps, which the controller refuses, fails the connect after the open
			MyProfile mp = TestMount.WriteProfile(false, StandIn.Link);
			mp.ManualPulse = true;
			mp.InitialSet = true;
			mp.RoundPulseRA = 0;
			driver.SetProfile(mp);
			// The warning box waits on the connecting thread until the test closes it
			bool connected = true;
			Thread connect = new Thread(() => connected = driver.Connect());
			connect.Start();
			Form box = null;
			// The warning box is the first entry in Application.OpenForms; Invoke closes it on the
			// thread that shows it.
			Assert.True(TestMount.WaitUntil(() => (box = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null) != null, 10000));
			box.Invoke(new MethodInvoker(box.Close));
			Assert.True(connect.Join(10000));
			mp.ManualPulse = false;
			driver.SetProfile(mp);

			Assert.False(connected);
			int ra = 0, dec = 0;
			// A false read shows the port is closed again after the failed connect.
			Assert.False(EZEUSCtrl.GetCurrentPos(ref ra, ref dec));
		}

		[Fact]
		public void SlowdownAndBacklashRoundTrip()
		{
			int ra = 0, dec = 0;
			Assert.True(driver.SetSlowDown(12, 34));
			Assert.True(driver.GetSlowDown(ref ra, ref dec));
			Assert.Equal(12, ra);
			Assert.Equal(34, dec);
			Assert.True(driver.SetBacklash(56, 78));
			// GetBacklash answers 1 while a backlash is set.
			Assert.Equal(1, driver.GetBacklash(ref ra, ref dec));
			Assert.Equal(56, ra);
			Assert.Equal(78, dec);
			// Zeroed again so the other tests run without backlash.
			Assert.True(driver.SetBacklash(0, 0));
		}

		[Fact]
		public void PulseGuideMovesByThePulsesForTheDuration()
		{
			int ra0 = 0, dec0 = 0, ra1 = 0, dec1 = 0;
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra0, ref dec0));
			// Guide rate 0.8 x sidereal on Dec: about 12 pulses a second
			driver.PulseGuide(TelescopeDirection.North, 1000);
			// PulseGuide returns before the pulse ends; the flag stays set until then.
			Assert.True(driver.IsPulseGuiding);
			Assert.True(TestMount.WaitUntil(() => !driver.IsPulseGuiding, 5000));
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra1, ref dec1));
			Assert.Equal(12, Math.Abs(TestMount.Steps(dec0, dec1)));
		}
	}
}
