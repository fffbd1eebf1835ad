using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// A text box that can take pasted lines as one line: with ReplaceNewLineWithSpaceOnPaste set,
	/// each line break of the pasted text becomes a space.
	/// </summary>
	public class TextBoxEx : TextBox
	{
		private const int WM_PASTE = 0x0302;

		public bool ReplaceNewLineWithSpaceOnPaste { get; set; }

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_PASTE && ReplaceNewLineWithSpaceOnPaste && !ReadOnly && Clipboard.ContainsText())
			{
				SelectedText = Clipboard.GetText().Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
				return;
			}
			base.WndProc(ref m);
		}
	}
}
