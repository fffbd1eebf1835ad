using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// A button with a drop-down part at its right end (ShowSplit): a click there opens its
	/// ContextMenuStrip below the button; a click elsewhere is an ordinary Click.
	/// </summary>
	public class SplitButtonEx : Button
	{
		private const int SplitWidth = 16;
		private bool _showSplit = true;

		public bool ShowSplit
		{
			get { return _showSplit; }
			set { _showSplit = value; Invalidate(); }
		}

		protected Rectangle SplitRectangle => new Rectangle(Width - SplitWidth, 0, SplitWidth, Height);

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (ShowSplit && ContextMenuStrip != null && e.Button == MouseButtons.Left && SplitRectangle.Contains(e.Location))
			{
				ShowDropDown();
				return;
			}
			base.OnMouseUp(e);
		}

		protected override void OnClick(EventArgs e)
		{
			// The drop-down part opens the menu in OnMouseUp and is no click of the button.
			if (ShowSplit && ContextMenuStrip != null && e is MouseEventArgs m && SplitRectangle.Contains(m.Location))
				return;
			base.OnClick(e);
		}

		public void ShowDropDown()
		{
			ContextMenuStrip?.Show(this, new Point(0, Height));
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			base.OnPaint(pevent);
			if (!ShowSplit || ContextMenuStrip == null)
				return;
			Rectangle split = SplitRectangle;
			int x = split.Left + split.Width / 2;
			int y = split.Top + split.Height / 2;
			using (Brush arrow = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
				pevent.Graphics.FillPolygon(arrow, new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) });
		}
	}
}
