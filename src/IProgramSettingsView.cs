namespace FTM.UI.Common
{
	/// <summary>
	/// The Options dialog as ProgramSettingsViewPresenter drives it.
	/// </summary>
	public interface IProgramSettingsView
	{
		/// <summary>Opens the dialog on the TreeVault backup tab.</summary>
		bool ActivateTreeVault { get; set; }
	}
}
