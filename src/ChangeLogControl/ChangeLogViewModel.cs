/*
 * Backs a change-log view. It reads stored macro commands from the change-log manager, turns them
 * into history entries, filters them by record kind, and fills the history list view model from a
 * background task that hands each add to the dispatcher. The managers are supplied by
 * OnDatabaseOpened and cleared by OnDatabaseClosed. The command manager's add, execute and
 * unexecute events trigger a full reload. Rollback shows a dialog, can run a backup, and then
 * unrolls through the change-log manager using this object as the progress runner; if that fails,
 * the user may retry while ignoring errors. It also shrinks the log to a size limit, publishes
 * print data on an event topic, and passes detailed micro-command queries through to the
 * change-log manager.
 */
using FTM.Data.NextDB;
using FTM.Data.NextDB.Commands;
using FTM.Data.NextDB.Managers;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.Controls;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.Shared.Services.MessageBoxService;
using FTM.Shared.ViewModels;
using FTM.UI.Common.HistoryTreeListView.ViewModels;
using FTM.UI.Common.Services;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Sync.SMK;
using CommandManager = FTM.Shared.Commands.CommandManager;
using MessageBoxService = FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common.ChangeLogControl
{
    public class ChangeLogViewModel : BaseViewModelWithDispatcher, IRunWithProgressService, IDetailedMicroCommandInfoProvider2
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor and used to resolve services, the named backup command, and
        /// the event topics the view model fires.
        /// </summary>
        WorkItem _workItem;
        /// <summary>
        /// Shared by rollback and log-size reduction. Each of those disposes the previous source
        /// and makes a new one. OnDatabaseClosed cancels it, which stops a running operation
        /// through the token given to UnrollWithProgressController.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Maps the filter captions shown to the user onto operation types. Its keys fill
        /// HistoryChanges, and HistoryChangesSelectedItem looks the chosen caption up here to set
        /// the list's GroupedByChanges filter.
        /// </summary>
        private readonly IDictionary<string, CommandOperationType> _historyChanges =
            new Dictionary<string, CommandOperationType>()
            {
                {GlobalStrings.AllChanges, CommandOperationType.All},
                {GlobalStrings.Added, CommandOperationType.Add},
                {GlobalStrings.Changed, CommandOperationType.Modify},
                {GlobalStrings.Deleted, CommandOperationType.Delete},
            };

        CommandManager _commandManager;
        /// <summary>
        /// Write-only. It moves the three event subscriptions from the old manager to the new one,
        /// so a replaced manager no longer triggers reloads, and then refreshes the history.
        /// </summary>
        private CommandManager CommandManager
        {
            set
            {
                if (_commandManager != null)
                {
                    _commandManager.CommandAdded -= CommandManager_Updated;
                    _commandManager.CommandExecuted -= CommandManager_Updated;
                    _commandManager.CommandUnexecuted -= CommandManager_Updated;
                }

                _commandManager = value;

                if (_commandManager != null)
                {
                    _commandManager.CommandAdded += CommandManager_Updated;
                    _commandManager.CommandExecuted += CommandManager_Updated;
                    _commandManager.CommandUnexecuted += CommandManager_Updated;

                }

                // A null manager only clears the list. A non-null manager reloads entries from the
                // change log.
                Refresh(_commandManager == null);
            }
        }

        IHistoryListViewModel2 _historyListView;

        #endregion

        #region Public Interface

        /// <summary>
        /// Raised by OnRevealRecord so the host can navigate to the record behind the selected
        /// entry.
        /// </summary>
        public event EventHandler<RevealRecordEventArgs> RevealRecord;

        /// <summary>
        /// ChangeLogManager is not assigned here. Until OnDatabaseOpened supplies it,
        /// LoadHistoryListFromChangeLog returns an empty sequence and the list stays empty.
        /// </summary>
        public ChangeLogViewModel(WorkItem workItem)
        {
            _workItem = workItem;

            HistoryViewModel = new HistoryListViewModel()
            {
                ColumnHeaderName = GlobalStrings.Record,
                ColumnHeaderDate = GlobalStrings.ChangeDate,
            };

            // Subscribed before the filters are set, so selection and tree changes re-evaluate the
            // commands from the start.
            HistoryViewModel.PropertyChanged += HistoryViewModelOnPropertyChanged;

            DataManager = _workItem.Services.Get<IDataService>();
            SettingsManager = (DataManager as FTM.Data.DataManager)?.NextDB?.DbSettingsManager;
            // This setter runs Refresh while the record-group selection is still null.
            // GenerateHistory therefore clears the list and returns without loading anything.
            CommandManager = _workItem.Services.Get<CommandManager>();

            SortHistory = new List<string>() { GlobalStrings.ByDate, GlobalStrings.ByObject};
            // Going through the property setter pushes the matching GroupHistoryEnum value into
            // HistoryViewModel.
            SortHistorySelectedItem = SortHistory.First();

            // Assigning HistoryRecordsSelectedItem below reloads the history and writes the choice
            // back to the user setting.
            HistoryRecords = new List<string>() { GlobalStrings.AllRecords, GlobalStrings.Person, GlobalStrings.Media, GlobalStrings.Source};
            if (string.IsNullOrEmpty(Properties.Settings.Default.ChangeLogHistoryRecordGroup))
            {
                HistoryRecordsSelectedItem = HistoryRecords.First();
            }
            else
            {
                // A stored group that is not in the list falls back to the first item, AllRecords.
                HistoryRecordsSelectedItem = HistoryRecords.Contains(Properties.Settings.Default.ChangeLogHistoryRecordGroup)
                    ? Properties.Settings.Default.ChangeLogHistoryRecordGroup
                    : HistoryRecords.First();
            }

            HistoryChanges = new List<string>(_historyChanges.Keys);
            HistoryChangesSelectedItem = HistoryChanges.First();

            UnrollChanges = new RelayCommand(OnUnrollChanges, OnCanUnrollChanges);
            CommandDeleteEntry = new RelayCommand(OnDeleteEntry, OnCanDeleteEntry);
            CommandRevealRecord = new RelayCommand(OnRevealRecord, OnCanRevealRecord);
            PrintChangeLog = new RelayCommand(OnPrintChangeLog, OnCanPrintChangeLog);
            // Has no can-execute predicate, so it is always enabled. The handler does nothing when
            // no item is selected.
            PrintSelectedChangeLog = new RelayCommand(OnPrintSelectedChangeLog);
        }

        /// <summary>
        /// ChangeLogManager is assigned before CommandManager because the CommandManager setter
        /// refreshes at once, and that reload reads ChangeLogManager.
        /// </summary>
        public void OnDatabaseOpened(IDataService dataManager, CommandManager commandManager)
        {
            DataManager = dataManager;
            SettingsManager = (DataManager as FTM.Data.DataManager)?.NextDB?.DbSettingsManager;
            ChangeLogManager = (DataManager as FTM.Data.DataManager)?.NextDB?.DbChangeLogManager;
            CommandManager = commandManager;
        }

        /// <summary>
        /// Setting CommandManager to null calls Refresh(true). That cancels any running history
        /// generation and empties the list.
        /// </summary>
        public void OnDatabaseClosed()
        {
            _cancellationTokenSource?.Cancel();

            HistoryViewModel?.OnDatabaseClosed();

            ChangeLogManager = null;
            CommandManager = null;
            DataManager = null;
            SettingsManager = null;
        }

        /// <summary>
        /// Handles all three command events. Any added, executed or undone command reloads the
        /// whole history.
        /// </summary>
        void CommandManager_Updated(object sender, EventArgs<FTMCommand> e)
        {
            Refresh(_commandManager == null);
        }

        /// <summary>
        /// Selection and tree changes re-evaluate every command. The print command is re-evaluated
        /// on every property change, because its state depends on the entry count.
        /// </summary>
        private void HistoryViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case nameof(IHistoryListViewModel2.SelectedItem):
                case nameof(IHistoryListViewModel2.TreeHistory):
                    UpdateCommands();
                    break;
            }

            (PrintChangeLog as RelayCommand)?.RaiseCanExecuteChanged();
        }

        #region Actions

        #region UnrollChanges

        /// <summary>
        /// Requires a writable, open, non-privatized database and a selected single entry. Grouping
        /// containers do not count as a selection.
        /// </summary>
        private bool OnCanUnrollChanges()
        {
            if (!CanDoChanges())
            {
                return false;
            }

            var selectedItem = GetSelectedItem();
            return selectedItem != null;
        }

        /// <summary>
        /// Order of steps: new token, dialog, optional backup, then rollback.
        /// OperationCanceledException and any other exception end the operation without a message,
        /// and the commands are re-evaluated afterwards either way.
        /// </summary>
        private void OnUnrollChanges()
        {
            try
            {
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = new CancellationTokenSource();

                var rollbackResult = ShowRollbackChangesDialog();

                // The dialog result is a flag set. The backup runs first, so a copy exists before
                // any change is rolled back.
                if (rollbackResult.HasFlag(RollbackChangesDialogResult.Backup))
                {
                    _workItem.Commands["BackupFtmDatabase"].Execute();
                }

                if (rollbackResult.HasFlag(RollbackChangesDialogResult.RollbackChanges))
                {
                    // The selected entry is the oldest one to undo. Every entry with an ID at or
                    // above it, as listed in the dialog, is rolled back.
                    var lastCommandIdToUnroll = HistoryViewModel.SelectedItem.ID;

                    try
                    {
                        // A failed progress run becomes RollbackFailedException when
                        // RunWithProgress is called with showAlertOnFail set.
                        UnrollChangeLog(lastCommandIdToUnroll, this, false);
                    }
                    catch (RollbackFailedException)
                    {
                        // If the user picks forced rollback, a second pass runs with ignoreErrors
                        // set. A failure in that pass falls through to the outer catch.
                        ShowCancelRollbackAlert(out bool ignoreErrors);

                        if (ignoreErrors)
                        {
                            UnrollChangeLog(lastCommandIdToUnroll, this, true);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
            }

            (UnrollChanges as RelayCommand)?.RaiseCanExecuteChanged();
            (PrintChangeLog as RelayCommand)?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Gets the unroll command from the change-log manager, executes it and disposes it, then
        /// announces the rollback globally. If getting or executing the command throws, the command
        /// is cancelled and the exception rethrown to OnUnrollChanges.
        /// </summary>
        private void UnrollChangeLog(int lastCommandIdToUnroll, IRunWithProgressService runService, bool ignoreErrors)
        {
            CommandUnrollChanges unrollCommand = null;
            try
            {
                unrollCommand = ChangeLogManager.GetUnrollCommand(lastCommandIdToUnroll, runService, ignoreErrors);
                unrollCommand.Execute();
                unrollCommand.Dispose();
                try
                {
                    // Exceptions from subscribers are swallowed here. Otherwise the outer catch
                    // would call CancelCommand on a rollback that already succeeded.
                    _workItem.EventTopics["RollbackChanges"]?.Fire(this, EventArgs.Empty, _workItem, PublicationScope.Global);
                }
                catch
                {
                }
            }
            catch
            {
                unrollCommand?.CancelCommand();
                throw;
            }
        }

        private RollbackChangesDialogResult ShowRollbackChangesDialog()
        {
            // History is listed newest first. Selecting ID 120 with entries up to 135 shows 135
            // down to 120.
            var items = LoadHistoryListFromChangeLog()
                .Where(entry => entry.ID >= HistoryViewModel.SelectedItem.ID);

            var model = new RollbackChangesViewModel(items, _workItem);
            var dialog = new RollbackChangesDialog
            {
                DataContext = model
            };
            // Modal. The model's Result is read only after the dialog closes.
            dialog.ShowDialog();

            return model.Result;
        }

        /// <summary>
        /// Called back by the change-log manager's unroll command. Each call builds a controller
        /// from the current managers and the shared token, or CancellationToken.None when no source
        /// exists yet.
        /// </summary>
        bool IRunWithProgressService.RunWithProgress(Action<IRunWithProgressContext> actionToExecute, string actionTitle,
           bool showAlertOnFail)
        {
            var controller = new UnrollWithProgressController(DataManager, ((IDbDataManager)ChangeLogManager)?.NextDB,
                DataManager as IKinshipManagerTransactionService, _workItem.Services.Get<IFileSyncSmkCloudServiceController>(),
                _cancellationTokenSource?.Token ?? System.Threading.CancellationToken.None);

            var result = controller.Run(actionToExecute, actionTitle);

            // The exception only travels through the unroll command if that command lets it
            // propagate. OnUnrollChanges catches it to offer a forced rollback.
            if (!result && showAlertOnFail)
            {
                throw new RollbackFailedException();
            }

            return result;
        }

        /// <summary>
        /// Button index 0 is ForceRollback and index 1 is CancelRollback, which is also the
        /// default. A missing service, a thrown exception or the cancel choice all leave
        /// runForcedRollback false.
        /// </summary>
        private void ShowCancelRollbackAlert(out bool runForcedRollback)
        {
            int? result = null;
            ButtonInfo forceRollback;
            ButtonInfo cancelButton;

            try
            {
                forceRollback = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.ForceRollback);
                cancelButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.CancelRollback);

                var messageBox =
                    _workItem.Services.Get<IFTMMessageBoxService>()?
                        .CreateStandardDialog(GlobalStrings.ProductName, 
                                              GlobalStrings.RollbackCannotBeCompletedTitle,
                                              GlobalStrings.RollbackCannotBeCompletedMessage,
                                              MessageBoxService.Image.Error,
                                              new[]{ forceRollback, cancelButton}, cancelButton, 
                                              Process.GetCurrentProcess().MainWindowHandle);

                result = messageBox?.ShowDialog();
            }
            catch (Exception)
            {
            }

            // Only an explicit click on the first button, which returns 0, counts as forcing.
            runForcedRollback = result == 0;
        }

        #endregion

        #region PrintChangeLog

        /// <summary>
        /// With no list view model or entries, the count becomes 0 and printing is disabled.
        /// </summary>
        private bool OnCanPrintChangeLog()
        {
            return (HistoryViewModel?.HistoryEntries?.Count ?? 0) > 0;
        }

        private void OnPrintChangeLog()
        {
            ShowChangeLogPrintPreview(PublishChangeLogReportType.DetailedChangeLog, GetHistoryForPrint());
        }

        private void OnPrintSelectedChangeLog()
        {
            if (HistoryViewModel?.SelectedItem != null)
            {
                ShowChangeLogPrintPreview(PublishChangeLogReportType.DetailedChangeLog, new[] { HistoryViewModel.SelectedItem });
            }
        }

        /// <summary>
        /// Sends the entries and the report type on the Publish_ChangeLog topic with global scope.
        /// Producing the report is left to the topic's subscribers.
        /// </summary>
        private void ShowChangeLogPrintPreview(PublishChangeLogReportType reportType, IEnumerable<HistoryEntryEx> data)
        {
            _workItem.EventTopics["Publish_ChangeLog"]
                .Fire(
                    this,
                    new EventArgs<Tuple<IEnumerable<HistoryEntryEx>, PublishChangeLogReportType>>(
                        Tuple.Create(data, reportType)), _workItem,
                    PublicationScope.Global);
        }

        /// <summary>
        /// Applies the same change-type filter the list shows. GenerateHistory adds entries in
        /// descending ID order, so they are re-sorted by time only when ascending date sort is
        /// active. For example, with Delete selected, only deletion entries are printed.
        /// </summary>
        private IEnumerable<HistoryEntryEx> GetHistoryForPrint()
        {
            if (HistoryViewModel?.HistoryEntries == null)
            {
                return Enumerable.Empty<HistoryEntryEx>();
            }

            IEnumerable<HistoryEntryEx> data = 
                HistoryViewModel.GroupedByChanges != CommandOperationType.All 
                    ? HistoryViewModel.HistoryEntries.Where(he => he.CommandType == HistoryViewModel.GroupedByChanges) 
                    : HistoryViewModel.HistoryEntries;

            var dataToPrint = HistoryViewModel.SortByDateEnabled && HistoryViewModel.SortByDateAscending
                ? data.OrderBy(he => he.Time)
                : data;

            return dataToPrint;
        }

        #endregion

        #region DeleteEntry

        /// <summary>
        /// Needs the same database checks as rollback, a non-container selection, and an entry ID.
        /// </summary>
        private bool OnCanDeleteEntry()
        {
            if (!CanDoChanges())
            {
                return false;
            }

            // Grouping containers are rejected, so only single entries can be hidden.
            if (!((HistoryViewModel?.SelectedItem as IHistoryItemContainer) is null))
            {
                return false;
            }

            return HistoryViewModel?.SelectedItem?.ID is not null;
        }

        /// <summary>
        /// Entries with no owner, or an Empty owner, are ignored. If the record no longer exists,
        /// ItemId is sent as null, so the receiver gets only the owner kind.
        /// </summary>
        void OnRevealRecord()
        {
            IHistoryItem item = GetSelectedItem();
            if (item?.Owner == null || item.Owner == CommandOwner.Empty)
            {
                return;
            }

            RevealRecord?.Invoke(this, new RevealRecordEventArgs()
            {
                Owner = (CommandOwner)item.Owner,
                ItemId = CheckIdByOwner((CommandOwner)item.Owner, item.OwnerId) ? item.OwnerId : null
            });
        }

        /// <summary>
        /// Deleted entries cannot be revealed. With no owner ID the owner kind alone is enough.
        /// Otherwise the record must still exist in the database.
        /// </summary>
        bool OnCanRevealRecord()
        {
            IHistoryItem item = GetSelectedItem();

            if (item is null || item.Owner is null || item.Owner == CommandOwner.Empty)
            {
                return false;
            }

            if (item.CommandType == CommandOperationType.Delete)
            {
                return false;
            }

            return item.OwnerId is null || CheckIdByOwner((CommandOwner)item.Owner, item.OwnerId);
        }

        /// <summary>
        /// Hides the entry instead of erasing it. LoadHistoryListFromChangeLog filters out hidden
        /// commands, so the entry also stays gone after a reload.
        /// </summary>
        private void OnDeleteEntry()
        {
            var selectedItem = HistoryViewModel.SelectedItem;
            var processed = false;

            using (var commandBoundary = new CommandBoundary(GlobalStrings.DeleteHistoryEntryCaption,
                CommandOwner.Empty, null, CommandOperationType.Delete))
            {
                // Created before hiding but added to the boundary only when the hide succeeds, so
                // a failed hide records nothing.
                var commandDelete =
                    new CommandHideChangeLogEntry(selectedItem.ID, true, ChangeLogManager);

                processed = ChangeLogManager.HideMacroCommandById(selectedItem.ID, true);
                if (processed)
                {
                    commandBoundary.Add(commandDelete);
                }
            }

            // The list entry is removed locally instead of reloading the whole history.
            if (processed)
            {
                HistoryViewModel.HistoryEntries.Remove(selectedItem);
            }
        }

        #endregion

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Assigned only by OnDatabaseOpened and nulled on close. Most users null-check it, but
        /// SetChangeMacroCommandMaxCount and the rollback methods dereference it directly.
        /// </summary>
        private IDbChangeLogManager ChangeLogManager { get; set; }
        private IDataService DataManager { get; set; }
        /// <summary>
        /// Holds the persisted maximum for the macro command count. When it is absent, the property
        /// reports 5000 and changes are ignored.
        /// </summary>
        private IDbSettingsManager SettingsManager { get; set; }

        #endregion

        #region Commands

        public ICommand UnrollChanges { get; set; }

        public ICommand CommandDeleteEntry { get; set; }
        public ICommand CommandRevealRecord { get; set; }
        public ICommand PrintChangeLog { get; set; }
        public ICommand PrintSelectedChangeLog { get; set; }

        #endregion Commands

        #region ViewModel Properties

        /// <summary>
        /// Created in the constructor. The filter setters and GenerateHistory read it.
        /// </summary>
        public IHistoryListViewModel2 HistoryViewModel
        {
            get => _historyListView;
            set
            {
                if (_historyListView != value)
                {
                    _historyListView = value;
                    this.RaisePropertyChanged(nameof(HistoryViewModel));
                }
            }
        }

        public IList<string> SortHistory { get; }

        private string _sortHistorySelectedItem;
        /// <summary>
        /// Unknown captions map to GroupHistoryEnum.None. No push happens while HistoryViewModel is
        /// null.
        /// </summary>
        public string SortHistorySelectedItem
        {
            get => _sortHistorySelectedItem;
            set
            {
                if (_sortHistorySelectedItem != value)
                {
                    _sortHistorySelectedItem = value;
                    if (HistoryViewModel != null)
                    {
                        HistoryViewModel.GroupedByHistory = StringToGroupHistoryEnum(value);
                    }
                    this.RaisePropertyChanged(nameof(SortHistorySelectedItem));
                }
            }
        }

        public IList<string> HistoryRecords { get; }

        private string _historyRecordsSelectedItem;
        /// <summary>
        /// Every real change reloads the history and stores the caption in the user settings, so
        /// the next construction starts with the same group.
        /// </summary>
        public string HistoryRecordsSelectedItem
        {
            get => _historyRecordsSelectedItem;
            set
            {
                if (_historyRecordsSelectedItem != value)
                {
                    _historyRecordsSelectedItem = value;
                    GenerateHistory();
                    Properties.Settings.Default.ChangeLogHistoryRecordGroup = _historyRecordsSelectedItem;
                    this.RaisePropertyChanged(nameof(HistoryRecordsSelectedItem));
                }
            }
        }

        public IList<string> HistoryChanges { get; }

        private string _historyChangesSelectedItem;
        /// <summary>
        /// A caption that is not in the map is stored but leaves the list's GroupedByChanges filter
        /// unchanged.
        /// </summary>
        public string HistoryChangesSelectedItem
        {
            get => _historyChangesSelectedItem;
            set
            {
                if (_historyChangesSelectedItem != value)
                {
                    _historyChangesSelectedItem = value;
                    if (HistoryViewModel != null && _historyChanges.TryGetValue(value, out var changeType))
                    {
                        HistoryViewModel.GroupedByChanges = changeType;
                    }
                    this.RaisePropertyChanged(nameof(HistoryChangesSelectedItem));
                }
            }
        }

        public int ChangeMacroCommandMaxCount
        {
            // Falls back to 5000 when no settings manager is available, for example after the
            // database closes.
            get => SettingsManager?.ChangeMacroCommandMaxCount ?? 5000;
            // Private. It only writes and notifies when a settings manager exists.
            private set
            {
                if (SettingsManager is not null)
                {
                    SettingsManager.ChangeMacroCommandMaxCount = value;
                    RaisePropertyChanged(nameof(ChangeMacroCommandMaxCount));
                }
            }
        }

        /// <summary>
        /// Worked example: the limit is 5000, 4200 commands are stored, and 800 is requested. The
        /// value is clamped to 1000. Since 1000 &lt; 4200, the user is asked, and on confirmation
        /// 3200 commands are removed and the limit becomes 1000. A request of 6000 with 4200 stored
        /// is saved directly.
        /// </summary>
        public void SetChangeMacroCommandMaxCount(int value)
        {
            if (SettingsManager is null)
            {
                return;
            }

            try
            {
                int currentValue = SettingsManager.ChangeMacroCommandMaxCount;
                // This value cannot be less than 1,000
                int newValue = Math.Max(value, 1000);

                if (newValue == currentValue)
                {
                    return; // nothing has been changed. Nothing to do
                }

                // Check the current CommandCount
                long currentCommandCount = ChangeLogManager.MacroCommandCount;

                // If the new value is not less than a current value, then we don't have any HistoryEntryEx with index which can be older than new index
                if (newValue >= currentCommandCount)
                {
                    ChangeMacroCommandMaxCount = newValue;
                    return; // No entries we need to remove
                }

                // A new source lets OnDatabaseClosed cancel the reduction while it runs.
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = new CancellationTokenSource();

                var ct = _cancellationTokenSource.Token;
                
                // Otherwise we have to delete some HistoryEntryEx objects from the DB
                ButtonInfo reduceSizeButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.ReduceSize);
                ButtonInfo cancelButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.Cancel);

                // Button index 0 is ReduceSize and index 1, the default, is Cancel. Only 0
                // continues.
                int? messageBoxRes =
                    _workItem.Services.Get<IFTMMessageBoxService>()
                        .CreateStandardDialog(GlobalStrings.ProductName,
                                              GlobalStrings.ReduceChangeLogSizeTitle,
                                              string.Format(GlobalStrings.ReduceChangeLogSizeFormat,
                                                  newValue.ToString(CultureInfo.InvariantCulture)),
                                              MessageBoxService.Image.Question,
                                              new[] {reduceSizeButton, cancelButton}, cancelButton,
                                              Process.GetCurrentProcess().MainWindowHandle)
                        .ShowDialog();

                // The user canceled this operation. Nothing to do
                if (messageBoxRes != 0)
                {
                    return;
                }
                
                // We cancelling the operation if needed
                ct.ThrowIfCancellationRequested();
                
                // The same controller type used for rollback supplies the progress UI and the
                // cancellation context.
                UnrollWithProgressController controller = new UnrollWithProgressController(DataManager,
                    ((IDbDataManager)ChangeLogManager).NextDB,
                    DataManager as IKinshipManagerTransactionService,
                    _workItem.Services.Get<IFileSyncSmkCloudServiceController>(), ct);

                bool result = controller.Run(context =>
                    {
                        // Falls back to no progress and no cancellation if the controller passes
                        // no context.
                        CancellationToken cancellationToken = context?.CancellationToken ?? CancellationToken.None;
                        IProgress<double> progress = context?.Progress;
                        // The number of commands to remove is the stored count minus the new
                        // limit.
                        ChangeLogManager.ReduceChangeLogSize(currentCommandCount - newValue, progress, cancellationToken);
                    },
                    GlobalStrings.ReducingChangeLogEllipsis);
                
                // The limit is stored only after a successful reduction, then the history is
                // reloaded to drop the removed entries.
                if (result)
                {
                    // Reducing has been completed, so we have to refresh the HistoryEntryEx DescendingList.
                    ChangeMacroCommandMaxCount = newValue;
                    Refresh(clearOnly: false);
                }
            }
            catch (OperationCanceledException)
            {
                // The user canceled this operation. Nothing to do
                return;
            }
            finally
            {
                // Runs on every exit, including no change, refusal and cancellation, so a bound
                // input snaps back to the stored value.
                RaisePropertyChanged(nameof(ChangeMacroCommandMaxCount));
            }
        }

        #endregion

        #region Generating History

        /// <summary>
        /// Compares against the localized captions. Anything else yields None.
        /// </summary>
        private static GroupHistoryEnum StringToGroupHistoryEnum(string value)
        {
            if (value == GlobalStrings.ByObject)
                return GroupHistoryEnum.ByObject;

            if (value == GlobalStrings.ByDate)
                return GroupHistoryEnum.ByDate;

            return GroupHistoryEnum.None;
        }

        private CancellationTokenSource _generateHistoryCts;
        /// <summary>
        /// Async void, so callers do not wait. Each call cancels the previous run, clears the list,
        /// picks a type filter from the record group, and then adds entries one by one through the
        /// dispatcher. All exceptions end here without being rethrown.
        /// </summary>
        private async void GenerateHistory(bool clearOnly = false)
        {
            // Cancelling the old run stops its loop at its next token check. That keeps two runs
            // from interleaving their adds into the list.
            _generateHistoryCts?.Cancel();
            _generateHistoryCts = null;
            try
            {
                // The list is cleared even when clearOnly is false, before the reload starts.
                HistoryViewModel.HistoryEntries.Clear();

                if (clearOnly)
                {
                    return;
                }

                _generateHistoryCts = new CancellationTokenSource();
                var ct = _generateHistoryCts.Token;

                IEnumerable<HistoryEntryEx> history = null;

                // Source maps to the Citation type, which GetEntryType gives to Citation, Source
                // and Repository owners alike.
                if (_historyRecordsSelectedItem == GlobalStrings.AllRecords)
                {
                    history = LoadHistoryListFromChangeLog();
                }
                else if (_historyRecordsSelectedItem == GlobalStrings.Person)
                {
                    history = LoadHistoryListFromChangeLog(HistoryEntryType.Person);
                }
                else if (_historyRecordsSelectedItem == GlobalStrings.Media)
                {
                    history = LoadHistoryListFromChangeLog(HistoryEntryType.Media);
                }
                else if (_historyRecordsSelectedItem == GlobalStrings.Source)
                {
                    history = LoadHistoryListFromChangeLog(HistoryEntryType.Citation);
                }

                // An unmatched selection, such as the null value during construction, leaves the
                // list empty.
                if (history == null)
                {
                    return;
                }

                if (ct.IsCancellationRequested)
                {
                    return;
                }

                // The query is enumerated on a pool thread, so its sorting and conversion stay off
                // the dispatcher. Each add is then handed back through ExecuteTask.
                await Task.Run(async () =>
                {
                    foreach (var he in history)
                    {
                        ct.ThrowIfCancellationRequested();

                        // trying to reduce AccessViolationException which occurs sometimes here,
                        // thought might not actually help (calling ExecuteTask does not guarantee it gets executed on the UI thread,
                        // see http://stackoverflow.com/questions/31600628/is-task-run-guaranteed-to-return-on-the-same-thread)
                        await base.ExecuteTask(() =>
                        {
                            ct.ThrowIfCancellationRequested();
                            HistoryViewModel.HistoryEntries.Add(he);
                        }, ct);
                    }
                }, ct);

                // A run superseded during loading skips the initialization callback, so only the
                // latest run signals completion.
                if (ct.IsCancellationRequested)
                {
                    return;
                }

                base.Execute(() => { HistoryViewModel.OnHistoryEntriesInitialized(); });
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                // we don't currently handle other exceptions, but preventing the app from crashing should suffice
            }
        }

        /// <summary>
        /// Skips hidden commands, converts the rest, keeps only the requested type (or all types
        /// when type is null), and orders by descending ID. With no change-log manager it returns
        /// an empty sequence.
        /// </summary>
        private IEnumerable<HistoryEntryEx> LoadHistoryListFromChangeLog(HistoryEntryType? type = null)
        {
            var result = (ChangeLogManager?.ReadMacroCommandsWithoutCommands()
                                            .Where(item => !item.IsHidden)
                                            .Select(Convert)
                                            .Where(x => type == null || x.Type == type))?
                                            .OrderByDescending(item => item.ID);
            return result ?? Enumerable.Empty<HistoryEntryEx>();
        }

        private HistoryEntryEx Convert(MacroCommand command)
        {
            // A null command ID becomes 0, and the long ID is narrowed to int for HistoryEntry.
            return new HistoryEntryEx(new HistoryEntry((int)command.Id.GetValueOrDefault(), command.Title,
                    command.Description, GetEntryType(command),
                    command.CreateDate),
                command.Title, this,
                command.Owner, command.OwnerId, command.Type);
        }

        /// <summary>
        /// Owners not listed here (Empty, Task, FactType, Category) and null owners become Other.
        /// Those entries appear only under the AllRecords filter.
        /// </summary>
        private HistoryEntryType GetEntryType(MacroCommand command)
        {
            if (command.Owner is CommandOwner owner)
            {
                switch (owner)
                {
                    case CommandOwner.Empty:
                        break;
                    case CommandOwner.Child:
                    case CommandOwner.Person:
                    case CommandOwner.Place:
                    case CommandOwner.Relationship:
                        return HistoryEntryType.Person;
                    case CommandOwner.Citation:
                    case CommandOwner.Source:
                    case CommandOwner.Repository:
                        return HistoryEntryType.Citation;
                    case CommandOwner.Media:
                        return HistoryEntryType.Media;
                }
            }

            return HistoryEntryType.Other;
        }

        /// <summary>
        /// Clears or reloads the list, then re-evaluates the commands and bindings.
        /// </summary>
        public void Refresh(bool clearOnly)
        {
            GenerateHistory(clearOnly);
            UpdateCommands();
        }

        #endregion

        /// <summary>
        /// Treats grouping containers as no selection, so the commands act only on single entries.
        /// </summary>
        private IHistoryItem GetSelectedItem()
        {
            var selectedItem = HistoryViewModel?.SelectedItem;
            if (selectedItem is IHistoryItemContainer)
            {
                selectedItem = null;
            }

            return selectedItem;
        }

        /// <summary>
        /// Returns whether the record with this owner kind and ID still exists. A null ID, or an
        /// owner kind without a lookup, gives false. Each ID is cast to the typed key that its
        /// collection expects.
        /// </summary>
        private bool CheckIdByOwner(CommandOwner owner, int? id)
        {
            if (id == null)
            {
                return false;
            }

            switch (owner)
            {
                case CommandOwner.Person:
                    return DataManager.People.Get(id.Value) != null;
                case CommandOwner.Place:
                    return DataManager.Places.Get((MyFamily.Shared.Interfaces.PlaceID)id.Value) != null;
                case CommandOwner.Relationship:
                    return DataManager.Relationships.Get((MyFamily.Shared.Interfaces.RelationshipID)id.Value) != null;
                case CommandOwner.Child:
                    // If the data service does not expose the child manager, the comparison is
                    // null != null, which is false.
                    return ((DataManager as FTM.Data.IManagersProvider)?.FtmChildRelationshipManager.Get(id.Value) != null);
                case CommandOwner.Repository:
                    return DataManager.Repositories.Get((MyFamily.Shared.Interfaces.RepositoryID)id.Value) != null;
                case CommandOwner.Source:
                    return DataManager.MasterSources.Get((MyFamily.Shared.Interfaces.SourceID)id.Value) != null;
                case CommandOwner.Citation:
                    return ((IGeneralCitationContainer)DataManager).Citations.Get((MyFamily.Shared.Interfaces.SourceID)id.Value) != null;
                case CommandOwner.Media:
                    return ((IMediaContainer)DataManager).Media.Get((MyFamily.Shared.Interfaces.MediaID)id.Value) != null;
                case CommandOwner.Task:
                    return ((ITaskContainer)DataManager).Tasks.Get((MyFamily.Shared.Interfaces.TaskID)id.Value) != null;
                case CommandOwner.FactType:
                    return DataManager.FactTypes.Get((MyFamily.Shared.Interfaces.FactTypeID)id.Value) != null;
                case CommandOwner.Category:
                    return DataManager.GetCategoryTypeById(id.Value) != null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// All four checks must pass: the data service exists, is not disposed, is not read-only,
        /// and the file is not privatized. A non-DataManager service skips the privatized check.
        /// </summary>
        private bool CanDoChanges()
        {
            if (DataManager is null)
            {
                return false;
            }

            if (DataManager.IsDisposed)
            {
                return false;
            }

            if (DataManager.IsReadOnly)
            {
                return false;
            }

            if ((DataManager as FTM.Data.DataManager)?.Settings?.FilePrivitized ?? false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs through the dispatcher, so it can be called from event handlers on any thread.
        /// </summary>
        public void UpdateCommands()
        {
            ExecuteTask(() =>
            {
                (UnrollChanges as RelayCommand)?.RaiseCanExecuteChanged();
                (CommandDeleteEntry as RelayCommand)?.RaiseCanExecuteChanged();
                (CommandRevealRecord as RelayCommand)?.RaiseCanExecuteChanged();
                (PrintChangeLog as RelayCommand)?.RaiseCanExecuteChanged();

                // An empty property name tells bindings that every property changed, for example
                // so ChangeMacroCommandMaxCount is re-read after a database swap.
                RaisePropertyChanged(string.Empty);
                HistoryViewModel.Refresh();
            });
        }

        #region IDetailedMicroCommandInfoProvider

        public bool MacroCommandHasDetailedCommands(long macroCommandId)
        {
            // These pass-throughs cast the change-log manager to the provider interface. With no
            // manager they return false or null.
            return ((IDetailedMicroCommandInfoProvider)ChangeLogManager)?.MacroCommandHasDetailedCommands(macroCommandId) ?? false;
        }

        public bool MacroCommandHasAtLeastTwoDetailedCommands(long macroCommandId)
        {
            return ((IDetailedMicroCommandInfoProvider)ChangeLogManager)?.MacroCommandHasAtLeastTwoDetailedCommands(macroCommandId) ?? false;
        }

        public bool MacroCommandHasDetailedCommands(long macroCommandId, out long? singleMicroCommandId)
        {
            if (ChangeLogManager is null)
            {
                // With no change-log manager the out value is null and the result false.
                singleMicroCommandId = null;
                return false;
            }
            return ((IDetailedMicroCommandInfoProvider)ChangeLogManager).MacroCommandHasDetailedCommands(macroCommandId, out singleMicroCommandId);
        }

        public CommandInfo GetDetailedCommandInfo(long microCommandId)
        {
            return ((IDetailedMicroCommandInfoProvider)ChangeLogManager)?.GetDetailedCommandInfo(microCommandId);
        }

        public IList<long> GetDetailedCommandIdentifiersByMacroCommandId(long macroCommandId, CancellationToken ct)
        {
            return ((IDetailedMicroCommandInfoProvider)ChangeLogManager)?.GetDetailedCommandIdentifiersByMacroCommandId(macroCommandId, ct);
        }

        /// <summary>
        /// Non-positive IDs and IDs that are not in the loaded list are ignored. Otherwise the
        /// matching entry alone is published for a detailed report.
        /// </summary>
        public void ShowDetailedReportForMacroCommand(long microCommandId)
        {
            if (microCommandId > 0)
            {
                var he = HistoryViewModel.HistoryEntries.FirstOrDefault(he => he.ID == microCommandId);
                if (he is not null)
                {
                    ShowChangeLogPrintPreview(PublishChangeLogReportType.DetailedChangeLog, new[] {he});
                }
            }
        }

        /// <summary>
        /// Formats both strings through the default CommandNodeFormatInfo before comparing them, so
        /// each side is compared in its formatted form. A null input or a missing description gives
        /// false.
        /// </summary>
        public bool IsDetailedCommandDescriptionEqualTo(long microCommandId, string nodeFormatStringToCompare)
        {
            if (nodeFormatStringToCompare is null)
            {
                return false;
            }
            
            string nodeFormatStringToCompareFormatted = 
                FTM.Data.CommandDescription.FormatInfo.CommandNodeFormatInfo.Default.Format(null, nodeFormatStringToCompare, null);

            CommandInfo commandInfo = GetDetailedCommandInfo(microCommandId);

            if (commandInfo?.Description is null)
            {
                return false;
            }

            string commandInfoDescriptionFormatted = 
                FTM.Data.CommandDescription.FormatInfo.CommandNodeFormatInfo.Default.Format(null, commandInfo.Description, null);
            return nodeFormatStringToCompareFormatted == commandInfoDescriptionFormatted;
        }

        public Task<IList<long>> GetDetailedMicroCommandIdentifiersAsync(long macroCommandId, CancellationToken ct)
        {
            // Passing ct to Task.Run means a token that is already cancelled cancels the task
            // before the lookup starts.
            return Task.Run(() =>
            {
                return GetDetailedCommandIdentifiersByMacroCommandId(macroCommandId, ct);
            }, ct);
        }

        #endregion IDetailedMicroCommandInfoProvider
    }
}
