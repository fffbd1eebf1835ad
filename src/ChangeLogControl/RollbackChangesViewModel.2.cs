/*
 * Backs a rollback-changes dialog by wrapping the given history entries in a HistoryViewModel for
 * display and exposing commands to confirm, print or open help. Confirming builds a combined
 * result of RollbackChanges plus Backup when BackupTree is set, then raises CloseRequest with
 * true. Printing fires a global Publish_ChangeLog event carrying the same entries. Grouping, date
 * sorting and the context menu are fixed off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.Controls;
using FTM.Shared.ViewModels;
using FTM.UI.Common.GroupedTimeGrid;
using FTM.UI.Common.GroupedTimeGrid.Collections;
using FTM.UI.Common.GroupedTimeGrid.Common;
using FTM.UI.Common.GroupedTimeGrid.ViewModels;
using FTM.UI.Common.HistoryGrid.Interfaces;
using FTM.UI.Common.HistoryTreeListView.ViewModels;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace FTM.UI.Common.ChangeLogControl
{
    public class RollbackChangesViewModel : ViewModelBase, IHistoryListViewModel, ICloseable
    {
        public RollbackChangesDialogResult Result { get; private set; }

        /// <summary>
        /// A flag indicating whether a backup should be created
        /// </summary>
        public bool BackupTree
        {
            // An unset value reads as true, so a backup is requested by default until the user
            // clears it.
            get { return Get<bool?>(nameof(BackupTree)) ?? true; }
            set { Set(value, nameof(BackupTree)); }
        }

        public RelayCommand RollbackChangesCommand => Get<RelayCommand>(nameof(RollbackChangesCommand)) ?? CreateCommand(RollbackChangesExecute, nameof(RollbackChangesCommand));
        private void RollbackChangesExecute()
        {
            Result = RollbackChangesDialogResult.RollbackChanges;

            // With BackupTree true the result becomes RollbackChanges | Backup; otherwise it stays
            // RollbackChanges alone.
            if (BackupTree)
                Result |= RollbackChangesDialogResult.Backup;
            
            // Result is fully set before CloseRequest fires, so any listener sees the final value;
            // nothing is raised when there are no subscribers.
            CloseRequest?.Invoke(this, true);
        }

        public RelayCommand PrintCommand => Get<RelayCommand>(nameof(PrintCommand)) ?? CreateCommand(PrintCommandExecute, nameof(PrintCommand));

        private void PrintCommandExecute()
        {
            // Publishes the original entries, not the view model's list copy, tagged as a rollback
            // change log report across global scope.
            _workItem.EventTopics["Publish_ChangeLog"]
                .Fire(this, new EventArgs<Tuple<IEnumerable<HistoryEntryEx>,PublishChangeLogReportType>>(Tuple.Create(_changes,PublishChangeLogReportType.RollbackChangeLog)), _workItem, PublicationScope.Global);
        }

        public RelayCommand HelpCommand => Get<RelayCommand>(nameof(HelpCommand)) ?? CreateCommand(HelpCommandExecute, nameof(HelpCommand));
        private const string HelpTopic = @"/c_Plan/To_roll_back_changes_to_your_tree.htm";

        private void HelpCommandExecute()
        {
            HelpUtility.ShowHelp(Utils.GetHelpFilePath(), System.Windows.Forms.HelpNavigator.Topic, HelpTopic);
        }

        public event EventHandler<bool> CloseRequest;

        private readonly IEnumerable<HistoryEntryEx> _changes;
        private readonly WorkItem _workItem;

        public RollbackChangesViewModel(IEnumerable<HistoryEntryEx> changes, WorkItem workItem)
        {
            _changes = changes;
            _workItem = workItem;
            // The entries are copied with ToList and the view starts with nothing selected; the
            // grouping and sort arguments are the property values at this point, ByDate, the
            // default operation type and false.
            TreeHistory = new HistoryViewModel(changes.ToList(), GroupedByHistory, GroupedByChanges, this.SortByDateAscending) { CurrentSelectedItem = null };
        }

        public HistoryViewModel TreeHistory { get; private set; }
        public HistoryEntryEx SelectedItem { get; set; }
        public GroupHistoryEnum GroupedByHistory { get; set; } = GroupHistoryEnum.ByDate;
        public CommandOperationType GroupedByChanges { get; set; }
        public bool SortByDateAscending { get; set; }

        public bool SortByDateEnabled => false;

        public bool IsGrouped => false;
        public string ColumnHeaderName => GlobalStrings.Record;
        public string ColumnHeaderDate => GlobalStrings.ChangeDate;
        public IEnumerable<Tuple<string, ICommand>> ContextMenu => Enumerable.Empty<Tuple<string, ICommand>>();
        public Visibility ContextMenuVisibility { get { return Visibility.Collapsed; } }
    }
}
