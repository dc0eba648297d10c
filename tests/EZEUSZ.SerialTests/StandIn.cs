using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace EZEUSZ.Tests
{
	/// <summary>
	/// Runs the E-ZEUS controller stand-in (stubs/ezeus_standin.py) on a pseudo-terminal while the
	/// serial tests run. Mono opens the link only with stubs/ptyioctl.so in LD_PRELOAD.
	/// </summary>
	public class StandIn : IDisposable
	{
		public static readonly string Link = Path.Combine(Path.GetTempPath(), "ezeus-" + Guid.NewGuid().ToString("N"));
		private readonly Process process;

		public StandIn()
		{
			Assert.Contains("ptyioctl.so", Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "");
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "stubs", "ezeus_standin.py")))
				dir = Path.GetDirectoryName(dir);
			ProcessStartInfo psi = new ProcessStartInfo("python3", "\"" + Path.Combine(dir, "stubs", "ezeus_standin.py") + "\" \"" + Link + "\"");
			psi.UseShellExecute = false;
			process = Process.Start(psi);
			Assert.True(TestMount.WaitUntil(() => File.Exists(Link), 10000));
		}

		public void Dispose()
		{
			process.Kill();
			process.WaitForExit();
			File.Delete(Link);
		}
	}

	[CollectionDefinition("Mount")]
	public class MountCollection : ICollectionFixture<StandIn>
	{
	}
}
