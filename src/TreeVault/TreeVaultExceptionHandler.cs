/*
 * Turns an exception from a cloud upload into dialogs or UI commands, and tells the caller whether
 * to retry. ProcessTreeVaultException checks the error kinds in a fixed order: plan size limit,
 * expired subscription across four service error models, and invalid file name. If allowed, it
 * then checks database errors, server-unavailable HTTP errors and everything else. It returns a
 * retry flag plus flags for the compaction and unclassified cases. The last error kind is kept
 * across calls, so a repeated database error is handled differently from the first. The plan and
 * subscription handlers run UI commands on the first open form's thread and compare state before
 * and after to decide on a retry.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using FTM.Connectivity;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.Shared.TreeVault;
using FTM.Shared.Exceptions;
using FTM.UI.Common.Helpers;
using FTM.UI.Common.Services;
using FTM.UI.Common.CustomMessageBoxes;
using Sync.SMK;
using Sync.SMK.Utils;
using Sync.SMK.Services.GeneralClient;
using MyFamily.Shared.LocationConfiguration;
using Error = Sync.SMK.FTMCloud.Model.Error;
using GalleryError = Sync.SMK.AlbumWalkGallery.Model.Error;
using SsoError = Sync.SMK.SSO.Model.Error;
using WeatherError = Sync.SMK.FTMWeather.Model.Error;
using MessageBoxService = FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common.TreeVault
{
    public class TreeVaultExceptionHandler
    {
        private readonly WorkItem _workItem;
        private readonly IFTMMessageBoxService _messageBoxService;
        /// <summary>
        /// Remembers the error kind from earlier calls; it is only read in the database-error
        /// branch, so that logic depends on reusing one instance across retries.
        /// </summary>
        private UploadErrorType _lastUploadErrorType;
        private readonly ExpirationHandler _expirationHandler;

        public TreeVaultExceptionHandler(WorkItem workItem, Func<Task<bool>> replaceTreeFunc, ExpirationHandler expirationHandler)
        {
            _workItem = workItem;
            _messageBoxService = _workItem.Services.Get<IFTMMessageBoxService>();
            _expirationHandler = expirationHandler;
        }

        private ICloudSyncService CloudSyncService => _workItem.Services.Get<ICloudSyncService>();

        /// <summary>
        /// Returns bRepeat to ask for a retry, bid when a retry follows the compaction dialog, and
        /// bie when the error matched no known kind. With handleOtherError false, only the first
        /// three kinds are handled; otherwise the incoming bRepeat is returned with both flags
        /// false.
        /// </summary>
        public async Task<(bool bRepeat, bool bid, bool bie)> ProcessTreeVaultException(Exception e, string syncId, bool bRepeat = false, bool handleOtherError = true, bool handleRealOtherError = true)
        {
            bool bid = false;
            bool bie = false;

            if (e.HasErrorCode(Error.CodeEnum.PlanSizeLimitExceeded, null))
            {
                _lastUploadErrorType = UploadErrorType.SizeLimitExceeded;
                bRepeat = await HandleSizeLimitError(bRepeat);
            }
            else if (e.HasErrorCode(Error.CodeEnum.ExpiredSubscription, null)
                     || e.HasErrorCode(GalleryError.CodeEnum.TempAccessLimitExceeded, null)
                     || e.HasErrorCode(SsoError.CodeEnum.ExpiredSubscription, null)
                     || e.HasErrorCode(WeatherError.CodeEnum.ExpiredSubscription, null))
            {
                _lastUploadErrorType = UploadErrorType.SubscriptionExpired;
                bRepeat = await HandleSubscriptionError(bRepeat);
            }
            else if (e is InvalidFileNameException invalidFileNameException)
            {
                _lastUploadErrorType = UploadErrorType.InvalidFileName;
                bRepeat = HandleInvalidFileNameError(invalidFileNameException);
            }
            else if (handleOtherError)
            {
                if (e.HasSequelizeError())
                {
                    // The first database error (bRepeat false), or one after a beta-documents
                    // limit, offers compaction; bid mirrors the answer so the caller knows the
                    // retry is due to compaction.
                    if (!bRepeat || _lastUploadErrorType == UploadErrorType.BetaDocumentsAmountExceeded)
                    {
                        _lastUploadErrorType = UploadErrorType.CloudDbError;
                        bRepeat = TreeVaultDbExceptionHelper.UploadTryCompactDialog(_messageBoxService);
                        bid = bRepeat;
                    }
                    else if (e.TryGetJobId(out string errorId))
                    {
                        TreeVaultDbExceptionHelper.HandleUploadSendErrorReport(_messageBoxService, CloudSyncService, errorId);
                        bRepeat = false;
                    }
                    else
                    {
                        bRepeat = HandleOtherErrors(_workItem);
                    }
                }
                else if (e is HttpApiException httpApiException && ExceptionToUserMessageAdapter.IsServerUnavailableFromException(httpApiException))
                {
                    // Only an absolute ExplanationURL parses. For example, "/help" fails, so the
                    // button opens the assistance page in the browser instead of the account
                    // manager dialog.
                    if (Uri.TryCreate((httpApiException.ErrorContent as Error)?.ExplanationURL, UriKind.Absolute, out Uri explanationUrl))
                    {
                        ExceptionToUserMessageAdapter.Process(httpApiException, (msbox, btnIndex) =>
                        {
                            var dialog = new TreeVaultAccountManagerDialog.TreeVaultAccountManager(explanationUrl, _workItem.Services.Get<IConnectionManager>());
                            dialog.ShowDialog();
                        });
                    }
                    else
                    {
                        ExceptionToUserMessageAdapter.Process(httpApiException, (msbox, btnIndex) => Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceURL.AbsoluteUri));
                    }
                    // Server-unavailable errors are never retried, whichever button was offered.
                    bRepeat = false;
                }
                else
                {
                    // bie is set even when handleRealOtherError is false, so the caller learns of
                    // an unclassified error without a dialog; bRepeat and _lastUploadErrorType
                    // then stay unchanged.
                    bie = true;
                    if (handleRealOtherError)
                    {
                        _lastUploadErrorType = UploadErrorType.Other;
                        bRepeat = HandleOtherErrors(_workItem);
                    }
                }
            }

            return (bRepeat, bid, bie);
        }

        private bool HandleInvalidFileNameError(InvalidFileNameException ex)
        {
            // A null or empty file name selects the empty-name message.
            var message = string.IsNullOrEmpty(ex.FileName)
                ? FTM.Shared.GlobalStrings.UploadToTreeVaultEmptyFileNameMessage
                : FTM.Shared.GlobalStrings.UploadToTreeVaultFailedMessage;

            CustomMessageBoxHelper.CreateStandardDialog(_workItem.Services.Get<IFTMMessageBoxService>(), FTM.Shared.GlobalStrings.UploadToTreeVaultFailedTitle, message, null, FTM.Shared.Services.MessageBoxService.Image.Warning).ShowDialog();

            return false;
        }

        /// <summary>
        /// Shows an error dialog with Get Assistance as the default button, owned by the process
        /// main window, and always returns false.
        /// </summary>
        private static bool HandleOtherErrors(WorkItem workItem)
        {
            var getAssistanceButtonInfo = FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            var cancelButtonInfo =
                MessageBoxPredefinedButtonInfoFactory.CreateCancel(null, MessageBoxService.ButtonInfo.HorizontalAlignment.Right);

            workItem.Services.Get<IFTMMessageBoxService>()
                .CreateStandardDialog(FTM.Shared.GlobalStrings.TreeVaultCloudServices, FTM.Shared.GlobalStrings.CannotUploadToTreeVault,
                    FTM.Shared.GlobalStrings.UploadToTreeVaultFailedMessage,
                    Shared.Services.MessageBoxService.Image.Error,
                    new[]
                        {
                                getAssistanceButtonInfo,
                                cancelButtonInfo
                        }, getAssistanceButtonInfo, Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
            return false;
        }

        /// <summary>
        /// Tries only once: on a repeat it returns false. It compares free space before and after
        /// the subscription command and retries only if it grew. For example, 10 before and 50
        /// after gives true. If either size is null, the lifted comparison gives false.
        /// </summary>
        private async Task<bool> HandleSizeLimitError(bool bRepeat)
        {
            if (bRepeat)
            {
                return false;
            }

            ExecuteCommand("Plan_View");
            ExecuteCommand("Plan_View_Current");

            var userProfileService = this.CloudSyncService?.GetUserProfileService();
            if (userProfileService == null)
            {
                return false;
            }
            var beforeSize = await userProfileService.GetUserSizeAsync();
            ExecuteCommand("ManageTreeVaultSubscription");
            var afterSize = await userProfileService.GetUserSizeAsync();

            return afterSize?.GetFreeSize() > beforeSize?.GetFreeSize();
        }

        /// <summary>
        /// Retries only if a fresh check, using the cached policy for manual sync, says the
        /// subscription is not expired. Cancellation means no retry; other exceptions reach the
        /// caller.
        /// </summary>
        private async Task<bool> HandleSubscriptionError(bool bRepeat)
        {
            if (bRepeat)
            {
                return false;
            }

            ExecuteCommand("Plan_View");
            ExecuteCommand("Plan_View_Current");
            try
            {
                var result = await _expirationHandler.CheckTreeVaultIsExpired(LastCheckExpirationPolicy.UseCachedForManualSync) == false;
                return result;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// Shows the same dialog as HandleOtherErrors but returns nothing.
        /// </summary>
        public static void HandleNoConnectionOnInitialUpload(WorkItem workItem)
        {
            var getAssistanceButtonInfo = FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            var cancelButtonInfo =
                MessageBoxPredefinedButtonInfoFactory.CreateCancel(null, MessageBoxService.ButtonInfo.HorizontalAlignment.Right);

            workItem.Services.Get<IFTMMessageBoxService>()
                .CreateStandardDialog(FTM.Shared.GlobalStrings.TreeVaultCloudServices, FTM.Shared.GlobalStrings.CannotUploadToTreeVault,
                    FTM.Shared.GlobalStrings.UploadToTreeVaultFailedMessage,
                    Shared.Services.MessageBoxService.Image.Error,
                    new[]
                        {
                                getAssistanceButtonInfo,
                                cancelButtonInfo
                        }, getAssistanceButtonInfo, Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
        }

        /// <summary>
        /// Builds the dialog without showing it, with the stored SCldUN setting formatted into the
        /// message; the caller must show it.
        /// </summary>
        public static IMessageBox GetLockedByNokDialog(IFTMMessageBoxService messageBoxService)
        {
            return CustomMessageBoxHelper.CreateStandardDialog(messageBoxService, FTM.Shared.GlobalStrings.TreeVaultCloudServices,
                FTM.Shared.GlobalStrings.CannotUploadToTreeVault,
                string.Format(FTM.Shared.GlobalStrings.UploadFailedByNok, FTM.Shared.Settings.Default.SCldUN),
                Shared.Services.MessageBoxService.Image.Error,
                Process.GetCurrentProcess().MainWindowHandle);
        }

        /// <summary>
        /// Runs a named work item command. If reading the first open form throws, for example when
        /// no form is open, the command runs on the calling thread. When that form needs invoking,
        /// the command is queued on its thread and this method returns before the command runs.
        /// </summary>
        private void ExecuteCommand(string command)
        {
            Form currentForm = null;
            try
            {
                currentForm = Application.OpenForms[0];
            }
            catch
            {
                // ignored
            }

            if (currentForm?.InvokeRequired == true)
            {
                currentForm.BeginInvoke(new Action(() => _workItem.Commands[command].Execute()));
                return;
            }

            _workItem.Commands[command].Execute();
        }
    }
}
