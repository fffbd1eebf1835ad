using FTM.Shared;

namespace FTM.UI.Common
{
	/// <summary>
	/// The person's task list as TaskTabViewPresenter drives it.
	/// </summary>
	public interface ITaskTabView
	{
		void RefreshTasks();

		void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
	}
}
