/*
 * A fixed-size dialog built entirely in its constructor. Callers act on the DialogResult from
 * ShowDialog, which the two buttons set through their own DialogResult.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Controls
{
	/// <summary>
	/// Tells the user that Internet Explorer 11 is needed. OK means "download it"; Cancel goes on
	/// without it.
	/// </summary>
	public class IE11requried : Form
	{
		public IE11requried()
		{
			Text = "Internet Explorer 11 required";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(400, 120);

			Label message = new Label
			{
				Text = "This program needs Internet Explorer 11 to show its web pages. Download it now?",
				Location = new Point(12, 12),
				Size = new Size(376, 56)
			};
			Button download = new Button { Text = "Download", DialogResult = DialogResult.OK, Location = new Point(232, 80), Size = new Size(75, 26) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(313, 80), Size = new Size(75, 26) };
			Controls.AddRange(new Control[] { message, download, cancel });
			// Enter presses Download and Esc presses Cancel. Closing the modal form from its title
			// bar also gives Cancel, so only the Download button means OK.
			AcceptButton = download;
			CancelButton = cancel;
		}
	}
}
