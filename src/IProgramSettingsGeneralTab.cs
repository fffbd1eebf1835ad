namespace FTM.UI.Common
{
	/// <summary>
	/// The general tab of the Options dialog.
	/// </summary>
	public interface IProgramSettingsGeneralTab
	{
		void GeneralTabInit();

		void GeneralTabSave();
	}
}
