/*
 * Shows the date format, four name options, the place authority switch and the home country as a
 * column of controls built in code. DateTabInit fills the controls from Settings.Default;
 * DateTabSave then compares each area with the stored values, sets the matching public flag, and
 * writes the controls back. Save has to compare before writing, or every flag would come out
 * false.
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
	/// Dates, names and places tab of the Options dialog: the date format, the name options and the
	/// place authority with the home country left out of place names. Save sets a flag for each
	/// area that changed.
	/// </summary>
	[SmartPart, ToolboxItem(false)]
	public class ProgramSettingsDatesTab : UserControl, ISmartPartInfoProvider
	{
		/// <summary>
		/// Change flags are set only by DateTabSave and read by the caller; before the first save
		/// they are all false.
		/// </summary>
		public bool _NameOptionsAreaChanged;
		public bool _placesAreaChanged;
		public bool _placeAreaHomeCountryChanged;
		public bool _dateAreaChanged;

		private readonly TextBox textBoxDateFormat = new TextBox { Name = "textBoxDateFormat" };
		private readonly CheckBox checkBoxUseAKA = new CheckBox { Name = "checkBoxUseAKA", Text = "Use AKA" };
		private readonly CheckBox checkBoxUseAKAAdditionalEntry = new CheckBox { Name = "checkBoxUseAKAAdditionalEntry", Text = "Add AKA as an additional index entry" };
		private readonly CheckBox checkBoxUseMarriedName = new CheckBox { Name = "checkBoxUseMarriedName", Text = "Use married names" };
		private readonly CheckBox checkBoxUseTitle = new CheckBox { Name = "checkBoxUseTitle", Text = "Use titles" };
		public readonly CheckBox checkBoxUsePlaceAuthority = new CheckBox { Name = "checkBoxUsePlaceAuthority", Text = "Use place authority" };
		private readonly TextBox textBoxHomeCountry = new TextBox { Name = "textBoxHomeCountry" };

		public ProgramSettingsDatesTab()
		{
			BackColor = SystemColors.Window;
			AddRow("Date format:", textBoxDateFormat, 12);
			AddRow(null, checkBoxUseAKA, 44);
			AddRow(null, checkBoxUseAKAAdditionalEntry, 68);
			AddRow(null, checkBoxUseMarriedName, 92);
			AddRow(null, checkBoxUseTitle, 116);
			AddRow(null, checkBoxUsePlaceAuthority, 148);
			AddRow("Home country:", textBoxHomeCountry, 176);
		}

		/// <summary>
		/// Adds one row at the given top: a label at x 12 and 3 pixels lower than the control, and
		/// the control 300 by 21 at x 120, or at x 12 when there is no label. Example: "Date
		/// format:" at 12 puts the label at (12, 15) and the box at (120, 12).
		/// </summary>
		private void AddRow(string label, Control control, int top)
		{
			if (label != null)
				Controls.Add(new Label { Text = label, AutoSize = true, Location = new Point(12, top + 3) });
			control.SetBounds(label != null ? 120 : 12, top, 300, 21);
			Controls.Add(control);
		}

		public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
		{
			// The requested type is not looked at, and a new info object is made on each call.
			return new TabSmartPartInfo { Title = "Dates/Names", Description = "Dates, names and places" };
		}

		public void DateTabInit()
		{
			textBoxDateFormat.Text = Settings.Default.DateOutputFormatString;
			checkBoxUseAKA.Checked = Settings.Default.NameOptionsUseAKA;
			checkBoxUseAKAAdditionalEntry.Checked = Settings.Default.NameOptionsUseAKAAdditionalEntry;
			checkBoxUseMarriedName.Checked = Settings.Default.NameOptionsUseMarriedName;
			checkBoxUseTitle.Checked = Settings.Default.NameOptionsUseTitle;
			checkBoxUsePlaceAuthority.Checked = Settings.Default.UsePlaceAuthority;
			textBoxHomeCountry.Text = Settings.Default.ExcludedCountry;
		}

		public void DateTabSave()
		{
			_dateAreaChanged = textBoxDateFormat.Text != Settings.Default.DateOutputFormatString;
			// Any one of the four name check boxes differing from its setting marks the whole name
			// area as changed.
			_NameOptionsAreaChanged = checkBoxUseAKA.Checked != Settings.Default.NameOptionsUseAKA
				|| checkBoxUseAKAAdditionalEntry.Checked != Settings.Default.NameOptionsUseAKAAdditionalEntry
				|| checkBoxUseMarriedName.Checked != Settings.Default.NameOptionsUseMarriedName
				|| checkBoxUseTitle.Checked != Settings.Default.NameOptionsUseTitle;
			_placesAreaChanged = checkBoxUsePlaceAuthority.Checked != Settings.Default.UsePlaceAuthority;
			// A null stored country is compared as empty, so an empty box against a null setting
			// is not a change; the box's Text itself is never null.
			_placeAreaHomeCountryChanged = textBoxHomeCountry.Text != (Settings.Default.ExcludedCountry ?? string.Empty);

			// Every value is written back, changed or not, only after all four flags are set.
			Settings.Default.DateOutputFormatString = textBoxDateFormat.Text;
			Settings.Default.NameOptionsUseAKA = checkBoxUseAKA.Checked;
			Settings.Default.NameOptionsUseAKAAdditionalEntry = checkBoxUseAKAAdditionalEntry.Checked;
			Settings.Default.NameOptionsUseMarriedName = checkBoxUseMarriedName.Checked;
			Settings.Default.NameOptionsUseTitle = checkBoxUseTitle.Checked;
			Settings.Default.UsePlaceAuthority = checkBoxUsePlaceAuthority.Checked;
			Settings.Default.ExcludedCountry = textBoxHomeCountry.Text;
		}
	}
}
