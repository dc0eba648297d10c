using System;
using System.Threading;
using EZEUS;
using TeleScope;
using Xunit;

namespace EZEUSZ.Tests
{
	/// <summary>
	/// DriverLib on the EM200 emulator, as the program and its host join it. Targets are picked
	/// from the current sidereal time, two or more hours from the meridian on the west, so that
	/// no dialog opens.
	/// </summary>
	[Collection("Mount")]
	public class DriverLibEmulatorTests : IDisposable
	{
		private readonly DriverLib driver = Emulator.Driver;

		public DriverLibEmulatorTests()
		{
			Assert.True(driver.Connect());
			driver.Sync(TestMount.RAFromMeridian(driver, -2.0), 30.0);
		}

		public void Dispose()
		{
			driver.MetcafEnable(false);
			driver.Disconnect();
		}

		private void WaitStill()
		{
			Assert.True(TestMount.WaitUntil(() => !driver.Moving, 60000));
		}

		[Fact]
		public void GotoEndsOnTheTarget()
		{
			double ra = TestMount.RAFromMeridian(driver, -3.0);
			driver.SetTargetRA(ra);
			driver.SetTargetDec(40.0);
			driver.GotoTarget();
			Assert.True(driver.Moving);
			WaitStill();
			Assert.Equal(ra, driver.RightAscension, 9);
			Assert.Equal(40.0, driver.Declination, 9);
			Assert.Equal(TelescopeSide.TeleEast, driver.GetSideOfPier());
		}

		[Fact]
		public void HandPadMovesWhileHeldAndStopsOnRelease()
		{
			// As MainForm calls it: the chosen speed + 1 on press, Fast + 1 on release
			double dec = driver.Declination;
			driver.MoveDec(TelescopeDirection.North, TelescopeSpeed.Middle + 1);
			Assert.True(TestMount.WaitUntil(() => driver.Declination > dec + 0.5, 10000));
			driver.MoveDec(TelescopeDirection.North, TelescopeSpeed.Fast + 1);
			WaitStill();
			dec = driver.Declination;
			Thread.Sleep(1000);
			Assert.Equal(dec, driver.Declination, 9);

			double ra = driver.RightAscension;
			driver.MoveRA(TelescopeDirection.East, TelescopeSpeed.Middle + 1);
			Assert.True(TestMount.WaitUntil(() => driver.RightAscension > ra + 0.05, 10000));
			driver.MoveRA(TelescopeDirection.East, TelescopeSpeed.Fast + 1);
			WaitStill();
			ra = driver.RightAscension;
			Thread.Sleep(1000);
			// tracking keeps RA within the pulses that the emulator's drive gains or loses
			Assert.Equal(ra, driver.RightAscension, 20 / 54000.0);
		}

		[Fact]
		public void AbortMoveStopsAGotoShortOfTheTarget()
		{
			double ra = TestMount.RAFromMeridian(driver, -6.0);
			driver.Goto(ra, 70.0);
			Assert.True(TestMount.WaitUntil(() => driver.Declination > 31.0, 10000));
			driver.AbortMove();
			Assert.False(driver.Moving);
			Assert.True(driver.Declination < 69.0);
		}

		[Fact]
		public void HomeReturnsToTheParkPositionAndParkingHoldsIt()
		{
			driver.SetParkPos();
			double az = driver.Azimuth, alt = driver.Altitude;
			driver.Goto(TestMount.RAFromMeridian(driver, -2.3), 35.0);
			WaitStill();
			Assert.True(Math.Abs(driver.Altitude - alt) > 1.0);
			driver.GotoHome();
			WaitStill();
			Assert.Equal(az, driver.Azimuth, 0.05);
			Assert.Equal(alt, driver.Altitude, 0.05);

			int r0 = 0, r1 = 0, d = 0;
			driver.Parking(true);
			Assert.True(EZEUSCtrl.GetCurrentPos(ref r0, ref d));
			az = driver.Azimuth;
			alt = driver.Altitude;
			Thread.Sleep(1500);
			Assert.True(EZEUSCtrl.GetCurrentPos(ref r1, ref d));
			Assert.Equal(r0, r1);
			Assert.Equal(az, driver.Azimuth, 9);
			Assert.Equal(alt, driver.Altitude, 9);

			driver.Parking(false);
			Assert.True(TestMount.WaitUntil(() => EZEUSCtrl.GetCurrentPos(ref r1, ref d) && r1 != r0, 5000));
		}

		[Fact]
		public void MoveToMovesByTheArcseconds()
		{
			double ra = driver.RightAscension;
			double dec = driver.Declination;
			// 900" of RA is one minute of time, 600" of Dec is a tenth of a degree and more
			driver.MoveTo(900.0, 600.0);
			WaitStill();
			// within the pulses that the emulator's drive gains or loses on the way
			Assert.Equal(ra + 900.0 / 15.0 / 3600.0, driver.RightAscension, 20 / 54000.0);
			Assert.Equal(dec + 600.0 / 3600.0, driver.Declination, 2 / 3600.0);
		}

		[Fact]
		public void RoundAndPreannouncePulsesRoundTrip()
		{
			int ra = 0, dec = 0;
			Assert.True(driver.SetRoundPulse(1296000, 1296000));
			Assert.True(driver.GetRoundPulse(ref ra, ref dec));
			Assert.Equal(1296000, ra);
			Assert.Equal(1296000, dec);
			Assert.True(driver.SetPreAnnouncePulse(30, 40));
			Assert.True(driver.GetPreAnnouncePulse(ref ra, ref dec));
			Assert.Equal(30, ra);
			Assert.Equal(40, dec);
		}

		[Fact]
		public void MetcalfSendsGuideCorrectionsAndMovesRA()
		{
			// Speeds outside sidereal ± the margins are refused
			Assert.False(driver.MetcafSetRA(1.10, 0.05, 0.05));
			Assert.False(driver.MetcafSetDec(0.5, 0.2));
			Assert.True(driver.MetcafSetRA(1.04, 0.05, 0.05));
			Assert.True(driver.MetcafEnable(true));
			double ra = driver.RightAscension;
			// Faster than sidereal drives west: RA falls by whole pulses
			Assert.True(TestMount.WaitUntil(() => driver.RightAscension < ra - 0.5 / 54000.0, 10000));
			double pulses = (ra - driver.RightAscension) * 54000.0;
			Assert.Equal(Math.Round(pulses), pulses, 6);

			// Slower than sidereal drives east: 0.8 of the 0.05 margin, about 0.6 pulses a second
			Assert.True(driver.MetcafSetRA(0.96, 0.05, 0.05));
			ra = driver.RightAscension;
			Thread.Sleep(6000);
			Assert.InRange((driver.RightAscension - ra) * 54000.0, 2 - 1e-6, 4 + 1e-6);
		}

		[Fact]
		public void SideOfDestinationStarTellsEastFromWest()
		{
			Assert.Equal(TelescopeSide.TeleEast, driver.SideOfDestinationStar(TestMount.RAFromMeridian(driver, -3.0), 20.0));
			Assert.Equal(TelescopeSide.TeleWest, driver.SideOfDestinationStar(TestMount.RAFromMeridian(driver, 3.0), 20.0));
		}

		[Fact]
		public void TrackingModeIsRefusedWithoutVersionOne()
		{
			// The emulator answers no version
			Assert.Equal(-1, driver.Version);
			driver.TrackingMode = 4;
			Assert.Equal(0, driver.TrackingMode);
		}
	}
}
