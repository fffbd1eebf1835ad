using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>A label whose text wraps over as many lines as its width needs; it grows in height to show them.</summary>
	public class MultiLineLabel : Label
	{
		public MultiLineLabel()
		{
			AutoSize = false;
		}

		protected override void OnTextChanged(System.EventArgs e)
		{
			base.OnTextChanged(e);
			FitHeight();
		}

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);
			FitHeight();
		}

		private void FitHeight()
		{
			if (Width <= 0)
				return;
			int height = TextRenderer.MeasureText(Text, Font, new Size(Width, int.MaxValue), TextFormatFlags.WordBreak).Height + Padding.Vertical;
			if (height > Height)
				Height = height;
		}
	}
}
