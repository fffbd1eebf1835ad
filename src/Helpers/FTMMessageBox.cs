using System;
using FTM.Shared.Services;
using Microsoft.Practices.CompositeUI;
using ButtonInfo = FTM.Shared.Services.MessageBoxService.ButtonInfo;
using Image = FTM.Shared.Services.MessageBoxService.Image;

namespace FTM.UI.Common.Helpers
{
    /// <summary>
    /// Message boxes shown through the work item's message box service.
    /// </summary>
    public static class FTMMessageBox
    {
        /// <summary>
        /// Shows an alert with two buttons, left to right, and returns the one clicked; the
        /// default button when the box is closed another way or there is no message box service.
        /// </summary>
        public static ButtonInfo ShowAlertWithTwoButtons(WorkItem workItem, string title, ButtonInfo leftButton, ButtonInfo rightButton, ButtonInfo defaultButton,
            string messageText, string detailedText, IntPtr ownerHandle, Image image = Image.Warning)
        {
            IFTMMessageBoxService messageBoxService = workItem?.Services.Get<IFTMMessageBoxService>();
            if (messageBoxService == null)
            {
                return defaultButton;
            }

            ButtonInfo[] buttons = { leftButton, rightButton };
            int? clicked = messageBoxService.CreateStandardDialog(title, messageText, detailedText, image, buttons, defaultButton, ownerHandle).ShowDialog();
            return clicked.HasValue && clicked.Value >= 0 && clicked.Value < buttons.Length ? buttons[clicked.Value] : defaultButton;
        }
    }
}
