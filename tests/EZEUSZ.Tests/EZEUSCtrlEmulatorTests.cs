/*
 * Calls EZEUSCtrl directly against the EM200 emulator on COM1. The constructor touches
 * Emulator.Driver, which builds the one driver and runs EZEUSCtrlInit if nothing has yet. Because
 * the driver and these calls share static state, it must be disconnected before the port is opened
 * here. Dispose aborts any goto and closes the port, so each test starts with the port open and
 * nothing slewing.
 */
using System;
using System.Threading;
using EZEUS;
using Xunit;

namespace EZEUSZ.Tests
{
	[Collection("Mount")]
	public class EZEUSCtrlEmulatorTests : IDisposable
	{
		public EZEUSCtrlEmulatorTests()
		{
			// The driver must be disconnected, because it shares this port state.
			Assert.False(Emulator.Driver.Connected);
			Assert.True(EZEUSCtrl.OpenEZEUS("COM1"));
		}

		public void Dispose()
		{
			EZEUSCtrl.AbortGoto();
			EZEUSCtrl.CloseEZEUS();
		}

		[Fact]
		public void GotoRASlewsUntilTheStepsAreCovered()
		{
			int ra0 = 0, dec0 = 0, ra1 = 0, dec1 = 0;
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra0, ref dec0));
			// With true the count goes up, by 12000 here, and Dec must stay where it was.
			Assert.True(EZEUSCtrl.GotoRA(true, 12000));
			Assert.True(EZEUSCtrl.IsSlewingRA());
			Assert.True(TestMount.WaitUntil(() => !EZEUSCtrl.IsSlewingRA(), 10000));
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra1, ref dec1));
			// The goto covers the steps; the drive adds a few more while the test reads
			Assert.InRange(TestMount.Steps(ra0, ra1), 12000, 12000 + 60);
			Assert.Equal(dec0, dec1);
		}

		[Fact]
		public void AbortGotoEndsTheSlew()
		{
			// 500000 steps is far enough that the slew is still running when it is aborted.
			Assert.True(EZEUSCtrl.GotoDec(true, 500000));
			Assert.True(EZEUSCtrl.IsSlewingDec());
			Assert.True(EZEUSCtrl.AbortGoto());
			Assert.False(EZEUSCtrl.IsSlewingDec());
			Assert.False(EZEUSCtrl.IsMoving());
		}

		[Fact]
		public void AMoveAfterAStoppedGotoSlewsUntilHalted()
		{
			// The steps that the stopped goto left must not end the hand pad's slew
			Assert.True(EZEUSCtrl.GotoRA(true, 300));
			Assert.True(EZEUSCtrl.AbortGoto());
			// A hand-pad move has no step count, so it keeps slewing after 500 ms until HaltRA
			// stops it.
			Assert.True(EZEUSCtrl.MoveRA(true, 2));
			Thread.Sleep(500);
			Assert.True(EZEUSCtrl.IsSlewingRA());
			Assert.True(EZEUSCtrl.HaltRA());
			Assert.False(EZEUSCtrl.IsSlewingRA());
		}

		[Fact]
		public void AStoppedDriveHoldsRAWhileDecSlewsAndTracksAgainFromTheRestart()
		{
			int ra0 = 0, dec0 = 0, ra1 = 0, dec1 = 0;
			// Stops the RA drive, so the RA count must hold while only Dec moves.
			Assert.True(EZEUSCtrl.Shutdown());
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra0, ref dec0));
			Assert.True(EZEUSCtrl.MoveDec(true, 2));
			Assert.True(TestMount.WaitUntil(() => EZEUSCtrl.GetCurrentPos(ref ra1, ref dec1) && dec1 != dec0, 5000));
			Assert.True(EZEUSCtrl.HaltDec());
			Thread.Sleep(1000);
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra1, ref dec1));
			Assert.Equal(ra0, ra1);
			// Back on, the drive counts about 15 pulses a second from the restart, none for the stop
			Assert.True(EZEUSCtrl.HaltRA());
			Thread.Sleep(2000);
			Assert.True(EZEUSCtrl.GetCurrentPos(ref ra1, ref dec1));
			// About 15 pulses a second over 2000 ms gives about 30.
			Assert.InRange(TestMount.Steps(ra0, ra1), 26, 34);
		}

		[Fact]
		public void RoundAndPreannounceStepsRoundTrip()
		{
			int ra = 0, dec = 0;
			Assert.True(EZEUSCtrl.ChangeRoundStep(1296000, 648000));
			Assert.True(EZEUSCtrl.GetRoundStep(ref ra, ref dec));
			Assert.Equal(1296000, ra);
			Assert.Equal(648000, dec);
			// Set back to 1296000 on both axes, the one turn that TestMount.Steps assumes.
			Assert.True(EZEUSCtrl.ChangeRoundStep(1296000, 1296000));

			Assert.True(EZEUSCtrl.ChangePreannounceStep(20, 0x1FE));
			Assert.True(EZEUSCtrl.GetPreannounceStep(ref ra, ref dec));
			Assert.Equal(20, ra);
			// Only the low byte is sent
			Assert.Equal(0xFE, dec);
		}

		[Fact]
		public void AClosedPortAnswersFalse()
		{
			int ra = 0, dec = 0;
			// Dispose later runs AbortGoto and CloseEZEUS on this closed port and ignores their
			// results.
			EZEUSCtrl.CloseEZEUS();
			Assert.False(EZEUSCtrl.GetCurrentPos(ref ra, ref dec));
			Assert.False(EZEUSCtrl.GotoRA(true, 100));
			Assert.False(EZEUSCtrl.AbortGoto());
			Assert.Equal(-1, EZEUSCtrl.GetVersion());
		}
	}
}
