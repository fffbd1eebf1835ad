using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// A tool strip that acts on the first click even when its window is not active
	/// (ClickThrough), and can leave its buttons unhighlighted under the pointer.
	/// </summary>
	public class ToolStripEx : ToolStrip
	{
		private const int WM_MOUSEACTIVATE = 0x21;
		private const int MA_ACTIVATEANDEAT = 2;
		private const int MA_ACTIVATE = 1;

		public bool ClickThrough { get; set; }

		public bool SuppressHighlighting { get; set; }

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (ClickThrough && m.Msg == WM_MOUSEACTIVATE && m.Result == (System.IntPtr)MA_ACTIVATEANDEAT)
				m.Result = (System.IntPtr)MA_ACTIVATE;
		}

		protected override void OnMouseMove(MouseEventArgs mea)
		{
			if (SuppressHighlighting && GetItemAt(mea.Location) is ToolStripButton)
				return;
			base.OnMouseMove(mea);
		}
	}
}
