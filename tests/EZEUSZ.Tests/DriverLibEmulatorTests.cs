using System;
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
