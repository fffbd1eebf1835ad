/*
 * Presenter for the TreeVault backup tab view, adding nothing to its base.
 */
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.Common
{
	public class ProgramSettingsTreeVaultBackupTabPresenter : Presenter<IProgramSettingsTreeVaultBackupTab>
	{
		
	}
}
