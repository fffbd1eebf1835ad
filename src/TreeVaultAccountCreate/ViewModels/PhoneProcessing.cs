using static FTM.UI.Common.TreeVaultAccountCreate.AccountCreationHelper;
using System.Windows;
using System.Net.Http;
using Sync.SMK.SSO.Model;

using FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate;
using Sync.SMK.SSO.Services;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.UI.Common.TreeVaultAccountCreate.ViewModels
{
    /// <summary>
    /// Thin wrappers that route each profile call through Run, which produces the (success,
    /// message) pair.
    /// </summary>
    public static class PhoneProcessing
    {
        /// <summary>
        /// The SSO profile with its contacts (phone numbers, country code first) and 2FA state.
        /// </summary>
        public static async Task<(bool success, string message, SsoUserProfile result)> GetUserProfileAsync(ISSOUserProfile client, CancellationTokenSource cts)
        {
            SsoUserProfile profile = null;
            // The lambda assigns the outer local, so profile stays null when the call does not
            // complete.
            var (success, message) = await Run(async ct => profile = await client.GetUserProfileAsync(ct), cts);
            return (success, message, profile);
        }

        /// <summary>
        /// Adds the number to the account and has a code sent to it by text or call.
        /// </summary>
        public static Task<(bool success, string message)> AddPhoneNumber(ISSOUserProfile client, string fullPhoneNumber, VerificationMethod method, CancellationTokenSource cts)
        {
            // The method is converted by MethodName into the name the service call takes.
            return Run(ct => client.AddPhoneNumberAsync(fullPhoneNumber, MethodName(method), ct), cts);
        }

        /// <summary>
        /// Pass the same full number that was added, together with the code the user received.
        /// </summary>
        public static Task<(bool success, string message)> VerifyPhoneNumber(ISSOUserProfile client, string fullPhoneNumber, string code, CancellationTokenSource cts)
        {
            return Run(ct => client.VerifyPhoneNumberAsync(fullPhoneNumber, code, ct), cts);
        }

        public static Task<(bool success, string message)> RemoveAsync(ISSOUserProfile client, string fullPhoneNumber, CancellationTokenSource cts)
        {
            return Run(ct => client.RemovePhoneNumberAsync(fullPhoneNumber, ct), cts);
        }
    }
}
