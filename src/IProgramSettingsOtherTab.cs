namespace FTM.UI.Common
{
	/// <summary>
	/// A further tab of the Options dialog; ProgramSettingsOtherTabPresenter asks nothing of it.
	/// </summary>
	public interface IProgramSettingsOtherTab
	{
	}
}
