/*
 * Turns exceptions from tree-vault uploads into user dialogs and a decision on whether the caller
 * should retry. ProcessTreeVaultException sorts an exception into one of six cases: size limit,
 * expired subscription, invalid file name, database, server unavailable, or other. Each case shows
 * its dialog or runs app commands and yields the retry flag. The last error type is kept between
 * calls, so a repeated call can tell a second database failure from a first. ExecuteCommand moves
 * commands onto the UI thread when the first open form requires it.
 */
using FTM.Connectivity;
using FTM.Shared;
using FTM.Shared.Exceptions;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.EventsArgs;
using FTM.UI.Common.Helpers;
using FTM.UI.Common.Services;
using FTM.UI.Common.TreeVaultAccountManagerDialog;
using MyFamily.Shared.LocationConfiguration;
using Sync.JALTALOR;
using Sync.JALTALOR.FTMCloud.Model;
using Sync.JALTALOR.Services.GeneralClient;
using Sync.JALTALOR.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.CompositeUI;
using System.Windows.Forms;

namespace FTM.UI.Common.TreeVault
{
    public class TreeVaultExceptionHandler
    {
        private readonly WorkItem _workItem;
        private readonly IFTMMessageBoxService _messageBoxService;
        /// <summary>
        /// Remembers the case handled by the previous call. Only the database branch reads it, to
        /// choose between the compact dialog and an error report.
        /// </summary>
        private UploadErrorType _lastUploadErrorType;
        private readonly ExpirationHandler _expirationHandler;

        public TreeVaultExceptionHandler(WorkItem workItem, Func<Task<bool>> replaceTreeFunc, ExpirationHandler expirationHandler)
        {
            _workItem = workItem;
            _messageBoxService = _workItem.Services.Get<IFTMMessageBoxService>();
            _expirationHandler = expirationHandler;
        }

        /// <summary>
        /// Looked up from the work item's services on every access rather than cached.
        /// </summary>
        private ICloudSyncService CloudSyncService => _workItem.Services.Get<ICloudSyncService>();

        /// <summary>
        /// The caller passes bRepeat as true on a retry; on return it says whether to retry again.
        /// The second tuple element is filled from isSizeLimitError, which is true only when the
        /// database branch's compact dialog asked for a retry. The third element is true for an
        /// unclassified error even when handleRealOtherError suppressed its dialog.
        /// </summary>
        public async Task<(bool bRepeat, bool isRealOtherErrors, bool isOtherError)> ProcessTreeVaultException(Exception e, bool bRepeat = false, bool handleOtherError = true, bool handleRealOtherError = true)
        {
            var isSizeLimitError = false;
            var isOtherError = false;
            if (e.HasErrorCode(Error.CodeEnum.DataOverSizeLimitError))
            {
                _lastUploadErrorType = UploadErrorType.SizeLimitExceeded;
                bRepeat = await HandleSizeLimitError(bRepeat);
            }
            else if (e.HasErrorCode(Error.CodeEnum.SubscriptionExpired) || e.HasErrorCode(global::Sync.JALTALOR.AlbumWalkGallery.Model.Error.CodeEnum.SubscriptionExpired) || 
                     e.HasErrorCode(global::Sync.JALTALOR.SSO.Model.Error.CodeEnum.SubscriptionExpired) || e.HasErrorCode(global::Sync.JALTALOR.FTMWeather.Model.Error.CodeEnum.SubscriptionExpired))
            {
                // A SubscriptionExpired code from any of the four services leads to this same
                // case.
                _lastUploadErrorType = UploadErrorType.SubscriptionExpired;
                bRepeat = await HandleSubscriptionError(bRepeat);
            }
            else if (e is InvalidFileNameException invalidFileNameEx)
            {
                _lastUploadErrorType = UploadErrorType.InvalidFileName;
                bRepeat = HandleInvalidFileNameError(invalidFileNameEx);
            }
            else if (handleOtherError)
            {
                if (e.HasSequelizeError())
                {
                    // On a first attempt, or on a retry after a beta document-count error, offer
                    // compaction and retry if the user accepts. On any other retry, send an error
                    // report when the exception carries a job id; otherwise show the generic
                    // failure dialog.
                    if (!bRepeat || _lastUploadErrorType == UploadErrorType.BetaDocumentsAmountExceeded)
                    {
                        _lastUploadErrorType = UploadErrorType.CloudDbError;
                        bRepeat = TreeVaultDbExceptionHelper.UploadTryCompactDialog(_messageBoxService);
                        isSizeLimitError = bRepeat;
                    }
                    else
                    {
                        if (e.TryGetJobId(out var jobId))
                        {
                            TreeVaultDbExceptionHelper.HandleUploadSendErrorReport(_messageBoxService, CloudSyncService, jobId);
                            bRepeat = false;
                        }
                        else
                        {
                            bRepeat = HandleOtherErrors(_workItem);
                        }
                    }
                }
                else if (e is HttpApiException error && ExceptionToUserMessageAdapter.IsServerUnavailableFromException(error))
                {
                    // Error content of another type, or a missing URL, leaves explanationURL null
                    // and makes TryCreate fail. The button then opens the general assistance page
                    // instead of the account manager.
                    var explanationURL = (error.ErrorContent as Error)?.ExplanationURL;
                    var isCorrectUrl = Uri.TryCreate(explanationURL, UriKind.Absolute, out var explanationUrl);
                    if (isCorrectUrl)
                    {
                        ExceptionToUserMessageAdapter.Process(error, (msbox, btnIndex) =>
                        {
                            var treeVaultAccountManager = new TreeVaultAccountManager(explanationUrl, _workItem.Services.Get<IConnectionManager>());
                            treeVaultAccountManager.ShowDialog();
                        });
                    }
                    else
                    {
                        ExceptionToUserMessageAdapter.Process(error, (msbox, btnIndex) =>
                        {
                            FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceURL.AbsoluteUri);
                        });
                    }

                    // A server-unavailable error never triggers a retry here.
                    bRepeat = false;
                }
                else
                {
                    // Flagged even when handleRealOtherError is false, so a caller can handle the
                    // error itself. In that case bRepeat and the last error type are left
                    // unchanged.
                    isOtherError = true;
                    if (handleRealOtherError)
                    {
                        _lastUploadErrorType = UploadErrorType.Other;
                        bRepeat = HandleOtherErrors(_workItem);                            
                    }
                }                
            }

            return (bRepeat, isSizeLimitError, isOtherError);
        }

        private bool HandleInvalidFileNameError(InvalidFileNameException ex)
        {
            // A null or empty FileName picks the empty-name message. The method always ends with
            // no retry.
            var msg = string.IsNullOrEmpty(ex.FileName) ? GlobalStrings.UploadToTreeVaultEmptyFileNameMessage : GlobalStrings.UploadToTreeVaultFailedMessage;
            var msbox = CustomMessageBoxHelper.CreateStandardDialog(_workItem.Services.Get<IFTMMessageBoxService>(), GlobalStrings.UploadToTreeVaultFailedTitle, msg, icon: MessageBoxService.Image.Error);
            msbox.ShowDialog();
            return false;
        }

        /// <summary>
        /// Shows the get-assistance/cancel dialog, owned by the process main window, and returns
        /// false whichever button is chosen.
        /// </summary>
        private static bool HandleOtherErrors(WorkItem workItem)
        {
            var assistanceButtonInfo = FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            var cancelButtonInfo = MessageBoxPredefinedButtonInfoFactory.CreateCancel();
            var buttons = new[] { assistanceButtonInfo, cancelButtonInfo };
            workItem.Services.Get<IFTMMessageBoxService>().CreateStandardDialog(GlobalStrings.TreeVaultCloudServices,
                GlobalStrings.CannotUploadToTreeVault,
                GlobalStrings.UploadToTreeVaultFailedMessage,
                MessageBoxService.Image.Warning,
                buttons, defaultButton: assistanceButtonInfo, ownerHandle: System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
            return false;
        }

        private async Task<bool> HandleSizeLimitError(bool bRepeat)
        {
            // On a retry, give up at once. Otherwise open the plan views, measure free space, run
            // the subscription management command and measure again.
            if (bRepeat) return false;
            ExecuteCommand("Plan_View");
            ExecuteCommand("Plan_View_Current");

            var userProfileService = CloudSyncService?.GetUserProfileService();
            if (userProfileService == null) return false;

            var beforeSize = await userProfileService.GetUserSizeAsync(TimeSpan.Zero, CancellationToken.None);
            ExecuteCommand("ManageTreeVaultSubscription");
            var afterSize = await userProfileService.GetUserSizeAsync(TimeSpan.Zero, CancellationToken.None);

            var freeSizeAfter = afterSize?.GetFreeSize();
            var freeSizeBefore = beforeSize?.GetFreeSize();

            // Retry only if free space grew. A before value of 10 and an after value of 50 gives
            // true; equal values give false; a null size on either side makes the lifted
            // comparison false.
            return freeSizeAfter > freeSizeBefore;
        }

        private async Task<bool> HandleSubscriptionError(bool bRepeat)
        {
            // Same one-shot rule as the size case. After the plan views open, a forced expiration
            // check decides; a cancelled check means no retry.
            if (bRepeat) return false;
            ExecuteCommand("Plan_View");
            ExecuteCommand("Plan_View_Current");

            try
            {
                var isExpired = await _expirationHandler.CheckTreeVaultIsExpired(LastCheckExpirationPolicy.Force, CancellationToken.None, false, null);
                return isExpired == false;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// Public static variant of the generic failure dialog for a missing connection on the
        /// first upload; it returns no retry flag.
        /// </summary>
        public static void HandleNoConnectionOnInitialUpload(WorkItem workItem)
        {
            var assistanceButtonInfo = FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            var cancelButtonInfo = MessageBoxPredefinedButtonInfoFactory.CreateCancel();
            var buttons = new[] { assistanceButtonInfo, cancelButtonInfo };
            workItem.Services.Get<IFTMMessageBoxService>().CreateStandardDialog(GlobalStrings.TreeVaultCloudServices, 
                GlobalStrings.CannotUploadToTreeVault, 
                GlobalStrings.UploadToTreeVaultFailedMessage,
                MessageBoxService.Image.Warning,
                buttons, defaultButton: assistanceButtonInfo, ownerHandle: System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
        }

        /// <summary>
        /// Builds the dialog but does not show it, leaving that to the caller. The message is
        /// formatted with the stored SCldUN setting.
        /// </summary>
        public static IMessageBox GetLockedByNokDialog(IFTMMessageBoxService messageBoxService)
        {
            return CustomMessageBoxHelper.CreateStandardDialog(messageBoxService, GlobalStrings.TreeVaultCloudServices, GlobalStrings.UploadToTreeVaultFailedTitle,
                String.Format(GlobalStrings.UploadFailedByNok, FTM.Shared.Settings.Default.SCldUN), MessageBoxService.Image.Warning,
                System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
        }

        /// <summary>
        /// The first open WinForms form is used to detect the UI thread. With no open forms the
        /// indexer throws, the catch leaves form null, and the command runs on the calling thread.
        /// </summary>
        private void ExecuteCommand(string command)
        {
            Form form = null;
            try
            {
                form = Application.OpenForms[0];
            }
            catch
            {
                //ignore                
            } 
            //if its running in non-UI thread- switch to UI treand
            if (form?.InvokeRequired == true)
            {
                // BeginInvoke only queues the command, so off the UI thread ExecuteCommand returns
                // before the command has run.
                form.BeginInvoke(new Action(() => _workItem.Commands[command].Execute()));
            }
            else
                _workItem.Commands[command].Execute();
        }
    }
}
