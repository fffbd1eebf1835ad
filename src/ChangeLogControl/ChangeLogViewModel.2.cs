/*
 * Loads the change log's macro commands, filters them by record group and change type, and streams
 * them into a history list view model for display. The same view model offers commands to roll
 * back changes, hide an entry, reveal its record and publish print previews. OnDatabaseOpened and
 * OnDatabaseClosed swap the data service, change log manager and command manager. The
 * CommandManager setter subscribes to command events, and each event calls Refresh, which rebuilds
 * the list and re-evaluates which commands are enabled. History items also query per-micro-command
 * detail back through this object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FTM.Data;
using FTM.Data.DF;
using FTM.Data.NextDB.Commands;
using FTM.Data.NextDB.Managers;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.Controls;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.Shared.ViewModels;
using FTM.UI.Common.HistoryTreeListView.ViewModels;
using FTM.UI.Common.Services;
using FTM.UI.Common.Views;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Process = System.Diagnostics.Process;
using CommandManager = FTM.Shared.Commands.CommandManager;

namespace FTM.UI.Common.ChangeLogControl
{
	/// <summary>
	/// Each HistoryEntryEx built in Convert receives this instance, which is how history items
	/// reach the detail-query methods at the end of the class. GetUnrollCommand also receives it as
	/// the progress service.
	/// </summary>
	public class ChangeLogViewModel : BaseViewModelWithDispatcher, IRunWithProgressService, IDetailedMicroCommandInfoProvider2
	{
		private WorkItem _workItem;
		/// <summary>
		/// Recreated on every unroll attempt. RunWithProgress hands its token to the progress
		/// controller, and OnDatabaseClosed cancels it.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;
		private CommandManager _commandManager;
		private IHistoryListViewModel2 _historyListView;
		private string _sortHistorySelectedItem;
		private string _historyRecordsSelectedItem;
		private string _historyChangesSelectedItem;

		/// <summary>
		/// Maps filter labels to operation types. Undefined means no filter, which
		/// GetHistoryForPrint relies on. HistoryChanges is built from these keys.
		/// </summary>
		private readonly IDictionary<string, CommandOperationType> _historyChanges =
			new Dictionary<string, CommandOperationType>
			{
				{GlobalStrings.AllChanges, CommandOperationType.Undefined},
				{GlobalStrings.Added, CommandOperationType.Add},
				{GlobalStrings.Changed, CommandOperationType.Modify},
				{GlobalStrings.Deleted, CommandOperationType.Delete}
			};
		public event EventHandler<RevealRecordEventArgs> RevealRecord;


		public ChangeLogViewModel(WorkItem workItem)
		{
			_workItem = workItem;

			// Created before any selection setter runs, because those setters push values into it
			// and GenerateHistory clears its entries.
			HistoryViewModel = new HistoryListViewModel
			{
				ColumnHeaderName = GlobalStrings.Record,
				ColumnHeaderDate = GlobalStrings.ChangeDate
			};

			HistoryViewModel.PropertyChanged += HistoryViewModelOnPropertyChanged;

			DataManager = _workItem.Services.Get<IDataService>();
			// The setter subscribes to events and calls Refresh. At this point no record group is
			// selected, so GenerateHistory only clears the list and returns at the null-history
			// check.
			CommandManager = _workItem.Services.Get<CommandManager>();

			SortHistory = new List<string>
			{
				GlobalStrings.ByDate,
				GlobalStrings.ByObject
			};

			SortHistorySelectedItem = SortHistory.First();

			HistoryRecords = new List<string>
			{
				GlobalStrings.AllRecords,
				GlobalStrings.Person,
				GlobalStrings.Media,
				GlobalStrings.Source
			};

			// Restores the saved record group, falling back to the first entry when the saved
			// value is not in the list. The setter then regenerates the list and writes the value
			// back to settings.
			if (string.IsNullOrEmpty(Properties.Settings.Default.ChangeLogHistoryRecordGroup))
				HistoryRecordsSelectedItem = HistoryRecords.First();
			else
				HistoryRecordsSelectedItem = HistoryRecords.Contains(Properties.Settings.Default.ChangeLogHistoryRecordGroup)
					? Properties.Settings.Default.ChangeLogHistoryRecordGroup
					: HistoryRecords.First();

			HistoryChanges = new List<string>(_historyChanges.Keys);
			HistoryChangesSelectedItem = HistoryChanges.First();

			UnrollChanges = new RelayCommand(OnUnrollChanges, OnCanUnrollChanges);
			CommandDeleteEntry = new RelayCommand(OnDeleteEntry, OnCanDeleteEntry);
			CommandRevealRecord = new RelayCommand(OnRevealRecord, OnCanRevealRecord);
			PrintChangeLog = new RelayCommand(OnPrintChangeLog, OnCanPrintChangeLog);
			PrintSelectedChangeLog = new RelayCommand(OnPrintSelectedChangeLog);
		}

		/// <summary>
		/// The old manager is unsubscribed before the swap so handlers are never attached twice. A
		/// null value makes Refresh only clear the list.
		/// </summary>
		private CommandManager CommandManager
		{
			set
			{
				if(_commandManager != null)
				{
					_commandManager.CommandAdded -= CommandManager_Updated;
					_commandManager.CommandExecuted -= CommandManager_Updated;
					_commandManager.CommandUnexecuted -= CommandManager_Updated;
				}
				_commandManager = value;
				if(_commandManager != null)
				{
					_commandManager.CommandAdded += CommandManager_Updated;
					_commandManager.CommandExecuted += CommandManager_Updated;
					_commandManager.CommandUnexecuted += CommandManager_Updated;
				}

				bool clearOnly = _commandManager == null;
				Refresh(clearOnly);
			}
		}

		/// <summary>
		/// DataManager and ChangeLogManager must be set before CommandManager, because its setter
		/// triggers Refresh, which reads ChangeLogManager. ChangeLogManager stays null when the
		/// service is not the concrete DataManager type.
		/// </summary>
		public void OnDatabaseOpened(IDataService dataManager, CommandManager commandManager)
		{
			DataManager = dataManager;
			var dataManagerNextDb = (DataManager as DataManager)?.NextDB;
			ChangeLogManager = dataManagerNextDb?.DbChangeLogManager;
			CommandManager = commandManager;
		}

		/// <summary>
		/// Any running unroll is cancelled first. Setting CommandManager to null then calls
		/// Refresh(true), which only empties the list.
		/// </summary>
		public void OnDatabaseClosed()
		{
			_cancellationTokenSource?.Cancel();
			HistoryViewModel?.OnDatabaseClosed();
			ChangeLogManager = null;
			CommandManager = null;
			DataManager = null;
		}

		private void CommandManager_Updated(object sender, EventArgs<FTMCommand> e)
		{
			bool clearOnly = _commandManager == null;
			Refresh(clearOnly);
		}

		/// <summary>
		/// PrintChangeLog is re-evaluated on every property change, because its state depends on
		/// the entry count rather than on the selection.
		/// </summary>
		private void HistoryViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			switch(propertyChangedEventArgs.PropertyName)
			{
				case "SelectedItem":
				case "TreeHistory":
					UpdateCommands();
					break;
			}
			(PrintChangeLog as RelayCommand)?.RaiseCanExecuteChanged();
		}

		private bool OnCanUnrollChanges()
		{
			if(!CanDoChanges())
				return false;
			return GetSelectedItem() != null;
		}

		/// <summary>
		/// A fresh token source is made per attempt. The dialog result is a flag set: a backup,
		/// when chosen, runs before the rollback. Any exception, including cancellation, leads to
		/// CancelCommand on the unroll command and is then swallowed; command states are
		/// re-evaluated either way.
		/// </summary>
		private void OnUnrollChanges()
		{
			CommandUnrollChanges cmdUnroll = null;
			try
			{
				_cancellationTokenSource?.Dispose();
				_cancellationTokenSource = new CancellationTokenSource();

				var rollbackChangesDialogResult = ShowRollbackChangesDialog();

				if(rollbackChangesDialogResult.HasFlag(RollbackChangesDialogResult.Backup))
					_workItem.Commands["BackupFtmDatabase"].Execute();

				if(rollbackChangesDialogResult.HasFlag(RollbackChangesDialogResult.RollbackChanges))
				{
					cmdUnroll = ChangeLogManager.GetUnrollCommand(HistoryViewModel.SelectedItem.ID, this);
					cmdUnroll.Execute();
					cmdUnroll.Dispose();
				}
			}
			catch(Exception ex)
			{
				cmdUnroll?.CancelCommand();
				_ = ex as OperationCanceledException;
			}

			(UnrollChanges as RelayCommand)?.RaiseCanExecuteChanged();
			(PrintChangeLog as RelayCommand)?.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// The dialog gets the selected entry and every non-hidden entry with a higher ID,
		/// regardless of the current filters. For example, selecting ID 40 among IDs 38–45 passes
		/// 45 down to 40.
		/// </summary>
		private RollbackChangesDialogResult ShowRollbackChangesDialog()
		{
			var rollbackChangesModel = new RollbackChangesViewModel(
				LoadHistoryListFromChangeLog().Where(entry => entry.ID >= HistoryViewModel.SelectedItem.ID),
				_workItem
			);

			new RollbackChangesDialog { DataContext = rollbackChangesModel }.ShowDialog();

			return rollbackChangesModel.Result;
		}
		/// <summary>
		/// The controller receives the open databases and the current unroll token. If no unroll
		/// has created a source yet, a default token that can never be cancelled is used. The alert
		/// is shown only when the run fails and showAlertOnFail is set.
		/// </summary>
		bool IRunWithProgressService.RunWithProgress(Action<IRunWithProgressContext> actionToExecute, string actionTitle, bool showAlertOnFail)
		{
			var progressController = new UnrollWithProgressController(DataManager,
				(ChangeLogManager as IDbDataManager)?.NextDB, DataManager as IKinshipManagerTransactionService,
				_workItem.Services.Get<IFileSyncJaltalorCloudServiceController>(),
				_cancellationTokenSource?.Token ?? new CancellationToken());

			var result = progressController.Run(actionToExecute, actionTitle);

			if(!result & showAlertOnFail)
				ShowCancelRollbackAlert();

			return result;
		}

		/// <summary>
		/// Any exception while building or showing the alert is ignored, so RunWithProgress still
		/// returns its result.
		/// </summary>
		private void ShowCancelRollbackAlert()
		{
			try
			{
				var button = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.CancelRollback);

				_workItem.Services.Get<IFTMMessageBoxService>()?
					.CreateStandardDialog(
						GlobalStrings.ProductName,
						GlobalStrings.RollbackCannotBeCompletedTitle,
						GlobalStrings.RollbackCannotBeCompletedMessage,
						MessageBoxService.Image.Warning,
						new[] {button},
						button,
						Process.GetCurrentProcess().MainWindowHandle)?
					.ShowDialog();
			}
			catch(Exception)
			{
				// Never mind
			}
		}
		/// <summary>
		/// A null view model or entry list yields a null comparison, which is false.
		/// </summary>
		private bool OnCanPrintChangeLog()
		{
			return HistoryViewModel?.HistoryEntries?.Count > 0;
		}

		private void OnPrintChangeLog()
		{
			ShowChangeLogPrintPreview(PublishChangeLogReportType.DetailedChangeLog, GetHistoryForPrint());
		}

		private void OnPrintSelectedChangeLog()
		{
			if(HistoryViewModel?.SelectedItem != null)
			{
				ShowChangeLogPrintPreview(PublishChangeLogReportType.DetailedChangeLog, new[] {HistoryViewModel.SelectedItem});
			}
		}

		private void ShowChangeLogPrintPreview(PublishChangeLogReportType reportType, IEnumerable<HistoryEntryEx> data)
		{
			_workItem.EventTopics["Publish_ChangeLog"].Fire(this,
				new EventArgs<Tuple<IEnumerable<HistoryEntryEx>, PublishChangeLogReportType>>(Tuple.Create(data, reportType)), _workItem, PublicationScope.Global);
		}

		/// <summary>
		/// Applies the same change-type filter as the list. Entries are added newest-ID first, so
		/// only an ascending date sort needs a reorder by Time; otherwise list order is kept.
		/// </summary>
		private IEnumerable<HistoryEntryEx> GetHistoryForPrint()
		{
			if(HistoryViewModel?.HistoryEntries == null)
				return Enumerable.Empty<HistoryEntryEx>();

			IEnumerable<HistoryEntryEx> temp =
				HistoryViewModel.GroupedByChanges != CommandOperationType.Undefined
					? HistoryViewModel.HistoryEntries.Where(he => he.CommandType == HistoryViewModel.GroupedByChanges)
					: HistoryViewModel.HistoryEntries;

			if(HistoryViewModel.SortByDateEnabled && HistoryViewModel.SortByDateAscending)
				return temp.OrderBy(he => he.Time);

			return temp;
		}

		/// <summary>
		/// Group container nodes cannot be hidden. Neither can ID 0, which Convert produces when a
		/// command has no Id.
		/// </summary>
		private bool OnCanDeleteEntry()
		{
			if(!CanDoChanges())
				return false;

			if(HistoryViewModel?.SelectedItem is IHistoryItemContainer)
				return false;

			return HistoryViewModel?.SelectedItem != null && HistoryViewModel.SelectedItem.ID != 0;
		}

		/// <summary>
		/// ItemId is null when the owning record no longer exists, so the receiver still learns the
		/// owner kind but gets no item to open.
		/// </summary>
		private void OnRevealRecord()
		{
			var historyItem = GetSelectedItem();
			if(historyItem != null)
			{
				if(historyItem.Owner != null && historyItem.Owner != 0)
					RevealRecord?.Invoke(this, new RevealRecordEventArgs
					{
						ItemId = CheckIdByOwner(historyItem.Owner.Value, historyItem.OwnerId) ? historyItem.OwnerId : null,
						Owner = historyItem.Owner.Value
					});
			}
		}

		/// <summary>
		/// Deleted records cannot be revealed. With no OwnerId, the owner kind alone is enough to
		/// enable the command.
		/// </summary>
		private bool OnCanRevealRecord()
		{
			var historyItem = GetSelectedItem();

			if(historyItem == null || historyItem.Owner == null || historyItem.Owner == 0)
				return false;

			if(historyItem.CommandType == CommandOperationType.Delete)
				return false;

			if(historyItem.OwnerId != null)
				return CheckIdByOwner(historyItem.Owner.Value, historyItem.OwnerId);

			return true;
		}

		/// <summary>
		/// The entry is hidden in the change log, not erased. HideMacroCommandById does the work,
		/// and cmd is recorded in the boundary only when hiding succeeded. The visible list is
		/// changed only in that case too.
		/// </summary>
		private void OnDeleteEntry()
		{
			HistoryEntryEx selected = HistoryViewModel.SelectedItem;

			var isDeleted = false;
			using(var boundary = new CommandBoundary(GlobalStrings.DeleteHistoryEntryCaption,
				CommandOwner.Unknown, operationType: CommandOperationType.Delete))
			{
				var cmd = new CommandHideChangeLogEntry(selected.ID, true, ChangeLogManager);
				isDeleted = ChangeLogManager.HideMacroCommandById(selected.ID, true);
				if(isDeleted)
					boundary.Add(cmd);
			}
			if(isDeleted)
				HistoryViewModel.HistoryEntries.Remove(selected);
		}

		/// <summary>
		/// Null until a database is opened and when the data service is not a DataManager; most
		/// callers guard with ?. for this reason.
		/// </summary>
		private IDbChangeLogManager ChangeLogManager { get; set; }
		private IDataService DataManager { get; set; }
		public ICommand UnrollChanges { get; set; }
		public ICommand CommandDeleteEntry { get; set; }
		public ICommand CommandRevealRecord { get; set; }
		public ICommand PrintChangeLog { get; set; }
		public ICommand PrintSelectedChangeLog { get; set; }

		public IHistoryListViewModel2 HistoryViewModel
		{
			get { return _historyListView; }
			set
			{
				if(_historyListView != value)
				{
					_historyListView = value;
					RaisePropertyChanged(() => HistoryViewModel);
				}
			}
		}

		public IList<string> SortHistory { get; }

		/// <summary>
		/// Label-to-grouping conversion happens in StringToGroupHistoryEnum; an unrecognised label
		/// gives GroupHistoryEnum.None.
		/// </summary>
		public string SortHistorySelectedItem
		{
			get { return _sortHistorySelectedItem; }
			set
			{
				if(_sortHistorySelectedItem != value)
				{
					_sortHistorySelectedItem = value;

					if(HistoryViewModel != null)
						HistoryViewModel.GroupedByHistory = StringToGroupHistoryEnum(value);

					RaisePropertyChanged(() => SortHistorySelectedItem);
				}
			}
		}

		public IList<string> HistoryRecords { get; }
		/// <summary>
		/// The list is regenerated before the choice is saved to settings, and the constructor
		/// restores it next time.
		/// </summary>
		public string HistoryRecordsSelectedItem
		{
			get { return _historyRecordsSelectedItem; }
			set
			{
				if(_historyRecordsSelectedItem != value)
				{
					_historyRecordsSelectedItem = value;
					GenerateHistory();
					Properties.Settings.Default.ChangeLogHistoryRecordGroup = _historyRecordsSelectedItem;
					RaisePropertyChanged(() => HistoryRecordsSelectedItem);
				}
			}
		}

		public IList<string> HistoryChanges { get; }

		/// <summary>
		/// A label missing from _historyChanges leaves the list's change filter unchanged.
		/// </summary>
		public string HistoryChangesSelectedItem
		{
			get { return _historyChangesSelectedItem; }
			set
			{
				if(_historyChangesSelectedItem != value)
				{
					_historyChangesSelectedItem = value;

					if(HistoryViewModel != null && _historyChanges.TryGetValue(value, out var commandOperationType))
						HistoryViewModel.GroupedByChanges = commandOperationType;

					RaisePropertyChanged(() => HistoryChangesSelectedItem);
				}
			}
		}

		private static GroupHistoryEnum StringToGroupHistoryEnum(string value)
		{
			if(value == GlobalStrings.ByObject)
				return GroupHistoryEnum.ByObject;
			if(value == GlobalStrings.ByDate)
				return GroupHistoryEnum.ByDate;
			return GroupHistoryEnum.None;
		}

		/// <summary>
		/// Each GenerateHistory run cancels the previous one, so overlapping refreshes do not
		/// interleave their entries in the shared list.
		/// </summary>
		private CancellationTokenSource _generateHistoryCts;

		/// <summary>
		/// The list is cleared first, then the lazy query is enumerated on a worker thread. Each
		/// entry is added through ExecuteTask and awaited one at a time, so a cancellation between
		/// items stops the fill. Because the method is async void, all exceptions are caught here.
		/// </summary>
		private async void GenerateHistory(bool clearOnly = false)
		{
			_generateHistoryCts?.Cancel();
			_generateHistoryCts = null;
			try
			{
				HistoryViewModel.HistoryEntries.Clear();
				if(clearOnly)
					return;

				_generateHistoryCts = new CancellationTokenSource();
				var ct = _generateHistoryCts.Token;

				IEnumerable<HistoryEntryEx> history = null;
				if(_historyRecordsSelectedItem == GlobalStrings.AllRecords)
					history = LoadHistoryListFromChangeLog();
				else if(_historyRecordsSelectedItem == GlobalStrings.Person)
					history = LoadHistoryListFromChangeLog(HistoryEntryType.Person);
				else if(_historyRecordsSelectedItem == GlobalStrings.Media)
					history = LoadHistoryListFromChangeLog(HistoryEntryType.Media);
				else if(_historyRecordsSelectedItem == GlobalStrings.Source)
					history = LoadHistoryListFromChangeLog(HistoryEntryType.Citation);

				// history is null when the selected label matches none of the four groups, as
				// during construction.
				if(history == null)
					return;

				if(ct.IsCancellationRequested)
					return;

				// The filtering, conversion and sorting in LoadHistoryListFromChangeLog run here
				// as the foreach enumerates.
				await Task.Run(async () =>
				{
					foreach(var he in history)
					{
						ct.ThrowIfCancellationRequested();
						await ExecuteTask(() =>
						{
							// Checked again because the queued add may run after a newer refresh
							// has cancelled this one and cleared the list.
							ct.ThrowIfCancellationRequested();
							HistoryViewModel.HistoryEntries.Add(he);
						}, ct);
					}
				}, ct);

				if(ct.IsCancellationRequested)
					return;

				Execute(() => { HistoryViewModel.OnHistoryEntriesInitialized(); });
			}
			catch(OperationCanceledException)
			{
				// nothing to do here
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// The type filter comes after Convert because the type is derived from Owner. Results are
		/// ordered by descending ID, newest first, and are empty when no manager is set.
		/// </summary>
		private IEnumerable<HistoryEntryEx> LoadHistoryListFromChangeLog(HistoryEntryType? type = null)
		{
			return ChangeLogManager?
				.ReadMacroCommandsWithoutCommands()
				.Where(item => !item.IsHidden)
				.Select(Convert)
				.Where(x => !type.HasValue || x.Type == type.Value)
				.OrderByDescending(item => item.ID) ?? Enumerable.Empty<HistoryEntryEx>();
		}

		/// <summary>
		/// A null Id becomes 0, which OnCanDeleteEntry treats as not deletable.
		/// </summary>
		private HistoryEntryEx Convert(MacroCommand command)
		{
			return new HistoryEntryEx(
				new HistoryEntry((int) command.Id.GetValueOrDefault(), command.Title, command.Description,
					GetEntryType(command), command.CreateDate), command.Title, this, command.Owner, command.OwnerId, command.Type);
		}

		/// <summary>
		/// Places and relationships count as Person, while sources and repositories fall under
		/// Citation, which the Source filter selects. Other owners, or a null owner, give Other,
		/// which appears only under All records.
		/// </summary>
		private HistoryEntryType GetEntryType(MacroCommand command)
		{
			if(command.Owner != null)
				switch(command.Owner.Value)
				{
					case CommandOwner.Individual:
					case CommandOwner.Place:
					case CommandOwner.Relationship:
						return HistoryEntryType.Person;
					case CommandOwner.Source:
					case CommandOwner.Repository:
					case CommandOwner.Citation:
						return HistoryEntryType.Citation;

					case CommandOwner.Media:
						return HistoryEntryType.Media;
				}


			return HistoryEntryType.Other;
		}

		public void Refresh(bool clearOnly)
		{
			GenerateHistory(clearOnly);
			UpdateCommands();
		}

		/// <summary>
		/// Group container nodes count as no selection, which disables unroll and reveal.
		/// </summary>
		private IHistoryItem GetSelectedItem()
		{
			if(HistoryViewModel?.SelectedItem is IHistoryItemContainer)
				return null;

			return HistoryViewModel?.SelectedItem;
		}

		/// <summary>
		/// Looks the ID up in the collection matching the owner kind. Citation IDs are cast to
		/// SourceID, category trees use a nullable result, and unlisted owners or a null ID return
		/// false.
		/// </summary>
		private bool CheckIdByOwner(CommandOwner owner, int? id)
		{
			if(id == null)
				return false;

			switch(owner)
			{
				case CommandOwner.Individual:
					var person = DataManager.People.Get(id.Value);
					return person != null;
				case CommandOwner.Place:
					var place = DataManager.Places.Get((PlaceID)id.Value);
					return place != null;
				case CommandOwner.Relationship:
					var relationship = DataManager.Relationships.Get((RelationshipID)id.Value);
					return relationship != null;
				case CommandOwner.Repository:
					var repository = DataManager.Repositories.Get((RepositoryID)id.Value);
					return repository != null;
				case CommandOwner.Source:
					var source = DataManager.MasterSources.Get((SourceID)id.Value);
					return source != null;
				case CommandOwner.Citation:
					var citation = DataManager.Citations.Get((SourceID)id.Value);
					return citation != null;
				case CommandOwner.Media:
					var media = DataManager.Media.Get((MediaID)id.Value);
					return media != null;
				case CommandOwner.Task:
					var task = DataManager.Tasks.Get((TaskID)id.Value);
					return task != null;
				case CommandOwner.FactType:
					var factType = DataManager.FactTypes.Get((FactTypeID)id.Value);
					return factType != null;
				case CommandOwner.CategoryTree:
					var categoryTree = DataManager.GetCategoryTypeById(id.Value);
					return categoryTree.HasValue;
			}

			return false;
		}

		/// <summary>
		/// Changes are blocked with no database, or when it is disposed, read-only, or marked
		/// FilePrivitized.
		/// </summary>
		private bool CanDoChanges()
		{
			if(DataManager == null)
				return false;

			return !DataManager.IsDisposed &&
				!DataManager.IsReadOnly &&
				!((DataManager as DataManager)?.Settings?.FilePrivitized == true);
		}

		/// <summary>
		/// The work is queued through ExecuteTask. RaisePropertyChanged with an empty name signals
		/// that every property changed.
		/// </summary>
		public void UpdateCommands()
		{
			_ = this.ExecuteTask(() =>
			{
				(UnrollChanges as RelayCommand)?.RaiseCanExecuteChanged();
				(CommandDeleteEntry as RelayCommand)?.RaiseCanExecuteChanged();
				(CommandRevealRecord as RelayCommand)?.RaiseCanExecuteChanged();
				(PrintChangeLog as RelayCommand)?.RaiseCanExecuteChanged();

				RaisePropertyChanged(string.Empty);
				HistoryViewModel.Refresh();
			});
		}

		/// <summary>
		/// A missing manager gives false, as in the next method.
		/// </summary>
		public bool MacroCommandHasDetailedCommands(long macroCommandId)
		{
			return ChangeLogManager?.MacroCommandHasDetailedCommands(macroCommandId) == true;
		}

		public bool MacroCommandHasAtLeastTwoDetailedCommands(long macroCommandId)
		{
			return ChangeLogManager?.MacroCommandHasAtLeastTwoDetailedCommands(macroCommandId) == true;
		}

		/// <summary>
		/// singleMicroCommandId is set to null whenever false comes from a missing manager.
		/// </summary>
		public bool MacroCommandHasDetailedCommands(long macroCommandId, out long? singleMicroCommandId)
		{
			if(ChangeLogManager == null)
			{
				singleMicroCommandId = null;
				return false;
			}

			return ChangeLogManager.MacroCommandHasDetailedCommands(macroCommandId, out singleMicroCommandId);
		}

		public CommandInfo GetDetailedCommandInfo(long microCommandId)
		{
			return ChangeLogManager?.GetDetailedCommandInfo(microCommandId);
		}

		public IList<long> GetDetailedCommandIdentifiersByMacroCommandId(long macroCommandId, CancellationToken ct)
		{
			return ChangeLogManager?.GetDetailedCommandIdentifiersByMacroCommandId(macroCommandId, ct);
		}

		/// <summary>
		/// Matches the argument against loaded entry IDs. Non-positive values, or IDs not in the
		/// list, do nothing.
		/// </summary>
		public void ShowDetailedReportForMacroCommand(long microCommandId)
		{
			if(microCommandId > 0L)
			{
				HistoryEntryEx historyItem = HistoryViewModel.HistoryEntries
					.FirstOrDefault(he => he.ID == microCommandId);

				if(historyItem != null)
				{
					ShowChangeLogPrintPreview(PublishChangeLogReportType.DetailedChangeLog, new[] { historyItem });
				}
			}
		}

		/// <summary>
		/// Both strings pass through the same node formatter, so the comparison is on rendered
		/// text. A null input or a missing description gives false.
		/// </summary>
		public bool IsDetailedCommandDescriptionEqualTo(long microCommandId, string nodeFormatStringToCompare)
		{
			if(nodeFormatStringToCompare == null)
				return false;

			string formattedValueToCompare = CommandDescription.FormatInfo.CommandNodeFormatInfo.Default.Format(null, nodeFormatStringToCompare, null);

			CommandInfo detailedInfo = GetDetailedCommandInfo(microCommandId);
			if(detailedInfo?.Description == null)
				return false;

			string formattedMicroCommand = CommandDescription.FormatInfo.CommandNodeFormatInfo.Default.Format(null, detailedInfo.Description, null);

			return formattedValueToCompare == formattedMicroCommand;
		}

		/// <summary>
		/// Runs the synchronous lookup on the thread pool. With no manager, the task's result is
		/// null.
		/// </summary>
		public Task<IList<long>> GetDetailedMicroCommandIdentifiersAsync(long macroCommandId, CancellationToken ct)
		{
			return Task.Run(() => GetDetailedCommandIdentifiersByMacroCommandId(macroCommandId, ct), ct);
		}
	}
}
