using FTM.Shared.Helpers;
using FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common.Helpers
{
    /// <summary>
    /// The program's own predefined message box buttons.
    /// </summary>
    public static class FTMMessageBoxPredefinedButtonInfoFactory
    {
        /// <summary>
        /// Opens the topic of the program's help file; the box stays open.
        /// </summary>
        public static ButtonInfo CreateHelp(string helpTopic, ButtonInfo.HorizontalAlignment horizontalAlignment = ButtonInfo.HorizontalAlignment.Left)
        {
            return MessageBoxPredefinedButtonInfoFactory.CreateHelp(helpTopic, horizontalAlignment);
        }
    }
}
