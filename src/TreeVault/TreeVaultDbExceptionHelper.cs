/*
 * Shows the TreeVault error dialogs for failed upload, update and download jobs, as extension
 * methods on the message box services. The two compact dialogs only ask the user and return a
 * flag; the caller does any closing or compacting. Each send-error-report handler shows a consent
 * dialog with a privacy statement, and its Send button runs a blocking send through the cloud sync
 * service. The send then opens either a success or a failure dialog for the same flow. Upload,
 * update and download each have their own success and failure dialogs, built the same way but with
 * different body text.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.Helpers;
using FTM.UI.Common.Services;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using Sync.SMK;
using MessageBoxService = FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common.TreeVault
{
    /// <summary>
    /// Stateless: every dialog is built fresh on each call, and each one is owned by the current
    /// process's main window handle.
    /// </summary>
    public static class TreeVaultDbExceptionHelper
    {
        // Create a standard dialog: Compact And Try Again, Cancel
        // Returns true if the user clicked Compact And Try Again.
        // You must close the database and compact yourself based on the return value of this function.
        public static bool UploadTryCompactDialog(this IFTMMessageBoxService messageBoxService)
        {
            // The null action means the button only closes the dialog; which button was chosen is
            // read back from the result of ShowDialog.
            var compact = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.CompactAndTryAgain, null);
            var buttons = new[]
            {
                compact,
                MessageBoxPredefinedButtonInfoFactory.CreateCancel()
            };

            // The compact button is passed as the default button, so it is the preselected choice
            // in the error dialog.
            var result = messageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultWidgetCaption,
                GlobalStrings.AntennaTreeWasNotCreated,
                GlobalStrings.AntennaTreeWasNotCreatedBody,
                MessageBoxService.Image.Error,
                buttons, compact,
                Process.GetCurrentProcess().MainWindowHandle
            ).ShowDialog();

            // The result is compared with the compact button's position in the array, not with a
            // fixed number. With [compact, cancel], FindIndex gives 0, so a result of 0 returns
            // true and a result of 1, the Cancel position, returns false. If the buttons are
            // reordered, the comparison still follows the compact button.
            return result == buttons.FindIndex(x => x == compact);
        }

        // The cloud service isn't working....ask for permission to send an error report
        public static void HandleUploadSendErrorReport(this IFTMMessageBoxService messageBoxService, ICloudSyncService cloudSyncService, string jobId)
        {
            // The lambda captures messageBoxService, cloudSyncService and jobId, so the send only
            // runs if the user presses this button. Nothing is sent on Cancel.
            var sendErrorReport = MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.SendErrorReportCaption, (m, b) =>
            {
                // The method groups bind to this same service instance, so the result dialog is
                // shown by the service that showed the consent dialog.
                SendErrorReport(cloudSyncService, jobId,
                    messageBoxService.ShowUploadErrorReportSuccess,
                    messageBoxService.ShowUploadErrorReportFailure);
            });
            var cancel = MessageBoxPredefinedButtonInfoFactory.CreateCancel();
            var buttons = new[]
            {
                sendErrorReport, 
                cancel
            };

            // This overload also takes a PrivacyStatementViewModel, which the two-button compact
            // dialogs do not pass.
            messageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultWidgetCaption,
                GlobalStrings.TreeVaultCloudServicesNeedYourHelp,
                GlobalStrings.TreeVaultCloudServicesNeedYourHelpUploadBody,
                MessageBoxService.Image.Information,
                new PrivacyStatementViewModel(),
                buttons, sendErrorReport,
                Process.GetCurrentProcess().MainWindowHandle
            ).ShowDialog();
        }

        /// <summary>
        /// Runs only after SendErrorLog has finished without throwing. OK is the default button,
        /// and Get Assistance is offered next to it.
        /// </summary>
        private static void ShowUploadErrorReportSuccess(this IMessageBoxService treeVaultMessageBoxService)
        {
            var ok = MessageBoxPredefinedButtonInfoFactory.CreateOk();
            var getAssistance = FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            treeVaultMessageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultWidgetCaption,
                GlobalStrings.ReportSentSuccessfully,
                GlobalStrings.ReportSentSuccessfullyUploadBody,
                MessageBoxService.Image.Information,
                new[] { ok, getAssistance }, ok,
                Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
        }

        /// <summary>
        /// Runs when the send throws. It uses the same title and body as the update and download
        /// failure dialogs; only the success dialogs have flow-specific text.
        /// </summary>
        private static void ShowUploadErrorReportFailure(this IMessageBoxService treeVaultMessageBoxService)
        {
            var ok = MessageBoxPredefinedButtonInfoFactory.CreateOk();
            var getAssistance = FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            treeVaultMessageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultWidgetCaption,
                GlobalStrings.SendSyncMessageFailedTitle,
                GlobalStrings.ReportSentFailedBody,
                MessageBoxService.Image.Error,
                new[] { ok, getAssistance }, ok,
                Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
        }

        // Create a standard dialog: Compact And Try Again, Cancel
        // Returns true if the user clicked Compact And Try Again.
        // You must close the database and compact yourself based on the return value of this function.
        public static bool UpdateTryCompactDialog(this IFTMMessageBoxService messageBoxService)
        {
            // Same flow as UploadTryCompactDialog; only the title and body strings differ,
            // reporting a tree that was not updated.
            var compact = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.CompactAndTryAgain, null);
            var buttons = new[]
            {
                compact,
                MessageBoxPredefinedButtonInfoFactory.CreateCancel()
            };

            var result = messageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultWidgetCaption,
                GlobalStrings.AntennaTreeWasNotUpdated,
                GlobalStrings.AntennaTreeWasNotUpdatedBody,
                MessageBoxService.Image.Error,
                buttons, compact,
                Process.GetCurrentProcess().MainWindowHandle
            ).ShowDialog();

            // True only when the result equals the index of the compact button, which is 0 with
            // this array.
            return result == buttons.FindIndex(x => x == compact);
        }

        // The cloud service isn't working....ask for permission to send an error report
        public static void HandleUpdateSendErrorReport(this IFTMMessageBoxService messageBoxService, ICloudSyncService cloudSyncService, string jobId)
        {
            // Sends through the jobId-only SendErrorReport, so no SQL error, message or stack
            // trace goes with an update report.
            var sendErrorReport = MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.SendErrorReportCaption, (m, b) =>
            {
                SendErrorReport(cloudSyncService, jobId,
                    messageBoxService.ShowUpdateErrorReportSuccess,
                    messageBoxService.ShowUpdateErrorReportFailure);
            });
            var cancel = MessageBoxPredefinedButtonInfoFactory.CreateCancel();
            var buttons = new[]
            {
                sendErrorReport, 
                cancel
            };

            // Unlike the upload and download consent dialogs, this one uses
            // GlobalStrings.TreeVaultCloudServices as its caption rather than
            // TreeVaultWidgetCaption.
            messageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultCloudServices,
                GlobalStrings.TreeVaultCloudServicesNeedYourHelp,
                GlobalStrings.TreeVaultCloudServicesNeedYourHelpUpdateBody,
                MessageBoxService.Image.Information,
                new PrivacyStatementViewModel(),
                buttons, sendErrorReport,
                Process.GetCurrentProcess().MainWindowHandle
            ).ShowDialog();
        }

        /// <summary>
        /// Differs from the upload success dialog only in its body string.
        /// </summary>
        private static void ShowUpdateErrorReportSuccess(this IMessageBoxService treeVaultMessageBoxService)
        {
            var ok = MessageBoxPredefinedButtonInfoFactory.CreateOk();
            var getAssistance = FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            treeVaultMessageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultWidgetCaption,
                GlobalStrings.ReportSentSuccessfully,
                GlobalStrings.ReportSentSuccessfullyUpdateBody,
                MessageBoxService.Image.Information,
                new[] { ok, getAssistance }, ok,
                Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
        }

        /// <summary>
        /// Identical in content to the upload and download failure dialogs.
        /// </summary>
        private static void ShowUpdateErrorReportFailure(this IMessageBoxService treeVaultMessageBoxService)
        {
            var ok = MessageBoxPredefinedButtonInfoFactory.CreateOk();
            var getAssistance = FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            treeVaultMessageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultWidgetCaption,
                GlobalStrings.SendSyncMessageFailedTitle,
                GlobalStrings.ReportSentFailedBody,
                MessageBoxService.Image.Error,
                new[] { ok, getAssistance }, ok,
                Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
        }

        // The cloud service isn't working....ask for permission to send an error report
        // Send the download error report and show the error report dialogs
        public static void HandleDownloadSendErrorReport(this IFTMMessageBoxService messageBoxService, ICloudSyncService cloudSyncService, string jobId, long? sqlError = null, string message = null, string stackTrace = null)
        {
            // Forwards the optional sqlError, message and stackTrace unchanged, so any of them can
            // arrive at SendErrorLog as null.
            var sendErrorReport = MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.SendErrorReportCaption, (m, b) =>
            {
                SendDownloadErrorReport(cloudSyncService, jobId, sqlError, message, stackTrace,
                    messageBoxService.ShowDownloadErrorReportSuccess,
                    messageBoxService.ShowDownloadErrorReportFailure);
            });
            var cancel = MessageBoxPredefinedButtonInfoFactory.CreateCancel();
            var buttons = new[]
            {
                sendErrorReport, 
                cancel
            };

            // The send error report button is the default, and the privacy statement is shown with
            // the request.
            messageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultWidgetCaption,
                GlobalStrings.TreeVaultCloudServicesNeedYourHelp,
                GlobalStrings.TreeVaultCloudServicesNeedYourHelpDownloadBody,
                MessageBoxService.Image.Information,
                new PrivacyStatementViewModel(),
                buttons, sendErrorReport,
                Process.GetCurrentProcess().MainWindowHandle
            ).ShowDialog();
        }

        /// <summary>
        /// Differs from the other success dialogs only in its body string.
        /// </summary>
        private static void ShowDownloadErrorReportSuccess(this IMessageBoxService treeVaultMessageBoxService)
        {
            var ok = MessageBoxPredefinedButtonInfoFactory.CreateOk();
            var getAssistance = FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            treeVaultMessageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultWidgetCaption,
                GlobalStrings.ReportSentSuccessfully,
                GlobalStrings.ReportSentSuccessfullyDownloadBody,
                MessageBoxService.Image.Information,
                new[] { ok, getAssistance }, ok,
                Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
        }

        /// <summary>
        /// Shows an error image with the shared failure title and body, with OK as the default
        /// button.
        /// </summary>
        private static void ShowDownloadErrorReportFailure(this IMessageBoxService treeVaultMessageBoxService)
        {
            var ok = MessageBoxPredefinedButtonInfoFactory.CreateOk();
            var getAssistance = FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            treeVaultMessageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultWidgetCaption,
                GlobalStrings.SendSyncMessageFailedTitle,
                GlobalStrings.ReportSentFailedBody,
                MessageBoxService.Image.Error,
                new[] { ok, getAssistance }, ok,
                Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
        }

        /// <summary>
        /// Blocks the calling thread, which is the dialog's button handler, until the SendErrorLog
        /// work started by Task.Run has finished. The success or failure dialog therefore opens
        /// only after the send is over. Each call invokes at most one of the two callbacks, and a
        /// null callback is skipped.
        /// </summary>
        private static void SendDownloadErrorReport(ICloudSyncService cloudSyncService, string jobId, long? sqlError, string message, string stackTrace, Action success, Action failure)
        {
            try
            {
                // Wait rethrows a failure from the background work wrapped in an
                // AggregateException, which the catch below handles like any other exception.
                Task.Run(() => cloudSyncService.SendErrorLog(jobId, sqlError, message, stackTrace)).Wait();

                // This call is inside the try, so an exception thrown by the success callback
                // itself is also caught and leads to failure being invoked.
                success?.Invoke();
            }
            catch (Exception exception)
            {
                // The exception is not rethrown or logged here; the only outcome is the failure
                // dialog.
                failure?.Invoke();
            }
        }

        /// <summary>
        /// Same blocking pattern as SendDownloadErrorReport, but it calls the SendErrorLog overload
        /// that takes only the job id.
        /// </summary>
        private static void SendErrorReport(ICloudSyncService cloudSyncService, string jobId, Action success, Action failure)
        {
            try
            {
                // Waiting here keeps the user on the dialog flow until the report has either gone
                // through or failed.
                Task.Run(() => cloudSyncService.SendErrorLog(jobId)).Wait();

                success?.Invoke();
            }
            catch (Exception exception)
            {
                // Any exception from the send, including one from the success callback, ends in
                // the failure callback, and nothing escapes to the button handler.
                failure?.Invoke();
            }
        }
    }
}
