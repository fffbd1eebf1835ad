/*
 * A fixed-size modal form with two text boxes and OK and Cancel buttons. The caller sets
 * DialogTitle, and may set WebLink to prefill the boxes. It then shows the form and, on OK, reads
 * WebLinkData, which copies the boxes' current text.
 */
using System.Drawing;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
	/// <summary>
	/// Adds or edits a web link: its name and its address.
	/// </summary>
	public class AddEditWebLinkDialog : Form
	{
		private readonly TextBox txtName = new TextBox();
		private readonly TextBox txtURL = new TextBox();
		private readonly Button btnOK = new Button();
		private readonly Button btnCancel = new Button();

		public AddEditWebLinkDialog()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 110);

			Controls.Add(new Label { Text = "Name:", AutoSize = true, Location = new Point(12, 15) });
			txtName.SetBounds(80, 12, 328, 21);
			txtName.Name = "txtName";
			Controls.Add(new Label { Text = "Address:", AutoSize = true, Location = new Point(12, 45) });
			txtURL.SetBounds(80, 42, 328, 21);
			txtURL.Name = "txtURL";
			btnOK.SetBounds(252, 76, 75, 23);
			btnOK.Text = "OK";
			// Setting DialogResult on each button closes a modally shown form with that result, so
			// neither button needs a click handler. AcceptButton and CancelButton tie Enter and
			// Escape to them.
			btnOK.DialogResult = DialogResult.OK;
			btnCancel.SetBounds(333, 76, 75, 23);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			Controls.AddRange(new Control[] { txtName, txtURL, btnOK, btnCancel });
		}

		public string DialogTitle
		{
			get { return Text; }
			set { Text = value; }
		}

		/// <summary>The link being edited; its values fill the fields.</summary>
		public IWebLink WebLink
		{
			// This property is write-only and just fills the boxes; the edited values come back
			// only through WebLinkData.
			set
			{
				txtName.Text = value.Name;
				txtURL.Text = value.URL;
			}
		}

		/// <summary>The values in the fields.</summary>
		public WebLinkData WebLinkData
		{
			// A new object is built from the boxes on each read, with the text as typed and
			// untrimmed. Empty boxes give empty strings.
			get { return new WebLinkData { Name = txtName.Text, URL = txtURL.Text }; }
		}
	}
}
