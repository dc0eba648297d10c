using System;
using System.Threading;
using System.Windows.Forms;
using TeleScope;
using Xunit;

namespace EZEUSZ.Tests
{
	public class MainFormTests
	{
		[Fact]
		public void ConnectButtonConnectsTheDriverThatTheWindowMade()
		{
			TestMount.WriteProfile(true, "COM1");
			MainForm form = null;
			ManualResetEvent shown = new ManualResetEvent(false);
			// The window runs its own message loop, as under Program.Main
			Thread ui = new Thread(() =>
			{
				form = new MainForm();
				form.Shown += (s, e) => shown.Set();
				Application.Run(form);
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			Assert.True(shown.WaitOne(30000));

			Button connect = (Button)form.Controls["buttonConnect"];
			form.Invoke(new MethodInvoker(() => connect.PerformClick()));
			Assert.True(new DriverLib(true).Connected);
			Assert.Equal("切断", (string)form.Invoke(new Func<string>(() => connect.Text)));

			double ra = new DriverLib(true).RightAscension;
			form.Invoke(new MethodInvoker(() => form.Close()));
			Assert.True(ui.Join(30000));
			Assert.False(new DriverLib(true).Connected);
			// Closing saves where the mount points
			Assert.Equal(ra, new MyProfile().ReadProfile(new MyProfile()).ParkRA, 4);
		}
	}
}
