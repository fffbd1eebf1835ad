using FTM.Shared;
using MyFamily.Shared;

namespace FTM.UI.Common
{
    /// <summary>
    /// The mini-navigator's view as its presenter drives it: shows a family, and follows changed
    /// program settings.
    /// </summary>
    public interface IPeopleMiniNavView
    {
        void Update(FamilyInfo family);

        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
    }
}
