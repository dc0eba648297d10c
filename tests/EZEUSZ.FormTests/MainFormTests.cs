/*
 * Runs the main window on its own STA thread with a live message loop and checks its Connect and
 * Setup buttons by reading back the saved profile and fresh DriverLib objects. ShowWindow writes
 * an emulator profile on COM1, builds the form on that thread and blocks until Shown fires. Every
 * later touch of a control goes through Invoke or BeginInvoke onto that thread. CloseWindow closes
 * the form there and waits for the thread to end.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TeleScope;
using Xunit;

namespace EZEUSZ.Tests
{
	public class MainFormTests
	{
		private MainForm form;
		private Thread ui;

		// The window runs its own message loop, as under Program.Main
		private void ShowWindow()
		{
			// Written before MainForm is built, so what the window reads when it starts is the
			// emulator profile.
			TestMount.WriteProfile(true, "COM1");
			ManualResetEvent shown = new ManualResetEvent(false);
			ui = new Thread(() =>
			{
				form = new MainForm();
				form.Shown += (s, e) => shown.Set();
				Application.Run(form);
			});
			// Must come before Start, because a thread's apartment cannot be changed once it runs.
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			// WaitOne returns false on timeout, so a window that never appears fails here instead
			// of hanging the run.
			Assert.True(shown.WaitOne(30000));
		}

		private void CloseWindow()
		{
			// Closing the form passed to Application.Run ends its loop, so the UI thread exits and
			// Join can return.
			form.Invoke(new MethodInvoker(() => form.Close()));
			Assert.True(ui.Join(30000));
		}

		[Fact]
		public void ConnectButtonConnectsTheDriverThatTheWindowMade()
		{
			ShowWindow();
			Button connect = (Button)form.Controls["buttonConnect"];
			// Invoke waits for the click handler to finish, so the connection is already made when
			// the next line checks it.
			form.Invoke(new MethodInvoker(() => connect.PerformClick()));
			Assert.True(new DriverLib(true).Connected);
			Assert.Equal("切断", (string)form.Invoke(new Func<string>(() => connect.Text)));

			// Read while still connected, then compared to 4 decimal places with the ParkRA found
			// after closing.
			double ra = new DriverLib(true).RightAscension;
			CloseWindow();
			Assert.False(new DriverLib(true).Connected);
			// Closing saves where the mount points
			Assert.Equal(ra, new MyProfile().ReadProfile(new MyProfile()).ParkRA, 4);
		}

		[Fact]
		public void SetupButtonOpensTheDialogAndItsOkSavesTheProfile()
		{
			ShowWindow();
			Button setup = (Button)form.Controls["buttonSetup"];
			// The dialog is modal: the click returns when it closes
			IAsyncResult click = form.BeginInvoke(new MethodInvoker(() => setup.PerformClick()));
			SetupForm dialog = null;
			// Polls every 100 ms on the UI thread for a visible SetupForm; the assignment inside
			// the lambda keeps the one found.
			Assert.True(TestMount.WaitUntil(() => (dialog = (SetupForm)form.Invoke(new Func<SetupForm>(
				() => Application.OpenForms.OfType<SetupForm>().FirstOrDefault(f => f.Visible)))) != null, 30000));
			form.Invoke(new MethodInvoker(() =>
			{
				dialog.Controls["textBoxPort"].Text = "/tmp/ezeus";
				dialog.Controls["textBoxLatitude"].Text = "35.5";
				dialog.Controls["textBoxLongitude"].Text = "-139.75";
				((Button)dialog.Controls["buttonOK"]).PerformClick();
			}));
			// Returns only when the modal dialog has closed, so the profile is read after OK has
			// run.
			form.EndInvoke(click);

			// Saved on OK, before the window closes
			MyProfile saved = new MyProfile().ReadProfile(new MyProfile());
			Assert.Equal("/tmp/ezeus", saved.PortName);
			Assert.Equal(35.5, saved.SiteLatitude);
			Assert.Equal(-139.75, saved.SiteLongitude);
			CloseWindow();
		}
	}
}
