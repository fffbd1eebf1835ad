/*
 * Keeps the list of saved people filters behind a filter combo box, loaded from the data service's
 * dynamic filters of type Filter, with an optional "no filter" placeholder at its head.
 * InitializeFilters either rebuilds the observable Filters collection or reconciles it in place
 * against _filtersIndex, which is keyed by group id, and then restores or sets the selection.
 * Selection changes go through SelectedFilter and UpdateSelectedFilter, which raise property
 * notifications and re-query both commands' CanExecute. The manage command shows a modal dialog,
 * commits changed and deleted filters through SaveChanges while refreshes are blocked, and then
 * reloads. SaveFilterItem and OverwriteFilterWith persist single filters, and
 * GetSuggestedTitleForNewFilter makes titles unique by appending " (n)".
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.DynamicFilters;
using FTM.Data.DB;
using FTM.Data.NextDB.Commands;
using FTM.Data.NextDB.Managers;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.ViewModels;
using FTM.UI.Common.PeopleCollection.Views;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;

#endregion

namespace FTM.UI.Common.PeopleCollection
{
    public class SavedListsVM : ViewModelBase
    {
		#region Variables

        /// <summary>
        /// Reentrancy guard. While it is set, RefreshFilters returns at once, so reloads requested
        /// during InitializeFilters or SaveChanges are dropped.
        /// </summary>
        private bool _disableRefresh;
        private readonly IDataService _dataManager;
        private readonly IPeopleFilterSupport _peopleFilterSupport;
        /// <summary>
        /// Static, so one lazily created placeholder instance is shared by every SavedListsVM.
        /// </summary>
        private static FilterItem _noFilterItem;
        private bool _displayFilterComboBox;
        /// <summary>
        /// Holds null rather than the placeholder when "no filter" is chosen, because the
        /// SelectedFilter setter maps the placeholder to null.
        /// </summary>
        private FilterItem _selectedFilter;
	    private bool _privatized;

		#endregion

		#region Events

        /// <summary>
        /// Events start with empty delegates so they can be invoked without null checks.
        /// </summary>
        public event Action<EventArgs<FilterItem>> SelectedItemChanged = delegate { };
        public event Action ManageFiltersBeforeExecute = delegate { };
        public event Action CreateNewFilter = delegate { };
        public event Action<EventArgs<FilterItem>> EditFilter = delegate { };

		#endregion

		#region Constructors

        /// <summary>
        /// Filters are loaded here in full-rebuild mode, so the data service must already answer
        /// GetDynamicFilters when the view model is constructed.
        /// </summary>
        public SavedListsVM(IDataService dataService, IPeopleFilterSupport peopleFilterSupport, bool noFilterItemExpected = true)
        {
            _dataManager = dataService;
            _peopleFilterSupport = peopleFilterSupport;
            NoFilterItemExpected = noFilterItemExpected;
            InitializeFilters(false);
        }

		#endregion

		#region Publik methods

        /// <summary>
        /// A negative id keeps the current selection, re-resolved by group id. A non-negative id
        /// selects that filter, or clears the selection if no filter with that id is loaded. The
        /// finally block resets the guard to false.
        /// </summary>
        public void RefreshFilters(long filterGroupIdToSelect = -1)
        {
            if (_disableRefresh) return;
            try
            {
                _disableRefresh = true;
                InitializeFilters(true, filterGroupIdToSelect);
            }
            finally
            {
                _disableRefresh = false;
            }
        }

		#endregion

		#region Properties

        public bool NoFilterItemExpected { get; private set; } = true;
        /// <summary>
        /// Maps each loaded group id to the FilterItem instance held in Filters. InitializeFilters
        /// keeps it in step with that collection.
        /// </summary>
        private readonly Dictionary<long, FilterItem> _filtersIndex = new Dictionary<long, FilterItem>();
        private readonly Dictionary<long, FilterItem> _dynamicFiltersIndex = new Dictionary<long, FilterItem>();

        private ObservableCollection<FilterItem> _filters = new ObservableCollection<FilterItem>();
        public ObservableCollection<FilterItem> Filters
        {
            get { return _filters; }
        }

        private static FilterItem NoFilterItem
        {
            get
            {
                if (_noFilterItem == null)
                    _noFilterItem = new FilterItem
                    {
                        FilterTitle = Properties.Resources.NoFilterTitle,
                        IsNoFilterItem = true
                    };
                return _noFilterItem;
            }
        }

        /// <summary>
        /// Filters out the placeholder lazily, so each enumeration reflects the collection's
        /// contents at that moment.
        /// </summary>
        public IEnumerable<FilterItem> RealDataFilter => _filters.Where(ff => !ff.IsNoFilterItem);

        /// <summary>
        /// True only when at least one entry besides the placeholder exists.
        /// </summary>
        public bool HasFilters => _filters?.Any(filterItem => !filterItem.IsNoFilterItem) == true;

        public bool DisplayFilterComboBox
        {
            get
            {
                return _displayFilterComboBox;
            }
            set
            {
                _displayFilterComboBox = value;
                RaisePropertyChanged(nameof(DisplayFilterComboBox));
            }
        }

        public FilterItem SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                var newValue = value;
                // Choosing the placeholder row is treated as choosing no filter at all.
                if (newValue?.IsNoFilterItem == true)
                    newValue = null;
                if (_selectedFilter == newValue)
                    return;
                UpdateSelectedFilter(newValue);

                // Raised only after the stored value and notifications are updated, and never when
                // the new value equals the current one.
                SelectedItemChanged(new EventArgs<FilterItem>(SelectedFilter));
            }
        }

        /// <summary>
        /// Sets the selection without raising SelectedItemChanged. InitializeFilters uses it to
        /// point the selection at the refreshed instance quietly. It also re-evaluates CanExecute
        /// on both commands, because each depends on the selection or on HasFilters.
        /// </summary>
        public void UpdateSelectedFilter(FilterItem newValue)
        {
            _selectedFilter = newValue;
            RaisePropertyChanged(nameof(SelectedFilter));
            RaisePropertyChanged(nameof(CanEditSelectedFilter));
            RaisePropertyChanged(nameof(HasFilters));
            EditSelectedFiltersCommand.RaiseCanExecuteChanged();
            ManageFiltersCommand.RaiseCanExecuteChanged();
        }

	    /// <summary>
	    /// When set, ManageFiltersCommand becomes unavailable through its CanExecute.
	    /// </summary>
	    public bool Privatized
	    {
		    get { return _privatized; }
		    set
		    {
			    if (_privatized == value)
				    return;
			    _privatized = value;
			    RaisePropertyChanged(nameof(Privatized));
                ManageFiltersCommand.RaiseCanExecuteChanged();
		    }
	    }

        #endregion

		#region Internal properties

		/// <summary>
		/// Null when nothing is selected. Otherwise the data service is queried on every access,
		/// with the group id narrowed to int.
		/// </summary>
		internal IList<long> SelectedFilteredPeople => SelectedFilter == null ? null : _dataManager.GetDynamicFilterPersons((int)SelectedFilter.FilterGroupId).ToList();

		#endregion

		#region Private methods

        /// <summary>
        /// With update false, Filters and the index are cleared and rebuilt. With update true,
        /// existing entries are updated in place so that held references stay valid. hs starts as
        /// the set of known ids, and each id still returned is removed from it; the ids left over
        /// are dropped. Example: index {3,5} and data {5,7}: filter 5 is updated, 7 is appended, hs
        /// ends as {3}, and filter 3 is removed.
        /// </summary>
        private void InitializeFilters(bool update, long filterGroupIdToSelect = -1)
        {
            var filterItems = _dataManager.GetDynamicFilters().Where(f => f.Type == GroupType.Filter);
		    if (!update)
		    {
			    ResetFilters();
			    _filtersIndex.Clear();
		    }

	        var hs = new HashSet<long>(_filtersIndex.Keys);

	        foreach (var dynamicFilterItem in filterItems)
            {
                if (dynamicFilterItem.Type != GroupType.Filter)
                    continue;

                if (update && _filtersIndex.ContainsKey(dynamicFilterItem.GroupID))
                {
	                hs.Remove(dynamicFilterItem.GroupID);
	                _filtersIndex[dynamicFilterItem.GroupID].Update(dynamicFilterItem);
                    _filtersIndex[dynamicFilterItem.GroupID].RefreshFilterItemsFromDataService(_dataManager);
                }
                else
                {
                    FilterItem filterItem = new FilterItem(dynamicFilterItem);
                    filterItem.RefreshFilterItemsFromDataService(_dataManager);

                    // The placeholder is inserted only just before the first real filter is added
                    // to an empty collection.
                    if (NoFilterItemExpected && Filters.Count == 0)
                        Filters.Add(NoFilterItem);

                    Filters.Add(filterItem);
                    _filtersIndex[dynamicFilterItem.GroupID] = filterItem;
                }
            }

	        if (update)
	        {
		        foreach (var l in hs)
		        {
			        Filters.Remove(_filtersIndex[l]);
			        _filtersIndex.Remove(l);
		        }

		        // If only one entry remains after removals, the placeholder is removed. If that
		        // entry is a real filter, Remove finds nothing and does nothing.
		        if (NoFilterItemExpected && Filters.Count == 1)
		        {
			        Filters.Remove(NoFilterItem);
		        }
	        }

            // An explicit id goes through the SelectedFilter setter, so SelectedItemChanged fires
            // when the selection actually changes.
            if (filterGroupIdToSelect >= 0)
            {
                SelectedFilter = _filtersIndex.ContainsKey(filterGroupIdToSelect) ? _filtersIndex[filterGroupIdToSelect] : null;
            }
            else
            {
                //Find the current real filter and pass it to the UpdateSelectedFilter()
                FilterItem filterItemToSelect = null;
                // The old instance may have been replaced or removed, so it is looked up again by
                // id. A vanished filter leaves the selection null without raising
                // SelectedItemChanged.
                if (SelectedFilter != null)
                {
                    long filterItemToSelectId = SelectedFilter.FilterGroupId;
                    filterItemToSelect = _filtersIndex.ContainsKey(filterItemToSelectId) ? _filtersIndex[filterItemToSelectId] : null;
                }
                UpdateSelectedFilter(filterItemToSelect);
            }
        }

        private void ResetFilters()
        {
            Filters.Clear();
        }

        /// <summary>
        /// DisplayEditView decides between the edit and save windows. The WPF dialog is owned by
        /// the first open Windows Forms form, so at least one form must be open. It returns true
        /// only when the dialog result is true.
        /// </summary>
        private bool ShowSaveEditDialog(FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.FilterSaveEditDialogVM dialogViewModel)
        {
            Window savedEditDialog;
            if (dialogViewModel.DisplayEditView)
                savedEditDialog = new FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.FilterEditDialog();
            else
                savedEditDialog = new FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.FilterSaveDialog();

            savedEditDialog.DataContext = dialogViewModel;

            var interopHelper = new System.Windows.Interop.WindowInteropHelper(savedEditDialog);
            interopHelper.Owner = System.Windows.Forms.Application.OpenForms[0].Handle;

            return savedEditDialog.ShowDialog() == true;
        }
		#endregion

		#region Commands

        #region Manage filters command

        private RelayCommand _manageFiltersCommand;
        public RelayCommand ManageFiltersCommand
        {
            get
            {
                return _manageFiltersCommand ?? (_manageFiltersCommand = new RelayCommand(ManageFiltersCommandExecute, ManageFiltersCommandCanExecute));
            }
        }

        /// <summary>
        /// Unavailable while Privatized or when only the placeholder is present.
        /// </summary>
        private bool ManageFiltersCommandCanExecute()
        {
            if (Privatized) return false;
            return HasFilters;
        }

        #endregion

        #region New filters command

        /// <summary>
        /// True only when a selection exists and it is not the placeholder. UpdateSelectedFilter
        /// can store the placeholder directly, which is why the placeholder is checked here.
        /// </summary>
        public bool CanEditSelectedFilter => !(_selectedFilter?.IsNoFilterItem ?? true);

        private RelayCommand _newFiltersCommand;
        public RelayCommand NewFiltersCommand => _newFiltersCommand ?? (_newFiltersCommand = new RelayCommand(NewFiltersCommandExecute));

        private void NewFiltersCommandExecute()
        {
            CreateNewFilter();
        }

        #endregion

        #region Edit selected filter command

        private RelayCommand _editSelectedFiltersCommand;
        public RelayCommand EditSelectedFiltersCommand => _editSelectedFiltersCommand ?? (_editSelectedFiltersCommand = new RelayCommand(EditSelectedFiltersCommandExecute, EditSelectedFiltersCommandCanExecute));

        private bool EditSelectedFiltersCommandCanExecute() => !(_selectedFilter?.IsNoFilterItem ?? true);

        private void EditSelectedFiltersCommandExecute()
        {
            // Repeats the CanExecute test so that a direct Execute call does nothing without a
            // real selection.
            if (_selectedFilter?.IsNoFilterItem == false)
                EditFilter(new EventArgs<FilterItem>(_selectedFilter));
        }

        #endregion

        //Method to clear any remaining dynamic filter together with its respective items.
        private bool RemoveDynamicFilter(FilterItem filter)
        {
            // Clear dynamic filter
            var filtersManager = (_dataManager as DataManager)?.NextDB.DbDynamicFilterManager;
            // Returns false when the data service is not a DataManager, when no record exists for
            // the group id, or when RemoveObject reports failure.
            if (filtersManager == null) return false;
            var dynamicFilter = filtersManager.Get((int)filter.FilterGroupId);
            return dynamicFilter != null && filtersManager.RemoveObject(dynamicFilter);
        }

        /// <summary>
        /// The dialog receives only real filters. On OK with changes, changed filters and stored
        /// deleted filters (group id not 0) are committed and then reloaded. Cancel also reloads.
        /// OK without changes does nothing further. Any exception is swallowed.
        /// </summary>
        private void ManageFiltersCommandExecute()
        {
            DisplayFilterComboBox = false;
            ManageFiltersBeforeExecute.Invoke();

            try
            {
                var vm = new FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.FilterSaveEditDialogVM(_dataManager, RealDataFilter, _peopleFilterSupport, () => new FilterItem());

                if (ShowSaveEditDialog(vm))
                {
                    if (vm.HasChanges)
                    {
                        // The previous value is restored afterwards rather than false, so an outer
                        // guard stays in force. RefreshFilters runs only after the restore, since
                        // it would be skipped while the guard is set.
                        var disabled = _disableRefresh;
                        _disableRefresh = true;
                        try
                        {
                            // commit changes to DB
                            SaveChanges(vm.Filters.Where(x => x.Changed).ToList(), vm.DeletedFilters.Where(filterItem => filterItem.FilterGroupId != 0).ToList());
                        }
                        finally
                        {
                            _disableRefresh = disabled;    
                        }

                        // refresh list from DB
                        RefreshFilters();
                    }
                }
                else
                {
                    RefreshFilters();
                }
            }
            catch (Exception)
            {
            }
        }

		#region Private methods

        /// <summary>
        /// Replaces the target's items with the source's items and saves the target within a
        /// CommandManageDynamicFilter scope. Invalidation is registered both before and after the
        /// save when the filter manager is available, in the same order SaveChanges uses.
        /// </summary>
        public void OverwriteFilterWith(FilterItem targetFilter, FilterItem srcFilter)
        {
            targetFilter.RemoveAllItems();
            foreach (var item in srcFilter.Items)
                targetFilter.AddItem(item);

            var filtersManager = (_dataManager as DataManager)?.NextDB.DbDynamicFilterManager;
            using (var _ = DynamicFilterCommandCreator.Create<CommandManageDynamicFilter>(new List<IFilterItem> { targetFilter }))
            {
                //create the command to catch the dynamic filter changes by the DbDynamicFilterManager
                if (filtersManager != null)
                    CommandInvalidateDynamicFilter.RegisterCommand(filtersManager, (int)targetFilter.FilterGroupId);

                //save the new set of items
                targetFilter.Save(_dataManager);

                //update the current filter set
                if (filtersManager != null)
                    CommandInvalidateDynamicFilter.RegisterCommand(filtersManager, (int)targetFilter.FilterGroupId);
            }
        }

        /// <summary>
        /// Changed and deleted items together define the command scope. Modified filters are saved
        /// with invalidation registered before and after each save. Deleted filters are removed
        /// only if their group id is positive and a record is found. A deleted item that appears
        /// among the changes is saved first and then removed.
        /// </summary>
        private void SaveChanges(ICollection<FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem> changedItems, ICollection<FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem> deletedItems)
        {
            //NOTE: the selecting by Union() will eliminate duplicates (modified and deleted items)

            var selectedFilters = changedItems.Union(deletedItems).OfType<IFilterItem>().Distinct();
            var filtersManager = (_dataManager as DataManager)?.NextDB.DbDynamicFilterManager;

            using (var _ = DynamicFilterCommandCreator.Create<CommandManageDynamicFilter>(selectedFilters))
            {
                //modified filters
                foreach (var modifiedItem in changedItems)
                {
                    //create the command to catch the dynamic filter changes by the DbDynamicFilterManager
                    if (filtersManager != null)
                        CommandInvalidateDynamicFilter.RegisterCommand(filtersManager, (int)modifiedItem.FilterGroupId);

                    //save the new set of items
                    modifiedItem.Save(_dataManager);

                    //update the current filter set
                    if (filtersManager != null)
                        CommandInvalidateDynamicFilter.RegisterCommand(filtersManager, (int)modifiedItem.FilterGroupId);
                }

                //deleted filters
                var groupsToRemove = deletedItems.Where(item => item.FilterGroupId > 0).Select(item => item.FilterGroupId);
                foreach (var groupId in groupsToRemove)
                {
                    // A Refine filter pointing at a group being deleted is cleared before its
                    // record is removed.
                    if (_peopleFilterSupport?.Refine?.FilterGroupId == groupId)
                        _peopleFilterSupport.Refine = null;

                    //remove dynamic filter records
                    var dynamicFilter = filtersManager?.Get((int)groupId);
                    if (dynamicFilter != null)
                    {
                        //create the command to catch the dynamic filter changes by the DbDynamicFilterManager
                        CommandInvalidateDynamicFilter.RegisterCommand(filtersManager, (int)groupId);

                        //save the new set of items
                        filtersManager.RemoveObject(dynamicFilter);
                    }
                }
            }
        }

	    /// <summary>
	    /// Works in three modes inside a CommandSaveDynamicFilter scope. updateOnly saves f and
	    /// returns its group id. A non-null filterPersons creates a custom group from those person
	    /// ids with f's colour and a unique title, and returns the id of that group; f is not
	    /// saved. Otherwise f is created under a unique title and its new group id is returned. A
	    /// null f throws.
	    /// </summary>
	    internal long SaveFilterItem(FilterItem f, IEnumerable<int> filterPersons, bool updateOnly = false)
	    {
            if (f == null) throw new ArgumentNullException("Can't save null filter");

            var filtersManager = (_dataManager as DataManager)?.NextDB.DbDynamicFilterManager;
            using (var _ = DynamicFilterCommandCreator.Create<CommandSaveDynamicFilter>(new List<IFilterItem> { (IFilterItem)f }))
            {
                // Save the filter
                if (updateOnly)
                {
                    // Just update
                    f.Save(_dataManager);
                    return f.FilterGroupId;
                }
                if (filterPersons != null)
                {
                    //generate the custom filter group
                    return _dataManager.DynamicFilter.SaveCustomGroup(
                        filterPersons.Select(l => (long)l).ToList(),
                        ColorCodingUtil.GetSingleColorNullableValue(f.FilterColor),
                        GetSuggestedTitleForNewFilter(f.FilterTitle, RealDataFilter.Select(ff => ff.FilterTitle)));
                }

                //save a new filter
                f.CreateAndSaveFilterWithName(_dataManager, GetSuggestedTitleForNewFilter(f.FilterTitle, RealDataFilter.Select(ff => ff.FilterTitle)));

                //update the current filter set (individuals in the filter)
                if (filtersManager != null)
                    CommandInvalidateDynamicFilter.RegisterCommand(filtersManager, (int)f.FilterGroupId);

	            return f.FilterGroupId;
            }
        }

        /// <summary>
        /// A null or empty title falls back to the default resource title. While the title is
        /// taken, a trailing " (n)" is stripped and numbering continues from n+1. Example: with
        /// "Smiths" and "Smiths (1)" existing, "Smiths" becomes "Smiths (1)", which is taken, so it
        /// becomes "Smiths (2)". Comparison is case-sensitive.
        /// </summary>
        public static string GetSuggestedTitleForNewFilter(string suggestedTitle, IEnumerable<string> existingTitles)
        {
            var filterTitle = string.IsNullOrEmpty(suggestedTitle) ? Properties.Resources.DefaultSavedListTitle : suggestedTitle;

            var titlesSet = new HashSet<string>(existingTitles);
            int titleMaxId = 0;

            while(titlesSet.Contains(filterTitle))
            {
                try
                {
                    var match = Regex.Match(filterTitle, @"(.+) \((\d+)\)");
                    if (match.Success)
                    {
                        filterTitle = match.Groups[1].Value;
                        titleMaxId = int.Parse(match.Groups[2].Value);
                    }
                }
                catch { }
                filterTitle = string.Format("{0:S} ({1:D})", filterTitle, ++titleMaxId);
            }

            return filterTitle;
        }

		#endregion

		#endregion
    }
}
