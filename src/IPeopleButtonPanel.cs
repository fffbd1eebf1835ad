/*
 * Declares the people button panel's calls: privatizing, following settings changes, print
 * options.
 */
using FTM.Shared;

namespace FTM.UI.Common
{
	public interface IPeopleButtonPanel
	{
		void PrivatizeControl(bool privatize);

		void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);

		void ShowPrintOptions();
	}
}
