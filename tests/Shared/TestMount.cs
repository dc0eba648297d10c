using System;
using System.IO;
using System.Threading;
using TeleScope;

namespace EZEUSZ.Tests
{
	/// <summary>
	/// Test helper: each test process keeps its profile in a folder of its own, so no test touches
	/// the user's profile and test processes running side by side do not share one.
	/// </summary>
	public static class TestMount
	{
		static TestMount()
		{
			string dir = Path.Combine(Path.GetTempPath(), "ezeusz-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
		}

		/// <summary>Writes the profile that the next DriverLib reads, from MyProfile's defaults.</summary>
		public static MyProfile WriteProfile(bool emulator, string portName)
		{
			MyProfile mp = new MyProfile();
			mp = mp.ReadProfile(mp);
			mp.emulator = emulator;
			mp.PortName = portName;
			mp.WriteProfile(mp);
			return mp;
		}

		public static bool WaitUntil(Func<bool> condition, int timeoutMs)
		{
			DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			while (!condition())
			{
				if (DateTime.UtcNow > end)
					return false;
				Thread.Sleep(100);
			}
			return true;
		}

		/// <summary>Signed steps from one count to another, the short way round one turn of 1296000.</summary>
		public static int Steps(int from, int to)
		{
			int d = (to - from) % 1296000;
			return d > 648000 ? d - 1296000 : d < -648000 ? d + 1296000 : d;
		}

		/// <summary>RA the given hours east (positive) or west (negative) of the meridian now.</summary>
		public static double RAFromMeridian(DriverLib driver, double hours)
		{
			double ra = driver.LocalSiderealTime() + hours;
			return ra < 0 ? ra + 24 : ra >= 24 ? ra - 24 : ra;
		}
	}
}
