/*
 * Shows a marquee bar under a line of text, starting with the loading string; Text reads and sets
 * that line.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>A small "please wait" box: a running bar under a line of text.</summary>
	public class WaitControl : UserControl
	{
		private readonly Label _label;
		private readonly ProgressBar _bar;

		public WaitControl()
		{
			_label = new Label { Text = GlobalStrings.Loading, Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleCenter };
			_bar = new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Top, Height = 14 };
			// The label, added last, is docked first, so it takes the top and the bar sits below
			// it; swapping these adds flips them.
			Controls.Add(_bar);
			Controls.Add(_label);
			Size = new Size(140, 40);
		}

		/// <summary>
		/// Sets the shown line, not the control's own text.
		/// </summary>
		public override string Text
		{
			get => _label.Text;
			set => _label.Text = value;
		}
	}
}
