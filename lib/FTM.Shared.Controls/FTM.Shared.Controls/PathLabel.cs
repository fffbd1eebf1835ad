using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// A label for file paths: a path too long for it loses characters in the middle, not at the
	/// end, so the file name stays visible.
	/// </summary>
	public class PathLabel : Label
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
				TextFormatFlags.PathEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
		}
	}
}
