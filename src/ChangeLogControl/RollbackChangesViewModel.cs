using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.Controls;
using FTM.Shared.ViewModels;
using FTM.UI.Common.HistoryTreeListView.ViewModels;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace FTM.UI.Common.ChangeLogControl
{
    /// <summary>
    /// Rollback Changes Dialog view model
    /// </summary>
    public class RollbackChangesViewModel : ViewModelBase, IHistoryListViewModel, INotifyPropertyChanged, ICloseable
    {
        /// <summary>
        /// Gets result of the dialog box with indication which button was pressed
        /// </summary>
        public RollbackChangesDialogResult Result { get; private set; }

        /// <summary>
        /// Gets or sets grouped by history of the rollback changes
        /// </summary>
        public GroupHistoryEnum GroupedByHistory { get; set; } = GroupHistoryEnum.ByDate;

        /// <summary>
        /// Occurs on request to close of the dialog
        /// </summary>
        public event EventHandler<bool> CloseRequest;

        private IEnumerable<HistoryEntryEx> _changes;

        private WorkItem _workItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="RollbackChangesViewModel"/> class.
        /// </summary>
        public RollbackChangesViewModel(IEnumerable<HistoryEntryEx> changes, WorkItem workItem)
        {
            _changes = changes;

            _workItem = workItem;

            // The changes are enumerated once here. The initial values are passed in: ByDate, the
            // default CommandOperationType, and false for ascending. Later setter calls do not
            // rebuild TreeHistory.
            TreeHistory = new HistoryViewModel(changes.ToList(), GroupedByHistory, GroupedByChanges, SortByDateAscending) { CurrentSelectedItem = null };
        }

        /// <summary>
        /// Gets or sets a value indicating whether backup tree before rollback.  Xml path: 'Plan/ChangeLog/RollbackDialog/BackupTree'.
        /// </summary>
        public bool BackupTree
        {
            // Defaults to true when no value has been stored.
            get => Get<bool?>() ?? true;
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets the rollback changes command.
        /// </summary>
        /// <value>
        /// The rollback changes command.
        /// </value>
        public RelayCommand RollbackChangesCommand
        {
            get => Get<RelayCommand>() ?? CreateCommand(RollbackChangesExecute);
        }

        private void RollbackChangesExecute()
        {
            // Result is a flag set: RollbackChanges, plus Backup when BackupTree is checked.
            Result = RollbackChangesDialogResult.RollbackChanges;

            if (BackupTree)
            {
                Result |= RollbackChangesDialogResult.Backup;
            }

            // Only this command closes the dialog through CloseRequest, and always with true.
            CloseRequest?.Invoke(this, true);
        }

        /// <summary>
        /// Gets or sets the print command.
        /// </summary>
        /// <value>
        /// The print command.
        /// </value>
        public RelayCommand PrintCommand
        {
            get => Get<RelayCommand>() ?? CreateCommand(PrintCommandExecute);
        }

        private void PrintCommandExecute()
        {
            // Publishes the original change sequence globally as a rollback report. The dialog
            // stays open.
            _workItem.EventTopics["Publish_ChangeLog"].Fire(this, new EventArgs<Tuple<IEnumerable<HistoryEntryEx>, PublishChangeLogReportType>>(Tuple.Create(_changes, PublishChangeLogReportType.RollbackChangeLog)), _workItem, PublicationScope.Global);
        }

        /// <summary>
        /// Topic path inside the help file returned by Utils.GetHelpFilePath.
        /// </summary>
        private const string HelpTopic = @"/c_Plan/To_roll_back_changes_to_your_tree.htm";

        /// <summary>
        /// Gets or sets the help command.
        /// </summary>
        /// <value>
        /// The help command.
        /// </value>
        public RelayCommand HelpCommand
        {
            get => Get<RelayCommand>() ?? CreateCommand(HelpCommandExecute);
        }

        private void HelpCommandExecute()
        {
            HelpUtility.ShowHelp(Utils.GetHelpFilePath(), System.Windows.Forms.HelpNavigator.Topic, HelpTopic);
        }

        /// <summary>
        /// Gets tree history
        /// </summary>
        public HistoryViewModel TreeHistory { get; private set; }

        /// <summary>
        /// Gets currently selected history item
        /// </summary>
        public HistoryEntryEx SelectedItem { get; set; }

        /// <summary>
        /// Gets or sets grouped by changes
        /// </summary>
        public CommandOperationType GroupedByChanges { get; set; }

        /// <summary>
        /// Gets or sets sort by date flag
        /// </summary>
        public bool SortByDateAscending { get; set; }
        
        /// <summary>
        /// Gets group by date
        /// </summary>
        public bool SortByDateEnabled => false;
        
        /// <summary>
        /// Gets group 
        /// </summary>
        public bool IsGrouped => false;

        /// <summary>
        /// Gets or sets name column header
        /// </summary>
        public string ColumnHeaderName => GlobalStrings.Record;

        /// <summary>
        /// Gets or sets date column header
        /// </summary>
        public string ColumnHeaderDate => GlobalStrings.ChangeDate;
        #region HistoryViewModel Members

        /// <summary>
        /// Context menu
        /// </summary>
        public IEnumerable<Tuple<string, ICommand>> ContextMenu => Enumerable.Empty<Tuple<string, ICommand>>();

        /// <summary>
        /// Gets visibility state for the Context Menu button
        /// </summary>
        public Visibility ContextMenuVisibility => Visibility.Collapsed;

        #endregion
    }
}
