/*
 * Paints a panel with the light control colour and a one-pixel gray line across its full width at
 * y = 1, drawn on every paint as a top separator.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.Common {
#pragma warning disable DesignerCategory
	[ToolboxItem(false)]
	public partial class TabbedBottomPanel : System.Windows.Forms.UserControl {
		public TabbedBottomPanel() {
			InitializeComponent();
			BackColor = Settings.Default.ControlLightColor;
		}

		private void TabbedBottomPanel_onPaint(object sender, PaintEventArgs e) {
			Pen pen = new Pen(Settings.Default.GrayTextColor);
			e.Graphics.DrawLine(pen, 0, 1, Width, 1);
		}
	}
}
