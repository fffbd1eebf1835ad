/*
 * Paints the panel's background as a vertical gradient over the whole client area, then, with
 * Draw3D, Width3D nested raised borders.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FTM.UI.Common
{
	/// <summary>
	/// Panel filled with a vertical gradient from GradientBegin to GradientEnd; with Draw3D it has a
	/// raised border Width3D pixels wide.
	/// </summary>
	[ToolboxItem(true)]
	public class Panel3D : Panel
	{
		public Panel3D()
		{
			DoubleBuffered = true;
			// A resize repaints the whole panel, so the gradient stretches to the new height.
			ResizeRedraw = true;
		}

		[DefaultValue(true)]
		public bool Draw3D { get; set; } = true;

		public Color GradientBegin { get; set; } = SystemColors.Control;

		public Color GradientEnd { get; set; } = SystemColors.Control;

		[DefaultValue(1)]
		public int Width3D { get; set; } = 1;

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// LinearGradientBrush rejects an empty rectangle, as when the panel is collapsed or
			// minimised.
			if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
				return;
			using (var brush = new LinearGradientBrush(ClientRectangle, GradientBegin, GradientEnd, LinearGradientMode.Vertical))
				e.Graphics.FillRectangle(brush, ClientRectangle);
			if (Draw3D)
			{
				Rectangle border = ClientRectangle;
				for (int i = 0; i < Width3D; i++)
				{
					ControlPaint.DrawBorder3D(e.Graphics, border, Border3DStyle.Raised);
					// Each pass draws a one-pixel ring inside the last, so Width3D 3 gives a
					// 3-pixel border and zero gives none.
					border.Inflate(-1, -1);
				}
			}
		}
	}
}
