/*
 * A modal dialog whose controls are fields set up where they are declared and placed by the
 * constructor. Callers preset it with the Set methods, show it, then read the getters once it
 * closes with OK. The descendants tick both enables its counter and decides whether
 * MaxDescendantGen reports that counter or 0, so a caller reads one number for both.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.Common
{
	/// <summary>
	/// The ancestors options of the people filter: all parents or the preferred ones, all spouses or
	/// the preferred ones, how many generations of ancestors, and (optionally) how many generations
	/// of the ancestors' descendants. 999 ancestor generations and no descendants at first.
	/// </summary>
	public class AncestorsDialog : Form
	{
		private readonly CheckBox chkAllParents = new CheckBox { Text = "Include all parents", Checked = true, AutoSize = true, Location = new Point(12, 12) };
		private readonly CheckBox chkAllSpouses = new CheckBox { Text = "Include all spouses", Checked = true, AutoSize = true, Location = new Point(12, 38) };
		private readonly Label lblAncestors = new Label { Text = "Generations of ancestors:", AutoSize = true, Location = new Point(12, 68) };
		private readonly NumericUpDown numAncestors = new NumericUpDown { Minimum = 1, Maximum = 999, Value = 999, Location = new Point(200, 66), Width = 70 };
		private readonly CheckBox chkDescendants = new CheckBox { Text = "Include descendants of ancestors, generations:", AutoSize = true, Location = new Point(12, 96) };
		/// <summary>
		/// Starts disabled to match the unticked box above it; its value stays at 1 until the user
		/// or SetDescendantsGenerations changes it.
		/// </summary>
		private readonly NumericUpDown numDescendants = new NumericUpDown { Minimum = 1, Maximum = 999, Value = 1, Location = new Point(300, 94), Width = 70, Enabled = false };
		/// <summary>
		/// A button's DialogResult closes the modal form with that result, so no click handlers are
		/// needed.
		/// </summary>
		private readonly Button btnOK = new Button { Text = GlobalStrings.OK, DialogResult = DialogResult.OK, Location = new Point(214, 130) };
		private readonly Button btnCancel = new Button { Text = GlobalStrings.Cancel, DialogResult = DialogResult.Cancel, Location = new Point(295, 130) };

		public AncestorsDialog()
		{
			Text = GlobalStrings.AncestorsOf;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			ClientSize = new Size(384, 165);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			// Setting Checked from code fires this too, so SetDescendantsGenerations enables or
			// disables the counter as well.
			chkDescendants.CheckedChanged += (s, e) => numDescendants.Enabled = chkDescendants.Checked;
			Controls.AddRange(new Control[] { chkAllParents, chkAllSpouses, lblAncestors, numAncestors, chkDescendants, numDescendants, btnOK, btnCancel });
		}

		public bool IncludeAllParents => chkAllParents.Checked;
		public bool IncludeAllSpouses => chkAllSpouses.Checked;
		public int MaxAncestorGen => (int)numAncestors.Value;
		/// <summary>0 unless the descendants option is on.</summary>
		public int MaxDescendantGen => chkDescendants.Checked ? (int)numDescendants.Value : 0;

		public void SetIncludeAllParents(bool value) => chkAllParents.Checked = value;
		public void SetIncludeAllSpouses(bool value) => chkAllSpouses.Checked = value;
		/// <summary>
		/// NumericUpDown.Value throws outside Minimum to Maximum, so the value is clamped first: 0
		/// becomes 1 and 5000 becomes 999.
		/// </summary>
		public void SetAncestorsGenerations(int value) => numAncestors.Value = Math.Max(numAncestors.Minimum, Math.Min(numAncestors.Maximum, value));

		/// <summary>
		/// Zero or less unticks the option and leaves the counter's last value untouched. A
		/// positive value is capped at the counter's maximum, so 5000 shows as 999. No lower clamp
		/// is needed because the value is at least 1 in that branch.
		/// </summary>
		public void SetDescendantsGenerations(int value)
		{
			chkDescendants.Checked = value > 0;
			if (value > 0)
				numDescendants.Value = Math.Min(numDescendants.Maximum, value);
		}
	}
}
