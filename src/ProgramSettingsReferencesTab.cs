/*
 * Shows two check boxes for automatic reference numbers of people and of relationships.
 * ReferenceTabInit loads them from Settings.Default; ReferencesTabSave sets _refNumberAreaChanged
 * when either differs from its setting, then writes both back, so the comparison has to come
 * first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.WinForms;

namespace FTM.UI.Common
{
	/// <summary>
	/// References tab of the Options dialog: automatic reference numbers for people and for
	/// relationships. Save tells whether either changed.
	/// </summary>
	[SmartPart, ToolboxItem(false)]
	public class ProgramSettingsReferencesTab : UserControl, ISmartPartInfoProvider
	{
		/// <summary>
		/// Stays false until ReferencesTabSave runs; this one flag covers both check boxes.
		/// </summary>
		public bool _refNumberAreaChanged;

		private readonly CheckBox checkBoxAutoRINPerson = new CheckBox { Name = "checkBoxAutoRINPerson", Text = "Automatic reference numbers for people" };
		private readonly CheckBox checkBoxAutoRINUnion = new CheckBox { Name = "checkBoxAutoRINUnion", Text = "Automatic reference numbers for relationships" };

		public ProgramSettingsReferencesTab()
		{
			BackColor = SystemColors.Window;
			// The people box sits at y 12 and the relationships box at y 38, 26 pixels apart, each
			// 360 wide.
			checkBoxAutoRINPerson.SetBounds(12, 12, 360, 21);
			checkBoxAutoRINUnion.SetBounds(12, 38, 360, 21);
			Controls.Add(checkBoxAutoRINPerson);
			Controls.Add(checkBoxAutoRINUnion);
		}

		public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
		{
			// Ignores the requested type and makes a new info object on each call.
			return new TabSmartPartInfo { Title = "References", Description = "Reference numbers" };
		}

		public void ReferenceTabInit()
		{
			checkBoxAutoRINPerson.Checked = Settings.Default.AutoRINPersonEnabled;
			checkBoxAutoRINUnion.Checked = Settings.Default.AutoRINUnionEnabled;
		}

		public void ReferencesTabSave()
		{
			_refNumberAreaChanged = checkBoxAutoRINPerson.Checked != Settings.Default.AutoRINPersonEnabled
				|| checkBoxAutoRINUnion.Checked != Settings.Default.AutoRINUnionEnabled;

			// Both settings are written even when unchanged.
			Settings.Default.AutoRINPersonEnabled = checkBoxAutoRINPerson.Checked;
			Settings.Default.AutoRINUnionEnabled = checkBoxAutoRINUnion.Checked;
		}
	}
}
