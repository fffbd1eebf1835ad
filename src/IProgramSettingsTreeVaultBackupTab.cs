namespace FTM.UI.Common
{
	/// <summary>
	/// The TreeVault backup tab of the Options dialog.
	/// </summary>
	public interface IProgramSettingsTreeVaultBackupTab
	{
		void TabActivated();

		void CancelOperations();
	}
}
