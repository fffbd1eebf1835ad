using System;
using System.Threading;
using System.Threading.Tasks;
using FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate;
using Sync.SMK.Services.GeneralClient;
using Sync.SMK.SSO.Model;

namespace FTM.UI.Common.TreeVaultAccountCreate
{
    /// <summary>
    /// Calls of the account pages: each returns success and the message to show on failure.
    /// </summary>
    public static class AccountCreationHelper
    {
        /// <summary>
        /// The message of a failed call: the SSO error's message where the server gave one.
        /// </summary>
        public static string ErrorMessage(Exception exception)
        {
            if (exception is HttpApiException api && api.ErrorContent is Error error && !string.IsNullOrEmpty(error.Message))
            {
                return error.Message;
            }
            return exception.Message;
        }

        /// <summary>
        /// "sms" or "call", as the SSO service names the verification methods.
        /// </summary>
        public static string MethodName(VerificationMethod method)
        {
            return method == VerificationMethod.PhoneCall ? "call" : "sms";
        }

        public static async Task<(bool success, string message)> Run(Func<CancellationToken, Task> call, CancellationTokenSource cts)
        {
            try
            {
                await call(cts?.Token ?? CancellationToken.None);
                return (true, string.Empty);
            }
            catch (OperationCanceledException)
            {
                return (false, string.Empty);
            }
            catch (Exception e)
            {
                return (false, ErrorMessage(e));
            }
        }
    }
}
