/*
 * Extension methods on IFTMMessageBoxService that build modal message boxes through
 * CustomMessageBoxHelper and show them owned by the current process's main window. Two methods
 * report a tree file that cannot be found. The two backup warnings check and update a persisted
 * setting that lets the user suppress them. The orphaned-items prompt gathers checkbox choices
 * from its view model. Dialog results are compared with the index of the confirming button.
 */
using System.Diagnostics;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.Common.Helpers;
using FTM.UI.Common.Services;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.Shared.Helpers;
using FTM.UI.Common.Properties;
using Settings = FTM.Shared.Settings;
using MessageBoxService = FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common
{
    public static class FTMMessageBoxServiceExtensions
    {
        public static void ShowCannotFindTreeFileMessage(this IFTMMessageBoxService service, string treeFilePath)
        {
            // The path is substituted into the main message, while the detail text and error icon
            // are fixed. The owner handle is zero if the process has no main window.
            CustomMessageBoxHelper.CreateStandardDialog(service, GlobalStrings.ProductName, string.Format(GlobalStrings.CannotFindTreeFileMessage, treeFilePath), GlobalStrings.CannotFindTreeFileDescription, MessageBoxService.Image.MessageBoxError,
                Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
        }

        public static void ShowCannotFindTreeFileForDeleteMessage(this IFTMMessageBoxService service, string treeFilePath)
        {
            // This uses the same layout as the previous message, with the wording for a failed
            // delete.
            CustomMessageBoxHelper.CreateStandardDialog(service, GlobalStrings.ProductName, string.Format(GlobalStrings.CannotDeleteTheTree, treeFilePath), GlobalStrings.CannotFindTreeFileForDeleteDescription, MessageBoxService.Image.MessageBoxError,
                Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
        }

        public static bool ShowBackupWarningDialog(this IFTMMessageBoxService service)
        {
            // When the user has opted out, no dialog is shown and false is returned, so no backup
            // is requested.
            if (Settings.Default.ShowBackupWarningDialog)
            {
                var buttons = new MessageBoxService.ButtonInfo[]{
                    MessageBoxButtonFactory.CreateClosingButton(Resources.BackupYes),
                    MessageBoxButtonFactory.CreateClosingButton(Resources.BackupNo)
                };
                // The confirming button is the first entry, so this resolves to 0, and the
                // dialog's result is compared against it.
                var yesButton = buttons.FindIndex(x => x == buttons[0]);

                var viewModel = new DoNotShowAgainViewModel
                {
                    Label = GlobalStrings.DontShowThisWarningInTheFuture
                };

                // buttons[0] is passed as the default button, so the backup option is preselected.
                var result = CustomMessageBoxHelper.CreateStandardDialog(
                        service, GlobalStrings.ProductName,
                        Resources.BackupWarrningDialogText,
                        Resources.BackupWarrningDialogDetailedText,
                        MessageBoxService.Image.MessageBoxWarningNew,
                        viewModel,
                        buttons,
                        buttons[0],
                        Process.GetCurrentProcess().MainWindowHandle)
                    .ShowDialog();

                // Any result other than index 0 counts as declining the backup.
                var toCreateBackup = result == yesButton;

                // The opt-out is saved whichever button was pressed. Choosing backup and ticking
                // the box still performs this backup but suppresses future warnings.
                if (viewModel.IsDoNotShowAgain)
                {
                    Settings.Default.ShowBackupWarningDialog = false;
                    Settings.Default.TrySave();
                }

                return toCreateBackup;
            }

            return false;
        }

        /// <summary>
        /// This shares the ShowBackupWarningDialog setting and the warning texts with the previous
        /// method, and only the button labels differ. Opting out here therefore also silences the
        /// general backup warning, and the reverse is true as well.
        /// </summary>
        public static bool ShowBackupBeforeMergeWarningDialog(this IFTMMessageBoxService service)
        {
            if (Settings.Default.ShowBackupWarningDialog)
            {
                var buttons = new MessageBoxService.ButtonInfo[]{
                    MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.BackupAndMerge),
                    MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.Merge)
                };
                // Index 0 means back up and merge; the plain merge button yields 1.
                var yesButton = buttons.FindIndex(x => x == buttons[0]);

                var viewModel = new DoNotShowAgainViewModel
                {
                    Label = GlobalStrings.DontShowThisWarningInTheFuture
                };

                var result = CustomMessageBoxHelper.CreateStandardDialog(
                        service, GlobalStrings.ProductName,
                        Resources.BackupWarrningDialogText,
                        Resources.BackupWarrningDialogDetailedText,
                        MessageBoxService.Image.MessageBoxWarningNew,
                        viewModel,
                        buttons,
                        buttons[0],
                        Process.GetCurrentProcess().MainWindowHandle)
                    .ShowDialog();

                var toCreateBackup = result == yesButton;

                if (viewModel.IsDoNotShowAgain)
                {
                    Settings.Default.ShowBackupWarningDialog = false;
                    Settings.Default.TrySave();
                }

                return toCreateBackup;
            }

            return false;
        }

        /// <summary>
        /// Returns the user's confirmation together with five checkbox states read from the view
        /// model after the dialog closes. The checkbox values are returned even when deletion was
        /// declined, so callers need to test deleteConfirm first.
        /// </summary>
        public static (bool deleteConfirm, bool isCheckedSourceCitations, bool isCheckedSources, bool isCheckedMedia, bool isCheckedMediaToRecycleBin, bool isCheckedTasks) ShowDeleteOrphanedItemsDialog(this IFTMMessageBoxService service, string personName, int citationCount, int masterSourcesCount, int mediaCount, int taskCount)
        {
            var noButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.BtnNo);
            var yesButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.Yes);
            // The third button is a help button pointing at a help topic page path.
            var button3 = FTMMessageBoxPredefinedButtonInfoFactory.CreateHelp("d_people/b_building_a_family_history/to_remove_a_spouse.htm");
            var buttons = new MessageBoxService.ButtonInfo[] {
                yesButton,
                noButton,
                button3
            };
            // Yes is listed first, so yesIndex is 0; No is 1 and Help is 2.
            var yesIndex = buttons.FindIndex(x => x == yesButton);

            // The counts go to the view model behind the checkboxes for orphaned citations,
            // sources, media and tasks.
            var viewModel = new OrphanedItemsViewModel
            {
                CitationsCount = citationCount,
                MasterSourcesCount = masterSourcesCount,
                MediaCount = mediaCount,
                TaskCount = taskCount
            };

            // The main text is null and the question goes in the detail text. A blank or
            // whitespace person name selects the generic wording for deleting selected people;
            // otherwise the name is formatted into the confirmation. Yes is the default button.
            var result = CustomMessageBoxHelper.CreateStandardDialog(
                    service,
                    GlobalStrings.DeletePerson,
                    null,
                    string.IsNullOrWhiteSpace(personName) ? GlobalStrings.DoYouWantToDeleteSelectedPeopleFromYourTree : string.Format(GlobalStrings.ConfirmDeletePersonWithNotes, personName),
                    MessageBoxService.Image.MessageBoxQuestionNew,
                    viewModel,
                    buttons,
                    yesButton,
                    Process.GetCurrentProcess().MainWindowHandle).ShowDialog();

            var deleteConfirm = result == yesIndex;

            return (deleteConfirm, viewModel.IsCheckedSourceCitations, viewModel.IsCheckedSources, viewModel.IsCheckedMedia, viewModel.IsCheckedMediaToRecycleBin, viewModel.IsCheckedTasks);
        }
    }
}
