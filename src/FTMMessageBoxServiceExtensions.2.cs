/*
 * Extension methods on IFTMMessageBoxService that build standard custom message boxes through
 * CustomMessageBoxHelper and show them modally, owned by the current process's main window handle.
 * The two tree-file messages are warnings that format the given path into their text and return
 * nothing. The two backup warnings share the ShowBackupWarningDialog setting. Each returns false
 * without showing anything when that setting is off, offers a check box to hide the warning in
 * future, and turns the setting off when the box is ticked, which silences both warnings.
 */
using FTM.Shared;
using FTM.Shared.Helpers;
using System.Diagnostics;
using System.Windows.Interop;
using FTM.Shared.Services;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.Services;

namespace FTM.UI.Common
{
    public static class FTMMessageBoxServiceExtensions
    {
        /// <summary>
        /// The path is formatted into the message as given. The owner handle is the main window of
        /// the current process as reported by Process, which is zero when the process has no main
        /// window.
        /// </summary>
        public static void ShowCannotFindTreeFileMessage(this IFTMMessageBoxService service, string treeFilePath)
        {
            CustomMessageBoxHelper.CreateStandardDialog(service
                , FTM.Shared.GlobalStrings.ProductName
                , string.Format(FTM.Shared.GlobalStrings.CannotFindTreeFileMessage, treeFilePath)
                , FTM.Shared.GlobalStrings.CannotFindTreeFileDescription
                , Shared.Services.MessageBoxService.Image.Warning
                , Process.GetCurrentProcess().MainWindowHandle)
                .ShowDialog();
        }

        public static void ShowCannotFindTreeFileForDeleteMessage(this IFTMMessageBoxService service, string treeFilePath)
        {
            CustomMessageBoxHelper.CreateStandardDialog(service
                , FTM.Shared.GlobalStrings.ProductName
                , string.Format(FTM.Shared.GlobalStrings.CannotDeleteTheTree, treeFilePath)
                , FTM.Shared.GlobalStrings.CannotFindTreeFileForDeleteDescription
                , Shared.Services.MessageBoxService.Image.Warning
                , Process.GetCurrentProcess().MainWindowHandle)
                .ShowDialog();
        }

        /// <summary>
        /// Returns true only when the user picks the backup button. Cancel, any other dialog
        /// result, or a disabled setting all give false.
        /// </summary>
        public static bool ShowBackupWarningDialog(this IFTMMessageBoxService service)
        {
            if (!Settings.Default.ShowBackupWarningDialog)
            {
                return false;
            }

            var backupButton = MessageBoxButtonFactory.CreateClosingButton(FTM.Shared.GlobalStrings.Backup);
            var cancelButton = MessageBoxPredefinedButtonInfoFactory.CreateCancel();
            var buttons = new[] { backupButton, cancelButton };

            // The position of the backup button in the array is what ShowDialog's result is
            // compared with further down.
            var defaultButton = buttons.FindIndex(x => ReferenceEquals(x, backupButton));

            var viewModel = new DoNotShowAgainViewModel
            {
                Label = FTM.Shared.GlobalStrings.DontShowThisWarningInTheFuture
            };

            var dialogResult = CustomMessageBoxHelper.CreateStandardDialog(service
                    , FTM.Shared.GlobalStrings.ProductName
                    , Properties.Resources.BackupWarrningDialogText
                    , Properties.Resources.BackupWarrningDialogDetailedText
                    , Shared.Services.MessageBoxService.Image.QuestionMark
                    , viewModel
                    , buttons
                    , backupButton
                    , Process.GetCurrentProcess().MainWindowHandle)
                .ShowDialog();

            var result = dialogResult == defaultButton;

            // The opt-out is saved whatever button was chosen, so ticking the box and cancelling
            // still hides the warning next time.
            if (viewModel.IsDoNotShowAgain)
            {
                Settings.Default.ShowBackupWarningDialog = false;
                Settings.Default.TrySave();
            }

            return result;
        }

        /// <summary>
        /// Returns true only for Backup and Merge. Choosing Merge, any other result, or a disabled
        /// setting all return false, so callers cannot tell a skipped dialog from a plain merge.
        /// </summary>
        public static bool ShowBackupBeforeMergeWarningDialog(this IFTMMessageBoxService service)
        {
            if (!Settings.Default.ShowBackupWarningDialog)
            {
                return false;
            }

            var backupAndMergeButton = MessageBoxButtonFactory.CreateClosingButton(FTM.Shared.GlobalStrings.BackupAndMerge);
            var mergeButton = MessageBoxButtonFactory.CreateClosingButton(FTM.Shared.GlobalStrings.Merge);
            var buttons = new[] { backupAndMergeButton, mergeButton };

            var defaultButton = buttons.FindIndex(x => ReferenceEquals(x, backupAndMergeButton));

            var viewModel = new DoNotShowAgainViewModel
            {
                Label = FTM.Shared.GlobalStrings.DontShowThisWarningInTheFuture
            };

            // Uses the same text resources as ShowBackupWarningDialog; only the buttons differ.
            var dialogResult = CustomMessageBoxHelper.CreateStandardDialog(service
                    , FTM.Shared.GlobalStrings.ProductName
                    , Properties.Resources.BackupWarrningDialogText
                    , Properties.Resources.BackupWarrningDialogDetailedText
                    , Shared.Services.MessageBoxService.Image.QuestionMark
                    , viewModel
                    , buttons
                    , backupAndMergeButton
                    , Process.GetCurrentProcess().MainWindowHandle)
                .ShowDialog();

            var result = dialogResult == defaultButton;

            // Turning the setting off here also stops ShowBackupWarningDialog, since both read the
            // same setting.
            if (viewModel.IsDoNotShowAgain)
            {
                Settings.Default.ShowBackupWarningDialog = false;
                Settings.Default.TrySave();
            }

            return result;
        }
    }
}
