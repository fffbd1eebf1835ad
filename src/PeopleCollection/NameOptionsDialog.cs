/*
 * The caller sets the four properties, then calls InnitializeDialog before showing the dialog;
 * that call remembers the values and puts them into the boxes. OK writes the boxes back into the
 * properties, and Cancel leaves the properties as they were.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common.PeopleCollection
{
	/// <summary>
	/// How the people index shows names: the also-known-as name (and as an extra entry), the
	/// married name, titles. ValueChanged tells whether OK left any option changed.
	/// </summary>
	public class NameOptionsDialog : Form
	{
		private CheckBox chkUseAKA;
		private CheckBox chkUseAKAAdditionalEntry;
		private CheckBox chkUseMarriedName;
		private CheckBox chkUseTitles;
		private Button btnOK;
		private Button btnCancel;
		/// <summary>
		/// The values as InnitializeDialog found them, which ValueChanged compares against; without
		/// that call they stay false.
		/// </summary>
		private bool _useAKA, _useAKAAdditionalEntry, _useMarriedName, _useTitles;

		public NameOptionsDialog()
		{
			InitializeComponent();
		}

		public bool UseAKA { get; set; }
		public bool UseAKAAdditionalEntry { get; set; }
		public bool UseMarriedName { get; set; }
		public bool UseTitles { get; set; }

		public bool ValueChanged =>
			UseAKA != _useAKA || UseAKAAdditionalEntry != _useAKAAdditionalEntry || UseMarriedName != _useMarriedName || UseTitles != _useTitles;

		/// <summary>Shows the options as they were set before the dialog opens.</summary>
		public void InnitializeDialog()
		{
			_useAKA = UseAKA;
			_useAKAAdditionalEntry = UseAKAAdditionalEntry;
			_useMarriedName = UseMarriedName;
			_useTitles = UseTitles;
			chkUseAKA.Checked = UseAKA;
			chkUseAKAAdditionalEntry.Checked = UseAKAAdditionalEntry;
			// The additional-entry box only matters with AKA names, so it is enabled only while
			// AKA is checked.
			chkUseAKAAdditionalEntry.Enabled = UseAKA;
			chkUseMarriedName.Checked = UseMarriedName;
			chkUseTitles.Checked = UseTitles;
		}

		private void chkUseAKA_CheckedChanged(object sender, EventArgs e)
		{
			chkUseAKAAdditionalEntry.Enabled = chkUseAKA.Checked;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			UseAKA = chkUseAKA.Checked;
			// With AKA off, the additional entry is stored as false even if its box is still
			// checked.
			UseAKAAdditionalEntry = chkUseAKA.Checked && chkUseAKAAdditionalEntry.Checked;
			UseMarriedName = chkUseMarriedName.Checked;
			UseTitles = chkUseTitles.Checked;
		}

		private void InitializeComponent()
		{
			this.chkUseAKA = new CheckBox();
			this.chkUseAKAAdditionalEntry = new CheckBox();
			this.chkUseMarriedName = new CheckBox();
			this.chkUseTitles = new CheckBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			this.chkUseAKA.Location = new Point(12, 12);
			this.chkUseAKA.Size = new Size(300, 20);
			this.chkUseAKA.Text = "Use also known as (AKA) names";
			this.chkUseAKA.TabIndex = 0;
			this.chkUseAKA.CheckedChanged += new EventHandler(this.chkUseAKA_CheckedChanged);
			this.chkUseAKAAdditionalEntry.Location = new Point(32, 36);
			this.chkUseAKAAdditionalEntry.Size = new Size(280, 20);
			this.chkUseAKAAdditionalEntry.Text = "List the AKA name as an additional entry";
			this.chkUseAKAAdditionalEntry.TabIndex = 1;
			this.chkUseMarriedName.Location = new Point(12, 60);
			this.chkUseMarriedName.Size = new Size(300, 20);
			this.chkUseMarriedName.Text = "Use married names for women";
			this.chkUseMarriedName.TabIndex = 2;
			this.chkUseTitles.Location = new Point(12, 84);
			this.chkUseTitles.Size = new Size(300, 20);
			this.chkUseTitles.Text = "Use titles";
			this.chkUseTitles.TabIndex = 3;
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(156, 116);
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.Text = "OK";
			this.btnOK.TabIndex = 4;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(237, 116);
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.TabIndex = 5;
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(324, 151);
			this.Controls.AddRange(new Control[] { this.chkUseAKA, this.chkUseAKAAdditionalEntry, this.chkUseMarriedName, this.chkUseTitles, this.btnOK, this.btnCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Name Display Options";
			this.ResumeLayout(false);
		}
	}
}
