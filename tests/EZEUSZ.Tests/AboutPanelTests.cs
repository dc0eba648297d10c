/*
 * Opens the about panel and checks that its icon and picture are loaded and that the first line of
 * label2 ends with the version, after trimming a CRLF's \r.
 */
using System.Windows.Forms;
using Xunit;

namespace EZEUSZ.Tests
{
	[Collection("Mount")]
	public class AboutPanelTests
	{
		[Fact]
		public void OpensWithItsResourcesAndTheVersion()
		{
			using (AboutPanel panel = new AboutPanel())
			{
				panel.Show();
				Assert.NotNull(panel.Icon);
				Assert.NotNull(((PictureBox)panel.Controls["pictureBox1"]).Image);
				string first = panel.Controls["label2"].Text.Split('\n')[0].TrimEnd('\r');
				Assert.EndsWith("Ver. 2.10β(IPC)", first);
				panel.Close();
			}
		}
	}
}
