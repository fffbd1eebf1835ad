/*
 * Builds and shows the modal cloud-sync and tree-sharing dialogs as extension methods on the
 * message box services. Each method assembles an ordered set of buttons and passes it, with title,
 * message, image and a parent window handle, to CreateStandardDialog or
 * CreateStandardDialogFormatedDetails, then reads ShowDialog. ShowDialog returns a nullable button
 * index, so most methods turn it into a bool by comparing it with the position of the one button
 * that means yes; the order of each button array therefore decides the return value. The
 * stop-upload prompt also works with a cloud upload service: it subscribes to UploadFinished so
 * that an upload which ends closes the prompt, and it cancels the upload when stop is clicked. The
 * delete-tree prompt runs a task supplied by the caller from its replace button and waits for that
 * task's result once the dialog closes.
 */
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using static FTM.Shared.TreeVault.ViewerDocument;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.Helpers;
using FTM.UI.Common.Services;
using MyFamily.Shared.LocationConfiguration;
using Sync.SMK;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using MessageBoxService = FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common
{
    /// <summary>
    /// Keeps no fields, so every call builds fresh buttons and dialogs and calls do not affect one
    /// another.
    /// </summary>
    public static class FTMTreeVaultMessageBoxServiceExtensions
    {
        /// <summary>
        /// Stop-upload prompt for application close; returns true only when the stop button's index
        /// comes back, and that button's click handler also cancels the upload.
        /// </summary>
        public static bool ShowStopTVUploadDuringAppClose(this IFTMMessageBoxService service,
            ISmkCloudTreeUploadService cloudUploadSrv)
        {
            return ShowStopTVUpload(service, cloudUploadSrv,
                GlobalStrings.CancelInitialUploadingToTVDuringAppCloseMessage,
                GlobalStrings.CancelInitalUploadingToTVDuringAppCloseDetailedMessage,
                GlobalStrings.StopAndClose,
                GlobalStrings.CreateAntennaTreeButton);
        }

        public static bool ShowStopTVUploadDuringTreeClose(this IFTMMessageBoxService service,
            ISmkCloudTreeUploadService cloudUploadSrv)
        {
            // The detailed text is filled with the current project's file name without folder or
            // extension, e.g. a project path of C:\Trees\Smith.ftm gives "Smith"; a null path
            // gives null as the argument.
            return ShowStopTVUpload(service, cloudUploadSrv, GlobalStrings.CancelInitialUploadingToTVDuringTreeCloseMessage,
                string.Format(GlobalStrings.CancelInitalUploadingToTVDuringTreeCloseDetailedMessage,
                    Path.GetFileNameWithoutExtension(Shared.Settings.Default.CurrentProject)),
                GlobalStrings.StopButton,
                GlobalStrings.CreateAntennaTreeButton);
        }

        /// <summary>
        /// Shared body of both stop-upload prompts; cloudUploadSrv may be null, in which case the
        /// prompt just asks and nothing is cancelled or subscribed.
        /// </summary>
        private static bool ShowStopTVUpload(IFTMMessageBoxService service,
            ISmkCloudTreeUploadService cloudUploadSrv,
            string message,
            string detailedMessage,
            string stopButtonText,
            string continueButtonText)
        {
            // Declared before the local functions so onUploadFinished captures this variable and
            // sees the dialog once it is assigned; before that, the null-conditional Close does
            // nothing.
            IMessageBox newMsgBox = null;

            // Click handler of the stop button; it detaches the finish handler and then awaits the
            // service's Cancel.
            async Task onStopBtnClick()
            {
                if (cloudUploadSrv != null)
                {
                    // Detaching before Cancel means an UploadFinished raised while the
                    // cancellation runs no longer reaches onUploadFinished, so the prompt is not
                    // asked to close a second time.
                    cloudUploadSrv.UploadFinished -= onUploadFinished;
                    await cloudUploadSrv.Cancel();
                }
            }

            // When the upload ends by itself there is nothing left to stop, so the open prompt is
            // closed from here.
            void onUploadFinished(UploadFinishedArgs e)
            {
                newMsgBox?.Close();
            }

            MessageBoxService.ButtonInfo stopBtn = MessageBoxButtonFactory.CreateClosingButton(stopButtonText,
                onStopBtnClick, MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            // The continue button has no action; clicking it only closes the dialog.
            MessageBoxService.ButtonInfo continueBtn = MessageBoxButtonFactory.CreateClosingButton(continueButtonText,
                null, MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection =
            {
                stopBtn,
                continueBtn
            };

            // Stop sits first in the array, so this is 0, and ShowDialog must return 0 for the
            // method to report true.
            int buttonToReturn = btnsCollection.FindIndex(x => x == stopBtn);

            // The parent is the process main window handle, which is IntPtr.Zero when the process
            // has no main window at that moment.
            newMsgBox = service.CreateStandardDialog(
                GlobalStrings.TreeVaultCloudServices,
                message,
                detailedMessage,
                MessageBoxService.Image.Warning,
                  btnsCollection, continueBtn,
                Process.GetCurrentProcess().MainWindowHandle);

            // Subscribed only after newMsgBox is assigned, so the handler always has a dialog to
            // close.
            if (cloudUploadSrv != null)
                cloudUploadSrv.UploadFinished += onUploadFinished;

            try
            {
                // ShowDialog blocks until the dialog closes; a null result or the continue index
                // both give false.
                return newMsgBox.ShowDialog() == buttonToReturn;
            }
            finally
            {
                // Running in finally, the unsubscribe happens even if ShowDialog throws, so the
                // service holds no reference to this closure after the method returns.
                if (cloudUploadSrv != null)
                    cloudUploadSrv.UploadFinished -= onUploadFinished;
            }
        }

        /// <summary>
        /// Replace-or-cancel prompt shown when no more trees can be uploaded; returns the bool
        /// produced by replaceTree, or false if replace was not clicked.
        /// </summary>
        public static bool ShowDeleteTreeDialog(this IFTMMessageBoxService service, Func<Task<bool>> replaceTree)
        {
            // Receives the task started by the replace click; stays null when the user cancels or
            // closes the dialog.
            Task<bool> repeatTask = null;
            // replaceTree is started at click time, while the dialog is still open, not after it
            // closes.
            MessageBoxService.ButtonInfo replaceBtn = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.Replace,
                () => repeatTask = replaceTree(), MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo cancelBtn = MessageBoxPredefinedButtonInfoFactory.CreateCancel(null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection =
            {
                replaceBtn,
                cancelBtn
            };

            var msgBox = service.CreateStandardDialog(
                GlobalStrings.TreeVaultCloudServices,
                GlobalStrings.CannotUploadMoreTrees,
                GlobalStrings.CannotUploadMoreTreesExplanation,
                MessageBoxService.Image.Error,
                btnsCollection, cancelBtn,
                FTMApplicationContext.Instance.MainForm.Handle);

            // The returned index is ignored; the outcome is read from repeatTask instead.
            msgBox.ShowDialog();

            // Result blocks the calling thread until the replace task finishes, and a faulted task
            // throws AggregateException here; with no replace click the method returns false.
            return repeatTask?.Result ?? false;
        }

        /// <summary>
        /// Informational error with an OK button and a button that opens the assistance page;
        /// returns nothing, so which button was used is not reported.
        /// </summary>
        public static void ShowCannotReplaceDialog(this IFTMMessageBoxService service)
        {
            MessageBoxService.ButtonInfo button = MessageBoxPredefinedButtonInfoFactory.CreateOk(null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            // The assistance link is passed as AbsoluteUri, the full string form of the configured
            // Uri.
            MessageBoxService.ButtonInfo contactButton = MessageBoxPredefinedButtonInfoFactory.CreateOpenUrlButton(
                GlobalStrings.ContactToSupport,
                LocationProvider.Current.TreeVaultAssistanceDeleteReplaceAntennaURL.AbsoluteUri,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection = {button, contactButton};

            // contactButton fills the slot after the button list, the slot the other methods fill
            // with their cancel or harmless button.
            var msgBox = service.CreateStandardDialog(
                GlobalStrings.TreeVaultCloudServices,
                GlobalStrings.AntennaTreeCannotBeDeletedOrReplaced,
                GlobalStrings.AntennaTreeCannotBeDeletedOrReplacedText,
                MessageBoxService.Image.Error,
                btnsCollection,
                contactButton,
                FTMApplicationContext.Instance.MainForm.Handle);

            msgBox.ShowDialog();
        }

        /// <summary>
        /// Show dialog as message box service and return button type
        /// </summary>
        public static int? ShowIsTheSameTreeDialog(this IFTMMessageBoxService service)
        {
            // The raw index goes back to the caller, so the caller must know the order set below.
            MessageBoxService.ButtonInfo cancelButton = MessageBoxPredefinedButtonInfoFactory.CreateCancel(null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo differentTreeButton =
                MessageBoxButtonFactory.CreateClosingButton(
                    GlobalStrings.SameTreeBtnName,
                    null,
                    MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo sameTreeButton = MessageBoxPredefinedButtonInfoFactory.CreateOpenUrlClosingButton(
                GlobalStrings.DifferentTreeBtnName,
                LocationProvider.Current.TreeVaultAssistanceDeleteReplaceAntennaURL.AbsoluteUri,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            // Resulting indexes: 0 is sameTreeButton (labelled with DifferentTreeBtnName and
            // opening the assistance URL), 1 is differentTreeButton (labelled with
            // SameTreeBtnName), 2 is cancel; reordering this array changes what callers receive.
            MessageBoxService.ButtonInfo[] btnsCollection = { sameTreeButton, differentTreeButton , cancelButton };

            var msgBox = service.CreateStandardDialog(
                GlobalStrings.TreeVaultCloudServices,
                GlobalStrings.AntennaTreeConfirmReplacement,
                GlobalStrings.AntennaTreeConfirmReplacementText,
                MessageBoxService.Image.Error,
                btnsCollection,
                differentTreeButton,
                FTMApplicationContext.Instance.MainForm.Handle);

            // Returned unconverted, including null when the dialog reports no button.
            return msgBox.ShowDialog();
        }

        /// <summary>
        /// Show dialog as message box service and return true if replace was clicked, false otherwise
        /// </summary>
        public static bool ShowReplaceDifferentDialog(this IFTMMessageBoxService service)
        {
            // Replace is placed first, so index 0 means replace.
            MessageBoxService.ButtonInfo replaceButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Replace,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo cancelButton = MessageBoxPredefinedButtonInfoFactory.CreateCancel(
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection = { replaceButton, cancelButton };

            // Same title, texts, buttons and order as ShowReplaceDialog.
            var msgBox = service.CreateStandardDialog(
                GlobalStrings.TreeVaultCloudServices,
                GlobalStrings.CannotUploadMoreTrees,
                GlobalStrings.CannotUploadMoreTreesExplanation,
                MessageBoxService.Image.Error,
                btnsCollection,
                cancelButton,
                FTMApplicationContext.Instance.MainForm.Handle);

            var result = msgBox.ShowDialog();
            // True only for index 0; a null result or the cancel index 1 gives false.
            return result != null && result == 0;
        }

        /// <summary>
        ///  Show dialog as message box service and return true if replace was clicked, false otherwise
        /// </summary>
        public static bool ShowReplaceDialog(this IFTMMessageBoxService service)
        {
            // Replace is first again, so index 0 means replace.
            MessageBoxService.ButtonInfo replaceButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Replace,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo cancelButton = MessageBoxPredefinedButtonInfoFactory.CreateCancel(
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection = { replaceButton, cancelButton };

            var msgBox = service.CreateStandardDialog(
                GlobalStrings.TreeVaultCloudServices,
                GlobalStrings.CannotUploadMoreTrees,
                GlobalStrings.CannotUploadMoreTreesExplanation,
                MessageBoxService.Image.Error,
                btnsCollection,
                cancelButton,
                FTMApplicationContext.Instance.MainForm.Handle);

            var result = msgBox.ShowDialog();
            // Null or any index other than 0 (cancel) gives false.
            return result != null && result == 0;
        }

        /// <summary>
        ///  Show dialog as message box service when user try to close stickyNotes without saving or canceling first. Returns true if keepAccess was clicked, otherwise false.
        /// </summary>
        public static bool ShowSaveInvitationsStickyNotesDialog(this IFTMMessageBoxService service)
        {
            // Keep access is index 0; both buttons come from the same factory call with different
            // texts.
            MessageBoxService.ButtonInfo keepAccessButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.KeepAccessButtonContent,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo cancelButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Cancel,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection = { keepAccessButton, cancelButton };

            // Uses the guest-list restore header and description, but with the Error image and a
            // blank title.
            var msgBox = service.CreateStandardDialog(
                GlobalStrings.WindowTitleBlank,
                GlobalStrings.ShowRestoreGuestListDialogErrorHeader,
                GlobalStrings.ShowRestoreGuestListDialogErrorDescription,
                MessageBoxService.Image.Error,
                btnsCollection,
                keepAccessButton,
                FTMApplicationContext.Instance.MainForm.Handle);

            var result = msgBox.ShowDialog();
            // True only for index 0, keep access; cancel or a null result gives false.
            return result != null && result == 0;
        }

        /// <summary>
        /// Warning with an assistance button, an optional try-again button and cancel; returns true
        /// only when try again was chosen.
        /// </summary>
        public static bool ShowWarningWithTryAgainDialog(this IFTMMessageBoxService service, string message,
            string detailedMessage, bool isUseTryAgain = true)
        {
            // The assistance button is always first and is also passed in the slot after the
            // button list.
            MessageBoxService.ButtonInfo contactButton = FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();

            MessageBoxService.ButtonInfo tryAgain = MessageBoxPredefinedButtonInfoFactory.CreateTryAgain(
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            // The list is built in steps because try again is optional; cancel is always last.
            List<MessageBoxService.ButtonInfo> buttons = new List<MessageBoxService.ButtonInfo>() { contactButton };
            if (isUseTryAgain)
                buttons.Add(tryAgain);
            buttons.Add(MessageBoxPredefinedButtonInfoFactory.CreateCancel(null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left));

            // With try again the list is [assistance, try again, cancel] and this is 1; without it
            // List.FindIndex finds nothing and gives -1, so the method can then return true only
            // if the dialog reports -1.
            int buttonToReturn = buttons.FindIndex(x => x == tryAgain);

            var msgBox = service.CreateStandardDialog(
                GlobalStrings.TreeVaultCloudServices,
                message,
                detailedMessage,
                MessageBoxService.Image.Warning,
                buttons,
                contactButton,
                Process.GetCurrentProcess().MainWindowHandle);

            return msgBox.ShowDialog() == buttonToReturn;
        }

        /// <summary>
        /// shows warning about not possible compact command during Treevault uploading
        /// </summary>
        /// <param name="treeVaultMessageBoxService"></param>
        /// <param name="treeName"></param>
        public static void ShowCompactWarningDuringUpload(this IMessageBoxService treeVaultMessageBoxService, string treeName)
        {
            MessageBoxService.ButtonInfo okBtnInfo = MessageBoxPredefinedButtonInfoFactory.CreateOk(null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);
            var buttons = new[] {okBtnInfo};
            // Created and shown in one chained expression; the result is discarded because OK is
            // the only choice.
            treeVaultMessageBoxService.CreateStandardDialog(
                    GlobalStrings.ProductName,
                    GlobalStrings.CannotCompactTree,
                    string.Format(GlobalStrings.TryToCompactWarningDuringTreeVaultUploadFormat, treeName),
                    MessageBoxService.Image.Warning,
                    buttons,
                    okBtnInfo,
                    Process.GetCurrentProcess().MainWindowHandle)
                .ShowDialog();
        }

        /// <summary>
        /// Returns true only when stop sharing was chosen; the parent window comes from the caller.
        /// </summary>
        public static bool ShowStopSharingTreeDialog(this IFTMMessageBoxService service, string treeName, IntPtr parentHandler)
        {
            MessageBoxService.ButtonInfo cancelButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Cancel,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo stopSharingButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.StopSharingAntennaTreeDialogStopSharing,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection = {stopSharingButton, cancelButton};

            // The description is formatted by CreateStandardDialogFormatedDetails using the
            // argument array holding treeName; cancelButton is passed for both slots after the
            // button list.
            var msgBox = service.CreateStandardDialogFormatedDetails(
                GlobalStrings.WindowTitleBlank,
                GlobalStrings.StopSharingAntennaTreeDialogHeader,
                GlobalStrings.StopSharingAntennaTreeDialogDescription,
                new string[] {treeName},
                MessageBoxService.Image.Error,
                btnsCollection,
                cancelButton,
                cancelButton,
                parentHandler);

            // Stop sharing is first in the array, so the result must be 0; cancel (1) or null
            // gives false.
            return msgBox.ShowDialog() == btnsCollection.FindIndex(i => i == stopSharingButton);
        }

        public static bool ShowStopSharingForLastPersonSharingTreeDialog(this IFTMMessageBoxService service, string email, IntPtr parentHandler)
        {
            MessageBoxService.ButtonInfo cancelButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Cancel,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo removeButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.TreeSharing_StopAccessButton,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection = {removeButton, cancelButton};
            // The tree name comes from FtmTreeDataFilePath, not from a parameter, with its
            // extension removed.
            var antennaTreeName = Utils.FileNameWithoutExtension(FileUtils.FtmTreeDataFilePath);
            // Both texts are formatted before the call, so the format argument array is null.
            var msgBox = service.CreateStandardDialogFormatedDetails(
                GlobalStrings.WindowTitleBlank,
                string.Format(GlobalStrings.RemoveLastGuestSharingAntennaTreeDialogHeaderFormatter, email),
                string.Format(GlobalStrings.RemoveLastGuestSharingAntennaTreeDialogDetailsFormatter, antennaTreeName),
                null,
                MessageBoxService.Image.Error,
                btnsCollection,
                cancelButton,
                cancelButton,
                parentHandler);

            // Remove is first, so index 0 means stop access.
            return msgBox.ShowDialog() == btnsCollection.FindIndex(i => i == removeButton);
        }

        /// <summary>
        /// Same layout as the last-guest prompt, but only the description is formatted, with
        /// userName; the title is fixed.
        /// </summary>
        public static bool ShowStopSharingForPersonEmailSharingTreeDialog(this IFTMMessageBoxService service, string userName, IntPtr parentHandler)
        {
            MessageBoxService.ButtonInfo cancelButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Cancel,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo removeButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.TreeSharing_StopAccessButton,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection = { removeButton, cancelButton };

            var msgBox = service.CreateStandardDialogFormatedDetails(
                GlobalStrings.WindowTitleBlank,
                GlobalStrings.StopAccessForTVTitle,
                string.Format(GlobalStrings.StopAccessForTVDescWithParam, userName),
                null,
                MessageBoxService.Image.Error,
                btnsCollection,
                cancelButton,
                cancelButton,
                parentHandler);

            // True only when the remove button at index 0 is returned.
            return msgBox.ShowDialog() == btnsCollection.FindIndex(i => i == removeButton);
        }

        /// <summary>
        /// parentHandler is optional; without it the dialog is parented to the main form.
        /// </summary>
        public static bool ShowDeleteForPersonSharingTreeDialog(this IFTMMessageBoxService service, string userName, StatusEnum status, IntPtr? parentHandler = null)
        {
            MessageBoxService.ButtonInfo cancelButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Cancel,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo removeButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Remove,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            // The main form handle is read first and replaced when the caller supplies a handle,
            // so MainForm is accessed even when a handle is given.
            var handler = FTMApplicationContext.Instance.MainForm.Handle;
            if (parentHandler != null)
                handler = parentHandler.Value;

            MessageBoxService.ButtonInfo[] btnsCollection = { removeButton, cancelButton };

            // Picks one of four descriptions: empty or null userName uses the fixed texts,
            // otherwise userName is formatted in; InvitedTemporary selects the invited wording.
            // E.g. userName "user1" with InvitedTemporary formats
            // DeleteForSelectedPersonTreeDialogDescWithParamInvited with "user1".
            var desc = string.IsNullOrEmpty(userName)
                ? status == StatusEnum.InvitedTemporary
                    ? GlobalStrings.DeleteForSelectedPersonTreeDialogDescInvited
                    : GlobalStrings.DeleteForSelectedPersonTreeDialogDesc
                : string.Format(status == StatusEnum.InvitedTemporary
                    ? GlobalStrings.DeleteForSelectedPersonTreeDialogDescWithParamInvited
                    : GlobalStrings.DeleteForSelectedPersonTreeDialogDescWithParam, userName);

            var msgBox = service.CreateStandardDialogFormatedDetails(
                GlobalStrings.WindowTitleBlank,
                GlobalStrings.DeleteForSelectedPersonTreeDialogTitle,
                desc,
                null,
                MessageBoxService.Image.Error,
                btnsCollection,
                cancelButton,
                cancelButton,
                handler);

            // Remove is first, so index 0 means delete; cancel or null gives false.
            return msgBox.ShowDialog() == btnsCollection.FindIndex(i => i == removeButton);
        }

        /// <summary>
        /// Version for several selected guests; same buttons and parent-handle fallback, fixed
        /// text.
        /// </summary>
        public static bool ShowDeleteForMultiplePersonSharingTreeDialog(this IFTMMessageBoxService service, IntPtr? parentHandler = null)
        {
            MessageBoxService.ButtonInfo cancelButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Cancel,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo removeButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Remove,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            // Falls back to the main form handle unless the caller passes one.
            var handler = FTMApplicationContext.Instance.MainForm.Handle;
            if (parentHandler != null)
                handler = parentHandler.Value;

            MessageBoxService.ButtonInfo[] btnsCollection = { removeButton, cancelButton };

            var msgBox = service.CreateStandardDialogFormatedDetails(
                GlobalStrings.WindowTitleBlank,
                GlobalStrings.DeleteForSelectedPersonTreeDialogTitle,
                GlobalStrings.MultipleGuestsRemove,
                null,
                MessageBoxService.Image.Error,
                btnsCollection,
                cancelButton,
                cancelButton,
                handler);

            // True only for index 0, the remove button.
            return msgBox.ShowDialog() == btnsCollection.FindIndex(i => i == removeButton);
        }

        public static bool ShowStopSharingForPersonSharingTreeDialog(this IFTMMessageBoxService service, string treeName, IntPtr parentHandler)
        {
            MessageBoxService.ButtonInfo cancelButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Cancel,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo removeButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.TreeSharing_StopAccessButton,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection = { removeButton, cancelButton };

            // The details format string is left unformatted here and treeName goes in the argument
            // array, unlike the last-guest prompt, which formats the same string before the call.
            var msgBox = service.CreateStandardDialogFormatedDetails(
                GlobalStrings.WindowTitleBlank,
                GlobalStrings.StopSharingAntennaForSelectedPersonTreeDialogHeader,
                GlobalStrings.RemoveLastGuestSharingAntennaTreeDialogDetailsFormatter,
                new string[] { treeName },
                MessageBoxService.Image.Error,
                btnsCollection,
                cancelButton,
                cancelButton,
                parentHandler);

            // Index 0 is stop access; anything else gives false.
            return msgBox.ShowDialog() == btnsCollection.FindIndex(i => i == removeButton);
        }

        public static bool ShowStopSharingTreeErrorDialog(this IFTMMessageBoxService service, IntPtr parentHandler)
        {

            // OK is the only button, so it is index 0.
            MessageBoxService.ButtonInfo okButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.OK,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection = { okButton };

            var msgBox = service.CreateStandardDialog(
                GlobalStrings.WindowTitleBlank,
                GlobalStrings.StopSharingAntennaTreeDialogErrorHeader,
                GlobalStrings.StopSharingAntennaTreeDialogErrorDescription,
                MessageBoxService.Image.Warning,
                btnsCollection,
                okButton,
                parentHandler);

            // True when OK comes back; a null result, such as closing without a button, gives
            // false.
            return msgBox.ShowDialog() == btnsCollection.FindIndex(i => i == okButton);
        }

        public static bool ShowRemoveGuestSharingTreeErrorDialog(this IFTMMessageBoxService service, IntPtr parentHandler)
        {

            MessageBoxService.ButtonInfo okButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.OK,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection = { okButton };

            // Uses its own header but the same description text as the stop-sharing error.
            var msgBox = service.CreateStandardDialog(
                GlobalStrings.WindowTitleBlank,
                GlobalStrings.RemoveGuestSharingAntennaTreeDialogErrorHeader,
                GlobalStrings.StopSharingAntennaTreeDialogErrorDescription,
                MessageBoxService.Image.Warning,
                btnsCollection,
                okButton,
                parentHandler);

            // True only when the OK button's index 0 comes back.
            return msgBox.ShowDialog() == btnsCollection.FindIndex(i => i == okButton);
        }

        /// <summary>
        /// Offers upgrade or cancel when media cannot be restored; true means upgrade was chosen.
        /// </summary>
        public static bool ShowCannotRestoreTreeMediaNotSupportedDialog(this IFTMMessageBoxService service)
        {
            MessageBoxService.ButtonInfo upgradeButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Upgrade,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo cancelButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.Cancel,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection = { upgradeButton, cancelButton };

            // Titled with the product name and parented to the main form; upgradeButton fills the
            // slot after the button list.
            var msgBox = service.CreateStandardDialog(
                GlobalStrings.ProductName,
                GlobalStrings.ShowCannotRestoreTreeMediaDialogErrorHeader,
                GlobalStrings.ShowCannotRestoreTreeMediaDialogErrorDescription,
                MessageBoxService.Image.Warning,
                btnsCollection,
                upgradeButton,
                FTMApplicationContext.Instance.MainForm.Handle);

            // Upgrade is first, so index 0 means upgrade.
            return msgBox.ShowDialog() == btnsCollection.FindIndex(i => i == upgradeButton);
        }

        public static bool ShowRestoreGuestListDialog(this IFTMMessageBoxService service)
        {
            MessageBoxService.ButtonInfo restoreButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.KeepAccessButtonContent,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            // Despite its name, this button is labelled DeleteGuestList, so false covers both
            // deleting the list and closing the dialog; callers cannot tell those apart.
            MessageBoxService.ButtonInfo cancelButton = MessageBoxButtonFactory.CreateClosingFirstButton(
                GlobalStrings.DeleteGuestList,
                null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);

            MessageBoxService.ButtonInfo[] btnsCollection = {restoreButton, cancelButton};

            var msgBox = service.CreateStandardDialog(
                GlobalStrings.WindowTitleBlank, 
                GlobalStrings.ShowRestoreGuestListDialogErrorHeader,
                GlobalStrings.ShowRestoreGuestListDialogErrorDescription,
                MessageBoxService.Image.Warning,
                btnsCollection,
                restoreButton,
                FTMApplicationContext.Instance.MainForm.Handle);

            // True only for index 0, the keep-access button.
            return msgBox.ShowDialog() == btnsCollection.FindIndex(i => i == restoreButton);
        }
        /// <summary>
        /// OK-only warning parented to the handle passed in; the dialog result is discarded.
        /// </summary>
        public static void ShowSharingPrivitizedWarning(this IMessageBoxService treeVaultMessageBoxService, IntPtr parentHandler)
        {
            MessageBoxService.ButtonInfo okBtnInfo = MessageBoxPredefinedButtonInfoFactory.CreateOk(null,
                MessageBoxService.ButtonInfo.HorizontalAlignment.Left);
            var buttons = new[] { okBtnInfo };
            treeVaultMessageBoxService.CreateStandardDialog(
                    GlobalStrings.ProductName,
                    GlobalStrings.SharingPrivitizedWarningTitle,
                    GlobalStrings.SharingPrivitizedWarningText,
                    MessageBoxService.Image.Warning,
                    buttons,
                    okBtnInfo,
                    parentHandler)
                .ShowDialog();
        }
    }
}
