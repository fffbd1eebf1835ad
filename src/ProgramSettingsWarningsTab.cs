/*
 * Shows four warning switches in a column, fills them from Settings.Default in WarningsTabInit
 * and, in WarningsTabSave, sets _warningsAreaChanged if any box differs from its setting before
 * writing all four back. The unrecognized place name box can be switched only while the stored
 * place authority setting is on.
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
	/// Warnings tab of the Options dialog: which warnings and status messages are shown. Save
	/// tells whether any changed.
	/// </summary>
	[SmartPart, ToolboxItem(false)]
	public class ProgramSettingsWarningsTab : UserControl, ISmartPartInfoProvider
	{
		public bool _warningsAreaChanged;

		public readonly CheckBox checkBoxPlaceNameWarning = new CheckBox { Name = "checkBoxPlaceNameWarning", Text = "Unrecognized place names" };
		private readonly CheckBox checkBoxImprobableData = new CheckBox { Name = "checkBoxImprobableData", Text = "Improbable data" };
		private readonly CheckBox checkBoxNonCriticalWarnings = new CheckBox { Name = "checkBoxNonCriticalWarnings", Text = "Non-critical warnings" };
		private readonly CheckBox checkBoxInformationalStatus = new CheckBox { Name = "checkBoxInformationalStatus", Text = "Informational messages" };

		public ProgramSettingsWarningsTab()
		{
			BackColor = SystemColors.Window;
			// Each box goes 26 pixels below the last, so the tops are 12, 38, 64 and 90 in the
			// order of the array.
			int top = 12;
			foreach (CheckBox box in new[] { checkBoxPlaceNameWarning, checkBoxImprobableData, checkBoxNonCriticalWarnings, checkBoxInformationalStatus })
			{
				box.SetBounds(12, top, 300, 21);
				Controls.Add(box);
				top += 26;
			}
		}

		public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
		{
			return new TabSmartPartInfo { Title = "Warnings", Description = "Warnings" };
		}

		public void WarningsTabInit()
		{
			checkBoxPlaceNameWarning.Checked = Settings.Default.DisplayUnrecognizedPlaceNameWarning;
			// Enabled is read from the stored place authority setting when Init runs; nothing in
			// this class updates it afterwards.
			checkBoxPlaceNameWarning.Enabled = Settings.Default.UsePlaceAuthority;
			checkBoxImprobableData.Checked = Settings.Default.DisplayImprobableDataWarnings;
			checkBoxNonCriticalWarnings.Checked = Settings.Default.DisplayNonCriticalWarnings;
			checkBoxInformationalStatus.Checked = Settings.Default.DisplayInformationalStatus;
		}

		public void WarningsTabSave()
		{
			// One flag covers all four boxes; a disabled place name box still takes part with
			// whatever Checked value it holds.
			_warningsAreaChanged = checkBoxPlaceNameWarning.Checked != Settings.Default.DisplayUnrecognizedPlaceNameWarning
				|| checkBoxImprobableData.Checked != Settings.Default.DisplayImprobableDataWarnings
				|| checkBoxNonCriticalWarnings.Checked != Settings.Default.DisplayNonCriticalWarnings
				|| checkBoxInformationalStatus.Checked != Settings.Default.DisplayInformationalStatus;

			// Written after the comparison; the place name value is saved even while its box is
			// disabled.
			Settings.Default.DisplayUnrecognizedPlaceNameWarning = checkBoxPlaceNameWarning.Checked;
			Settings.Default.DisplayImprobableDataWarnings = checkBoxImprobableData.Checked;
			Settings.Default.DisplayNonCriticalWarnings = checkBoxNonCriticalWarnings.Checked;
			Settings.Default.DisplayInformationalStatus = checkBoxInformationalStatus.Checked;
		}
	}
}
