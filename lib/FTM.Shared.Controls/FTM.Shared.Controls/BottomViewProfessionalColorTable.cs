/*
 * Supplies the bottom panels' tool strip colours from the application settings. The strip's three
 * gradient stops and its border all return the panel background, so the strip draws flat. Hovered
 * buttons use the light control colour and pressed buttons the control colour. Each getter reads
 * Settings.Default on every call rather than storing a value.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>Colours of the tool strips of the bottom panels: flat, in the panel's colour.</summary>
	public class BottomViewProfessionalColorTable : ProfessionalColorTable
	{
		public override Color ToolStripGradientBegin { get { return Settings.Default.BackgroundPanel; } }
		public override Color ToolStripGradientMiddle { get { return Settings.Default.BackgroundPanel; } }
		public override Color ToolStripGradientEnd { get { return Settings.Default.BackgroundPanel; } }
		public override Color ToolStripBorder { get { return Settings.Default.BackgroundPanel; } }
		/// <summary>
		/// The highlight and all three selected stops share one colour, so a hovered button gets a
		/// solid fill with no visible gradient.
		/// </summary>
		public override Color ButtonSelectedHighlight { get { return Settings.Default.ControlLightColor; } }
		public override Color ButtonSelectedGradientBegin { get { return Settings.Default.ControlLightColor; } }
		public override Color ButtonSelectedGradientMiddle { get { return Settings.Default.ControlLightColor; } }
		public override Color ButtonSelectedGradientEnd { get { return Settings.Default.ControlLightColor; } }
		public override Color ButtonPressedGradientBegin { get { return Settings.Default.ControlColor; } }
		public override Color ButtonPressedGradientMiddle { get { return Settings.Default.ControlColor; } }
		public override Color ButtonPressedGradientEnd { get { return Settings.Default.ControlColor; } }
	}
}
