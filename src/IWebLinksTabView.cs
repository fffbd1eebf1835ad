using FTM.Shared;

namespace FTM.UI.Common
{
	/// <summary>
	/// The person's web links as WebLinksTabViewPresenter drives them.
	/// </summary>
	public interface IWebLinksTabView
	{
		void RefreshLinks();

		void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
	}
}
