/*
 * Extension methods on the message box services that build and show modal dialogs for cloud tree
 * uploads, tree replacement, compaction and tree sharing. Each builds a button set, creates the
 * dialog through CreateStandardDialog or CreateStandardDialogFormatedDetails, calls ShowDialog,
 * and most turn the returned index into a bool by comparing it with the position of one chosen
 * button. The two upload-stop methods share one helper, which also subscribes to the upload
 * service's UploadFinished event so the dialog can close itself. Only ShowDeleteTreeDialog runs
 * caller work from a button.
 */
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Shared.GenericConstants;
using FTM.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common
{    
    /// <summary>
    /// Extension to provide easy to call methods on the IMessageBoxService
    /// </summary>
    public static class FTMTreeVaultMessageBoxServiceExtensions
    {
        /// <summary>
        /// Show unique msgBox for cancel initial uploading during app close
        /// </summary>
        public static bool ShowStopTVUploadDuringAppClose(this UI.Common.Services.IFTMMessageBoxService service, Sync.JALTALOR.IJaltalorCloudTreeUploadService cloudUploadSrv)
        {
            // App-close variant of the shared helper: the detailed message is used as is, and the
            // stop button carries the stop-and-close caption.
            return ShowStopTVUpload(
                service, 
                cloudUploadSrv,
                GlobalStrings.CancelInitialUploadingToTVDuringAppCloseMessage,
                GlobalStrings.CancelInitalUploadingToTVDuringAppCloseDetailedMessage,
                GlobalStrings.StopAndClose,
                GlobalStrings.CreateAntennaTreeButton);
        }

        /// <summary>
        /// Show unique msgBox for cancel initial uploading during tree close
        /// </summary>
        public static bool ShowStopTVUploadDuringTreeClose(this UI.Common.Services.IFTMMessageBoxService service, Sync.JALTALOR.IJaltalorCloudTreeUploadService cloudUploadSrv)
        {
            // Tree-close variant: the detailed message is formatted with the current project's
            // file name without its extension.
            return ShowStopTVUpload(
                service,
                cloudUploadSrv,
                GlobalStrings.CancelInitialUploadingToTVDuringTreeCloseMessage,
                string.Format(
                    GlobalStrings.CancelInitalUploadingToTVDuringTreeCloseDetailedMessage, 
                    System.IO.Path.GetFileNameWithoutExtension(Settings.Default.CurrentProject)),
                GlobalStrings.StopButton, 
                GlobalStrings.CreateAntennaTreeButton);
        }

        /// <summary>
        /// Returns true only when the user picks the stop button. The continue button is the
        /// default, and the dialog may also be closed by the upload finishing, while this call
        /// blocks in ShowDialog.
        /// </summary>
        static bool ShowStopTVUpload(
            UI.Common.Services.IFTMMessageBoxService service, 
            Sync.JALTALOR.IJaltalorCloudTreeUploadService cloudUploadSrv, 
            string message, 
            string detailedMessage, 
            string stopButtonText, 
            string continueButtonText)
        {
            // Declared before the local handler below so the handler can capture it and close the
            // dialog once it exists.
            IMessageBox newMsgBox = null;
            // The stop action unsubscribes the finish handler before awaiting Cancel, so an
            // UploadFinished raised while cancelling no longer tries to close the dialog.
            var stop = MessageBoxButtonFactory.CreateClosingButton(stopButtonText, async () =>
            {
                if (cloudUploadSrv == null)
                    return;

                cloudUploadSrv.UploadFinished -= CloudUploadSrv_UploadFinished;

                await cloudUploadSrv.Cancel();
            });
            // A null action means continuing only closes the dialog and leaves the upload running.
            var continueAndWait = MessageBoxButtonFactory.CreateClosingButton(continueButtonText, null);
            var buttons = new[] { stop, continueAndWait };
			// With buttons { stop, continueAndWait } this is 0, the value ShowDialog is compared
			// with below.
			var focusStopIndex = buttons.FindIndex(x => x == stop);

            newMsgBox = service.CreateStandardDialog(
                GlobalStrings.TreeVaultCloudServices,
                message,
                detailedMessage,
                MessageBoxService.Image.Error,
                buttons,
                continueAndWait,
                Process.GetCurrentProcess().MainWindowHandle);

            // Subscribed after the dialog is created, so newMsgBox is set by the time the handler
            // can run.
            if (cloudUploadSrv != null)
                cloudUploadSrv.UploadFinished += CloudUploadSrv_UploadFinished;

            // A local function is used so that the += here, the -= in the stop action and the -=
            // in finally all refer to the same handler, which captures this call's dialog.
            void CloudUploadSrv_UploadFinished(bool res)
            {
                newMsgBox?.Close(null);
            }

            try
            {
                return newMsgBox.ShowDialog() == focusStopIndex;
            }
            finally
            {
                // Runs on every exit path, including exceptions from ShowDialog, so the service
                // holds no handler after the dialog is gone.
                if (cloudUploadSrv != null)
                    cloudUploadSrv.UploadFinished -= CloudUploadSrv_UploadFinished;
            }
        }

        /// <summary>
        /// Replace/Cancel tree dialog
        /// </summary>
        public static bool ShowDeleteTreeDialog(
            this Services.IFTMMessageBoxService service, 
            Func<Task<bool>> replaceTree)
        {
			// Stays null unless the replace button is clicked, which is how a cancel is told apart
			// from a replace.
			Task<bool> repeatTask = null;
            // The replace action only starts replaceTree and keeps its task; the task's bool
            // result is read after the dialog closes.
            var replaceButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.Replace, () => repeatTask = replaceTree());
            var cancelButton = MessageBoxPredefinedButtonInfoFactory.CreateCancel();
            service.CreateStandardDialog(
                    GlobalStrings.TreeVaultCloudServices,
                    GlobalStrings.CannotUploadMoreTrees,
                    GlobalStrings.CannotUploadMoreTreesExplanation,
                    MessageBoxService.Image.Warning,
                    new[] { replaceButton, cancelButton },
                    cancelButton,
                    FTMApplicationContext.Instance.MainForm.Handle)
                .ShowDialog();

            // Reading Result blocks the calling thread until the replace task completes. A faulted
            // task rethrows here wrapped in an AggregateException. Cancel, or any close without
            // replace, gives false.
            return (repeatTask?.Result ?? false);
        }

        public static bool ShowWarningWithTryAgainDialog(
            this Services.IFTMMessageBoxService service,
            string message,
            string detailedMessage,
            bool isUseTryAgain = true)
        {
            // Get Assistance is always the first button and the default one. Try Again is placed
            // between it and Cancel only when isUseTryAgain is true.
            var getAsistance = FTM.UI.Common.Helpers.FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            var tryAgain = MessageBoxPredefinedButtonInfoFactory.CreateTryAgain();
            var buttons = new System.Collections.Generic.List<ButtonInfo>(){getAsistance};
            if (isUseTryAgain)
            {
                buttons.Add(tryAgain);
            }
            buttons.Add(MessageBoxPredefinedButtonInfoFactory.CreateCancel());
            // With Try Again included the list is { getAsistance, tryAgain, cancel }, so this is
            // 1. Without it, tryAgain is not in the list and FindIndex gives -1.
            var focusTryAgainIndex = buttons.FindIndex(x => x == tryAgain);

            var result = service
                .CreateStandardDialog(
                    GlobalStrings.TreeVaultCloudServices,
                    message,
                    detailedMessage,
                    FTM.Shared.Services.MessageBoxService.Image.Error,                    
                    buttons,
                    getAsistance,
                    Process.GetCurrentProcess().MainWindowHandle)
                .ShowDialog();
            // True only when the returned index is Try Again's position. With isUseTryAgain false
            // the two buttons sit at 0 and 1, so neither matches -1.
            return result == focusTryAgainIndex;
        }

        /// <summary>
        /// Extends the shared IMessageBoxService rather than the FTM one, and returns nothing: the
        /// single OK result is discarded.
        /// </summary>
        public static void ShowCompactWarningDuringUpload(
            this Shared.Services.IMessageBoxService treeVaultMessageBoxService, string treeName)
        {
            var closeButton = MessageBoxPredefinedButtonInfoFactory.CreateOk();
            var buttons = new[] { closeButton };

            // The tree name is inserted into the detailed text through string.Format.
            treeVaultMessageBoxService.CreateStandardDialog(
                GlobalStrings.ProductName,
                GlobalStrings.CannotCompactTree,
                string.Format(GlobalStrings.TryToCompactWarningDuringTreeVaultUploadFormat, treeName),
                MessageBoxService.Image.Error,
                buttons,
                closeButton,
                Process.GetCurrentProcess().MainWindowHandle)
				.ShowDialog();
        }

        /// <summary>
        /// Stop Sharing dialog.
        /// </summary>
        /// <returns>user choosed option.</returns>
        public static bool ShowStopSharingTreeDialog(this Services.IFTMMessageBoxService service, string treeName, IntPtr parentHandler)
        {
            // Stop Sharing is placed first, so its index is 0; Cancel is passed as the default
            // below.
            var cancelButton = MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.Cancel);
            var stopSharingButton = MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.StopSharingAntennaTreeDialogStopSharing);
            var buttons = new[] { stopSharingButton, cancelButton };

            var focusStopSharingButtonIndex = buttons.FindIndex(i => i == stopSharingButton);
            // Unlike CreateStandardDialog, this call takes an argument array, here holding
            // treeName, ahead of the image.
            var result = service.CreateStandardDialogFormatedDetails(
                    GlobalStrings.GuestAccess,
                    GlobalStrings.StopSharingAntennaTreeDialogHeader,
                    GlobalStrings.StopSharingAntennaTreeDialogDescription,
                    new[] { treeName },
                    MessageBoxService.Image.Warning,
                    buttons,
                    cancelButton,
                    cancelButton,
                    parentHandler)
                .ShowDialog();

            // True only when ShowDialog returns 0, the Stop Sharing position.
            return result == focusStopSharingButtonIndex;
        }

        /// <summary>
        /// Stop Sharing dialog for last Guest.
        /// </summary>
        /// <returns>user choosed option.</returns>
        public static bool ShowStopSharingForLastPersonSharingTreeDialog(this Services.IFTMMessageBoxService service, string email, IntPtr parentHandler)
        {
            var cancelButton = MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.Cancel);
            var removeButton = MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.TreeSharing_StopAccessButton);
            var buttons = new[] { removeButton, cancelButton };

            // The tree name comes from the current tree data file path rather than a parameter, so
            // the current tree is the one named in the text.
            var treeName = Utils.FileNameWithoutExtension(FileUtils.FtmTreeDataFilePath);
            var title = string.Format(GlobalStrings.RemoveLastGuestSharingAntennaTreeDialogHeaderFormatter, email);
            // Both texts are already formatted here, so null is passed where the other sharing
            // dialog passes its argument array.
            var description = string.Format(GlobalStrings.RemoveLastGuestSharingAntennaTreeDialogDetailsFormatter, treeName);

            var focusRemoveButtonIndex = buttons.FindIndex(i => i == removeButton);
            var result = service.CreateStandardDialogFormatedDetails(
                    GlobalStrings.GuestAccess,
                    title,
                    description,
                    null,
                    MessageBoxService.Image.Warning,
                    buttons,
                    cancelButton,
                    cancelButton,
                    parentHandler)
                .ShowDialog();

            // True only for the remove button at index 0; Cancel at index 1 and other closes give
            // false.
            return result == focusRemoveButtonIndex;
        }

        /// <summary>
        /// Stop Sharing tree error dialog.
        /// </summary>
        public static bool ShowStopSharingTreeErrorDialog(this Services.IFTMMessageBoxService service, IntPtr parentHandler)
        {
            var okButton = MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.OK);
            var buttons = new[] { okButton };

            // With one button this index is always 0, so the bool reports whether ShowDialog
            // returned 0.
            var focusOkButtonIndex = buttons.FindIndex(i => i == okButton);
            var result = service.CreateStandardDialog(
                    GlobalStrings.GuestAccess,
                    GlobalStrings.StopSharingAntennaTreeDialogErrorHeader,
                    GlobalStrings.StopSharingAntennaTreeDialogErrorDescription,
                    MessageBoxService.Image.Error,
                    buttons,
                    okButton,
                    parentHandler)
                .ShowDialog();

            return result == focusOkButtonIndex;
        }

        /// <summary>
        /// Same shape as the stop-sharing error dialog with its own header. It reuses the
        /// stop-sharing error description as the detailed text.
        /// </summary>
        public static bool ShowRemoveGuestSharingTreeErrorDialog(this Services.IFTMMessageBoxService service, IntPtr parentHandler)
        {
            var okButton = MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.OK);
            var buttons = new[] { okButton };

            var focusOkButtonIndex = buttons.FindIndex(i => i == okButton);
            var result = service.CreateStandardDialog(
                GlobalStrings.GuestAccess,
                GlobalStrings.RemoveGuestSharingAntennaTreeDialogErrorHeader,
                GlobalStrings.StopSharingAntennaTreeDialogErrorDescription,
                MessageBoxService.Image.Error,
                buttons,
                okButton,
                parentHandler)
                .ShowDialog();

            return result == focusOkButtonIndex;
        }

        public static bool ShowCannotRestoreTreeMediaNotSupportedDialog(this Services.IFTMMessageBoxService service)
        {
            var upgradeButton = MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.Upgrade);
            var cancelButton = MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.Cancel);
            var buttons = new[] { upgradeButton, cancelButton };

            // Upgrade is first (index 0) and is also the default button passed below.
            var focusUpgradeButtonIndex = buttons.FindIndex(i => i == upgradeButton);
            // Parented to the main form's handle, as in ShowDeleteTreeDialog, instead of the
            // process main window handle or a caller-supplied handle.
            var result = service.CreateStandardDialog(
                GlobalStrings.ProductName,
                GlobalStrings.ShowCannotRestoreTreeMediaDialogErrorHeader,
                GlobalStrings.ShowCannotRestoreTreeMediaDialogErrorDescription,
                MessageBoxService.Image.Error,
                buttons,
                upgradeButton,
                FTMApplicationContext.Instance.MainForm.Handle)
                .ShowDialog();

            // True only when ShowDialog returns 0, the Upgrade position; Cancel at 1 gives false.
            return result == focusUpgradeButtonIndex;
        }
    }
}
