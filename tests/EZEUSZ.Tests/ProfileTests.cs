/*
 * Checks that MyProfile writes and reads back through TeleScope.ini under the application-data
 * folder, which TestMount moves into a temporary folder for each process. It also checks that a
 * missing file reads back as the defaults.
 */
using System;
using System.IO;
using TeleScope;
using Xunit;

namespace EZEUSZ.Tests
{
	[Collection("Mount")]
	public class ProfileTests
	{
		[Fact]
		public void WrittenProfileReadsBack()
		{
			MyProfile mp = TestMount.WriteProfile(true, "COM7");
			mp.SiteLatitude = 12.5;
			// The helper wrote the file before the latitude changed, so this second write stores
			// 12.5.
			mp.WriteProfile(mp);

			MyProfile read = new MyProfile().ReadProfile(new MyProfile());
			Assert.Equal("COM7", read.PortName);
			Assert.True(read.emulator);
			Assert.Equal(12.5, read.SiteLatitude);
		}

		[Fact]
		public void MissingFileGivesTheDefaults()
		{
			TestMount.WriteProfile(true, "COM7");
			string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Aries", "TeleScope.ini");
			Assert.True(File.Exists(file));
			// Deleting the file makes the next read fall back to defaults, which differ from the
			// COM7 emulator profile just written.
			File.Delete(file);

			MyProfile read = new MyProfile().ReadProfile(new MyProfile());
			Assert.Equal("COM1", read.PortName);
			Assert.False(read.emulator);
			Assert.Equal(33.92166666666667, read.SiteLatitude);
			Assert.Equal(500, read.timerPeriod);
			Assert.Equal(0.6, read.TimeRange);
			Assert.True(read.Profile210);
		}
	}
}
