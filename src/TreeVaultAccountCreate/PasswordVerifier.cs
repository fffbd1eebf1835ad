using System;
using System.Linq;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.Shared.Services.MessageBoxService;
using FTM.UI.Common.Properties;

namespace FTM.UI.Common.TreeVaultAccountCreate
{
    /// <summary>
    /// The account password rule: at least 8 characters, with a letter and a digit.
    /// </summary>
    public static class PasswordVerifier
    {
        public const int MinLength = 8;

        public static bool VerifyPassword(string password)
        {
            return !string.IsNullOrEmpty(password)
                && password.Length >= MinLength
                && password.Any(char.IsLetter)
                && password.Any(char.IsDigit);
        }

        /// <summary>Tells the user that the reset e-mail has been sent.</summary>
        public static void ShowResendPasswordDialog(IMessageBoxService messageBoxService, IntPtr ownerHandle)
        {
            var ok = MessageBoxPredefinedButtonInfoFactory.CreateOk();
            (messageBoxService as IFTMMessageBoxService)?.CreateStandardDialog(GlobalStrings.TreeVaultCloudServices,
                ChangePasswordDlgResources.ResetPasswordEmailSent, string.Empty,
                Image.Information, new[] { ok }, ok, ownerHandle)?.ShowDialog();
        }
    }
}
