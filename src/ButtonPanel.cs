using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common
{
	/// <summary>
	/// The row of buttons of the people toolbar: add, delete, colour coding, print and share, each
	/// showing an image of imageListButtonPanel. The panel that holds it fills the image list and
	/// handles the clicks.
	/// </summary>
	public class ButtonPanel : UserControl
	{
		public Button buttonAdd;
		public Button buttonDelete;
		public Button buttonColors;
		public Button buttonPrint;
		public Button buttonShare;
		public ImageList imageListButtonPanel;

		public ButtonPanel()
		{
			imageListButtonPanel = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, Padding = new Padding(2) };
			buttonAdd = NewButton("buttonAdd");
			buttonDelete = NewButton("buttonDelete");
			buttonColors = NewButton("buttonColors");
			buttonPrint = NewButton("buttonPrint");
			buttonShare = NewButton("buttonShare");
			buttons.Controls.AddRange(new Control[] { buttonAdd, buttonDelete, buttonColors, buttonPrint, buttonShare });
			Controls.Add(buttons);
		}

		private Button NewButton(string name)
		{
			return new Button
			{
				Name = name,
				ImageList = imageListButtonPanel,
				Size = new Size(28, 26),
				Margin = new Padding(1),
				FlatStyle = FlatStyle.Flat,
				UseVisualStyleBackColor = false
			};
		}
	}
}
