using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Services.MessageBoxService;
using MyFamily.Shared.LocationConfiguration;

namespace FTM.UI.Common.Helpers
{
    /// <summary>
    /// Message box buttons of the TreeVault boxes.
    /// </summary>
    public static class FTMTreeVaultMessageBoxPredefinedButtonInfoFactory
    {
        /// <summary>
        /// "Get assistance": opens the TreeVault assistance page.
        /// </summary>
        public static ButtonInfo CreateGetAssistance()
        {
            return MessageBoxPredefinedButtonInfoFactory.CreateOpenUriButton(GlobalStrings.GetSyncAssistance, LocationProvider.Current.TreeVaultAssistanceURL);
        }
    }
}
