/*
 * Calls the static EZEUSCtrl layer directly on StandIn's link, with no DriverLib involved. Each
 * test runs EZEUSCtrlInit in non-emulator mode and opens the port. Dispose aborts any goto before
 * closing, so no slew carries into the next test.
 */
using System;
using EZEUS;
using Xunit;

namespace EZEUSZ.Tests
{
	[Collection("Mount")]
	public class EZEUSCtrlSerialTests : IDisposable
	{
		public EZEUSCtrlSerialTests()
		{
			string link = StandIn.Link;
			EZEUSCtrl.EZEUSCtrlInit(false);
			Assert.True(EZEUSCtrl.OpenEZEUS(link));
		}

		public void Dispose()
		{
			EZEUSCtrl.AbortGoto();
			EZEUSCtrl.CloseEZEUS();
		}

		[Fact]
		public void VersionIsReadFromTheController()
		{
			Assert.Equal(1, EZEUSCtrl.GetVersion());
		}

		[Fact]
		public void SlowdownAndBacklashStepsRoundTrip()
		{
			int ra = 0, dec = 0;
			// Only the low byte of the Dec value is kept: 0x120 reads back as 0x20, while RA 10 is
			// unchanged.
			Assert.True(EZEUSCtrl.ChangeSlowdownStep(10, 0x120));
			Assert.True(EZEUSCtrl.GetSlowdownStep(ref ra, ref dec));
			Assert.Equal(10, ra);
			Assert.Equal(0x20, dec);

			Assert.True(EZEUSCtrl.ChangeBacklashStep(300, 400));
			Assert.Equal(1, EZEUSCtrl.GetBacklashStep(ref ra, ref dec));
			Assert.Equal(300, ra);
			Assert.Equal(400, dec);
			Assert.True(EZEUSCtrl.ChangeBacklashStep(0, 0));
			// With both backlash values back at zero, GetBacklashStep answers 0 instead of 1.
			Assert.Equal(0, EZEUSCtrl.GetBacklashStep(ref ra, ref dec));
		}

		[Fact]
		public void TrackingRateSetsTheDriveSpeed()
		{
			int ra0 = 0, ra1 = 0, dec = 0;
			// Twice the default 1296000. The default is restored before the range check, so a
			// failed check still leaves the normal rate.
			Assert.True(EZEUSCtrl.ChangeTrackingRate(2 * 1296000));
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra0, ref dec));
			System.Threading.Thread.Sleep(1000);
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra1, ref dec));
			Assert.True(EZEUSCtrl.ChangeTrackingRate(1296000));
			// Twice sidereal: about 30 pulses a second
			Assert.InRange(TestMount.Steps(ra0, ra1), 26, 36);
		}

		[Fact]
		public void GotoRAIsSlewingUntilItEnds()
		{
			int ra0 = 0, ra1 = 0, dec = 0;
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra0, ref dec));
			// With false the count goes down, by 3000 here.
			Assert.True(EZEUSCtrl.GotoRA(false, 3000));
			Assert.True(EZEUSCtrl.IsSlewingRA());
			Assert.True(EZEUSCtrl.IsMoving());
			Assert.True(TestMount.WaitUntil(() => !EZEUSCtrl.IsSlewingRA(), 10000));
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra1, ref dec));
			// 3000 back, and the drive's few pulses forward
			Assert.InRange(TestMount.Steps(ra0, ra1), -3000, -3000 + 30);
		}

		[Fact]
		public void ARejectedCommandAnswersFalse()
		{
			// A round of zero steps is refused with '!'
			Assert.False(EZEUSCtrl.ChangeRoundStep(0, 0));
			int ra = 0, dec = 0;
			// The refused change leaves the round where it was, 1296000 on RA.
			Assert.True(EZEUSCtrl.GetRoundStep(ref ra, ref dec));
			Assert.Equal(1296000, ra);
		}
	}
}
