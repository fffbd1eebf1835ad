using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// A text box with an icon button at its right end: the icon shows while the box has the focus,
	/// or always with AlwaysShowIcon.
	/// </summary>
	public class TextBoxWithIconControl : UserControl
	{
		protected AutoCompleteTextBox<string> textBox;
		protected Button btnIcon;
		private bool _alwaysShowIcon;

		public TextBoxWithIconControl()
		{
			textBox = new AutoCompleteTextBox<string> { Name = "textBox", Dock = DockStyle.Fill };
			btnIcon = new Button { Name = "btnIcon", Dock = DockStyle.Right, Width = 22, TabStop = false, FlatStyle = FlatStyle.Flat, BackColor = SystemColors.Window, Visible = false };
			btnIcon.FlatAppearance.BorderSize = 0;
			textBox.Enter += (s, e) => btnIcon.Visible = true;
			textBox.Leave += textBox_Leave;
			Controls.Add(textBox);
			Controls.Add(btnIcon);
			Height = textBox.Height;
		}

		public bool AlwaysShowIcon
		{
			get { return _alwaysShowIcon; }
			set
			{
				_alwaysShowIcon = value;
				btnIcon.Visible = value || textBox.Focused;
			}
		}

		protected virtual void textBox_Leave(object sender, EventArgs e)
		{
			// A click on the icon takes the focus from the box: the icon stays for that click.
			if (!_alwaysShowIcon && !btnIcon.ClientRectangle.Contains(btnIcon.PointToClient(Cursor.Position)))
				btnIcon.Visible = false;
		}
	}
}
