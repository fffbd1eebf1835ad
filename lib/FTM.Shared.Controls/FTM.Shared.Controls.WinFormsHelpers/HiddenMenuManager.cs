using System.Windows.Forms;

namespace FTM.Shared.Controls.WinFormsHelpers
{
	/// <summary>
	/// Gives a dialog a hidden menu whose shortcuts edit its text boxes: Ctrl+A selects all the text
	/// of the focused box, which a single-line text box does not do by itself. Cleanup takes it away.
	/// </summary>
	public class HiddenMenuManager
	{
		private Form _form;
		private MenuStrip _menu;

		public HiddenMenuManager(Form form)
		{
			_form = form;
			_menu = new MenuStrip { Visible = false };
			ToolStripMenuItem edit = new ToolStripMenuItem("Edit");
			edit.DropDownItems.Add(new ToolStripMenuItem("Select all", null, (s, e) => (ActiveTextBox() as TextBoxBase)?.SelectAll(), Keys.Control | Keys.A));
			_menu.Items.Add(edit);
			_form.Controls.Add(_menu);
		}

		private Control ActiveTextBox()
		{
			Control control = _form.ActiveControl;
			while (control is ContainerControl container && container.ActiveControl != null)
				control = container.ActiveControl;
			return control;
		}

		public void Cleanup()
		{
			if (_menu == null)
				return;
			_form.Controls.Remove(_menu);
			_menu.Dispose();
			_menu = null;
		}
	}
}
