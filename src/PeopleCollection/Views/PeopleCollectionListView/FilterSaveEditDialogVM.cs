/*
 * Backs a dialog with two modes. In save mode a single new filter is only selected, and the title
 * reads SaveList. In manage mode every given filter is copied into Filters and the first copy is
 * selected. Commands add, remove, duplicate and edit entries, and removed entries are collected in
 * DeletedFilters for the caller to read after the dialog closes. Change tracking is switched on
 * only at the end of each public constructor, so the initial copies do not count as changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using FTM.Data.DB;
using FTM.Shared;
using FTM.Shared.Interfaces;
using FTM.Shared.ViewModels;
using FTM.UI.Common.Properties;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView
{
	[SmartPart]
	public class FilterSaveEditDialogVM : ViewModelBase
	{
		public const string HelpTopic = "/z_CS_Help/Manage_Lists.htm";

		readonly IDataService _dataService;
		private IPeopleFilterSupport _peopleCollectionListViewPresenter;
		private readonly WorkItem _workItem;
		private readonly Func<FilterItem> _createFilterFunc;
		private bool _hasChanges;
		private bool _displayEditView;
		private ChangedFilterItem _selectedFilter;
		private bool _detailsIsValid;
		private RelayCommand<Window> _addCommand;
		private RelayCommand _removeCommand;
		private RelayCommand _duplicateCommand;
		private RelayCommand<Window> _okCommand;
		private RelayCommand _helpCommand;

		/// <summary>
		/// Uses the injected factory and wraps its result in a ChangedFilterItem unless it already
		/// is one.
		/// </summary>
		ChangedFilterItem CreateFilter()
		{
			var filter = _createFilterFunc();
			return filter as ChangedFilterItem ?? new ChangedFilterItem(filter);
		}

		private readonly ObservableCollection<ChangedFilterItem> _filters = new ObservableCollection<ChangedFilterItem>();

		private readonly List<ChangedFilterItem> _deletedFilters = new List<ChangedFilterItem>();

		/// <summary>
		/// Both public constructors pass the presenter's WorkItem, so a null presenter ends in
		/// ArgumentNullException for workItem.
		/// </summary>
		private FilterSaveEditDialogVM(WorkItem workItem, Func<FilterItem> createFilterFunc)
		{
			if (workItem == null) throw new ArgumentNullException("workItem");
			if (createFilterFunc == null) throw new ArgumentNullException("createFilterFunc");
			_workItem = workItem;
			_createFilterFunc = createFilterFunc;
			_filters = new ObservableCollection<ChangedFilterItem>();
			_filters.CollectionChanged += Filters_CollectionChanged;
			_deletedFilters = new List<ChangedFilterItem>();
		}

		/// <summary> Constructor for newly created filter to enable saving. </summary>  
		///  <param name="dataService">DB service.</param>
		/// <param name="newItem">New filter to be saved.</param>
		///  <param name="peopleCollectionListViewPresenter">Presenter of People collection list view.</param>
		public FilterSaveEditDialogVM(IDataService dataService, FilterItem newItem, IPeopleFilterSupport peopleCollectionListViewPresenter, Func<FilterItem> createFilterFunc)
			: this(peopleCollectionListViewPresenter != null ? peopleCollectionListViewPresenter.WorkItem : null, createFilterFunc)
		{
			_peopleCollectionListViewPresenter = peopleCollectionListViewPresenter;
			_dataService = dataService;
			_displayEditView = false;
			// In save mode the new filter is selected but not added, so Filters stays empty.
			SelectedFilter = new ChangedFilterItem(newItem, setChanged: false);
			UseChangesTracking = true;
		}

		/// <summary> Constructor for Managing filters. </summary>  
		/// <param name="dataService">DB service.</param>
		/// <param name="filters">IEnumrable of FilterItem objects</param>
		/// <param name="peopleCollectionListViewPresenter">Presenter of People collection list view.</param>
		public FilterSaveEditDialogVM(IDataService dataService,
										IEnumerable<FilterItem> filters,
										IPeopleFilterSupport peopleCollectionListViewPresenter,
										Func<FilterItem> createFilterFunc)
			: this(peopleCollectionListViewPresenter != null ? peopleCollectionListViewPresenter.WorkItem : null, createFilterFunc)
		{
			_dataService = dataService;
			_peopleCollectionListViewPresenter = peopleCollectionListViewPresenter;
			foreach (var filterItem in filters)
			{
				var cloned = new ChangedFilterItem(filterItem, setChanged: false);
				
				// Saved groups (positive id) get their person count from the data service; a null
				// service or a null result gives 0.
				if (filterItem.FilterGroupId > 0)
					cloned.PersonsCount = _dataService?.GetDynamicFilterPersons((int)filterItem.FilterGroupId)?.Count() ?? 0;

				_filters.Add(cloned);
			}

			// Selects the first copy, or null for an empty list, which hides the details panel.
			SelectedFilter = Filters.Any() ? Filters.First() : null;
			_displayEditView = true;
			UseChangesTracking = true;
		}

		#region public properties

		public bool HasChanges
		{
			get => _hasChanges;
			private set
			{
				// Calls made while tracking is off, such as the CollectionChanged raised by the
				// constructor's adds, leave HasChanges false.
				if (!UseChangesTracking) return;
				_hasChanges = value;
			}
		}
		private bool UseChangesTracking { get; set; } = false;

		#endregion

		#region private methods

		private void Filters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			HasChanges = true;
		}

		#endregion

		#region public properties

		public string Title => !_displayEditView ? Properties.Resources.SaveList : Properties.Resources.ManageLists;

		public bool DisplayEditView
		{
			get => _displayEditView;
			set
			{
				_displayEditView = value;
				// Title is derived from this flag, so both notifications are needed.
				RaisePropertyChanged("DisplayEditView");
				RaisePropertyChanged("Title");
			}
		}

		public Visibility SelectedFilterDetailsVisibility => SelectedFilter == null ? Visibility.Hidden : Visibility.Visible;

		public IList<ChangedFilterItem> Filters => _filters;

		public IReadOnlyList<ChangedFilterItem> DeletedFilters => _deletedFilters;

		public ChangedFilterItem SelectedFilter
		{
			get => _selectedFilter;
			set
			{
				if (_selectedFilter == value) return;
				_selectedFilter = value;
				RaisePropertyChanged("SelectedFilter");
				RaisePropertyChanged(nameof(SelectedFilterDetailsVisibility));
				RaisePropertyChanged("FilterTitle");
				// Remove is enabled only while there is a selection, so its command is told to
				// re-query.
				RemoveCommand.RaiseCanExecuteChanged();
			}
		}

		public string FilterTitle
		{
			get => _selectedFilter?.FilterTitle ?? string.Empty;
			set
			{
				if (_selectedFilter == null) return;
				if (_selectedFilter.FilterTitle == value) return;
				// A blank title is refused and the old one kept. Otherwise the title returned by
				// SavedListsVM.GetSuggestedTitleForNewFilter, checked against the other filters'
				// titles, is stored. The notification is raised in both cases so the bound text
				// re-reads the stored value.
				if (ValidateFilterTitle(value, _selectedFilter.FilterGroupId, out string validatedTitle))
				{
					_selectedFilter.FilterTitle = validatedTitle;
				}

				RaisePropertyChanged("FilterTitle");
			}
		}

		public bool DetailsIsValid
		{
			get => _detailsIsValid;
			set
			{
				_detailsIsValid = value;
				RaisePropertyChanged("DetailsIsValid");
				// OK's availability depends on this flag.
				OkCommand.RaiseCanExecuteChanged();
			}
		}

		#endregion

		#region AddCommand

		public RelayCommand<Window> AddCommand => _addCommand ?? (_addCommand = new RelayCommand<Window>(AddCommandExecute));

		private void AddCommandExecute(Window window)
		{
			var filterItem = CreateFilter();
			// A null source makes the suggestion depend only on the current titles.
			filterItem.FilterTitle = GetFilterNewTitle(filter: null);
			var args = new ShowPeopleFilterDialogEventArgs(filterItem);
			// The presenter's filter dialog returns the new filter's list and reports
			// cancellation. The count comes from that list, or 0 when it is null, and the filter
			// is added and selected only if the dialog was not cancelled.
			filterItem.FilteredList = _peopleCollectionListViewPresenter.ShowPeopleFilterDialog(filterItem.FilteredList, filterItem, out bool cancelled, false);
			filterItem.PersonsCount = filterItem.FilteredList?.Count ?? 0;
			if (!cancelled)
			{
				_filters.Add(filterItem);
				SelectedFilter = filterItem;
			}
		}

		#endregion

		#region RemoveCommand

		public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(RemoveCommandExecute, RemoveCommandCanExecute));

		private void RemoveCommandExecute()
		{
			if (!RemoveCommandCanExecute()) return;

			try
			{
				var index = Filters.IndexOf(SelectedFilter);
				RemoveFilter(index);
				// The selection keeps its position or moves to the new last entry. For example,
				// removing index 2 of 3 leaves 2 filters and selects index 1; removing the only
				// filter selects null.
				var newIndex = index < Filters.Count ? index : Filters.Count - 1;
				SelectedFilter = newIndex >= 0 ? Filters[newIndex] : null;
			}
			catch (Exception)
			{
				// ignored
			}

			// OK is re-queried even when the removal threw, because the exception is swallowed
			// above.
			OkCommand.RaiseCanExecuteChanged();
		}

		private void RemoveFilter(int index)
		{
			var filterItem = Filters[index];
			Filters.RemoveAt(index);
			// Removing from Filters raises CollectionChanged, which sets HasChanges, and the
			// removed item is kept for the caller in DeletedFilters.
			_deletedFilters.Add(filterItem);
		}

		private bool RemoveCommandCanExecute()
		{
			return SelectedFilter != null;
		}

		#endregion

		#region DuplicateCommand

		public RelayCommand DuplicateCommand => _duplicateCommand ?? (_duplicateCommand = new RelayCommand(DuplicateCommandExecute, DuplicateCommandCanExecute));

		private void DuplicateCommandExecute()
		{
			if (!DuplicateCommandCanExecute()) return;

			try
			{
				// Clone goes through the copy constructor, so the copy starts with an empty
				// FilteredList.
				var newItem = (ChangedFilterItem)SelectedFilter.Clone();
                // When the copy has no items and the source is a saved group, its items are read
                // back from the data service, one record per returned id.
                if ((newItem.Items?.Count ?? 0) == 0 && SelectedFilter.FilterGroupId > 0)
                {
                    var idsDynamicFilterItems = _dataService.GetAllDynamicFilterItemIds((int)SelectedFilter.FilterGroupId);
                    if (idsDynamicFilterItems != null)
                    {
                        var orderedItems = new List<Tuple<int, DynamicFilterItemVM>>();
                        foreach(var dynamicFilterItemId in idsDynamicFilterItems)
                        {
                            string filterName, valueText;
                            int minValue, maxValue, filterType, flags;

                            _dataService.GetDynamicFilterItem(dynamicFilterItemId, out filterName, out valueText, out minValue,
                                out maxValue, out filterType, out flags, out long tableId, out int itemOrder);

                            orderedItems.Add(Tuple.Create(flags, new DynamicFilterItemVM(_dataService, 0, filterName, valueText,
                                                  minValue, maxValue, filterType == 1, itemOrder, (TableIDMask)tableId, dynamicFilterItemId)));
                        }

                        // Items are added sorted by their flags value, ascending; OrderBy is
                        // stable, so items with equal flags keep the order in which their ids were
                        // returned.
                        foreach(var item in orderedItems.OrderBy(x=> x.Item1).Select(x => x.Item2))
                        {
                            newItem.AddItem(item);
                        }
                    }
                    
                }

				// The copy gets a title suggested from the source title and all current titles.
				newItem.FilterTitle = GetFilterNewTitle(SelectedFilter);
				if ((newItem.FilteredList?.Count ?? 0) == 0)
				{
					// An empty list is recomputed in memory from the copy's items.
					newItem.FilteredList = newItem.RefereshPersonsByFilterInMemory(_dataService);
				}
				Filters.Add(newItem);
				SelectedFilter = newItem;
			}
			catch (Exception)
			{
				// ignored
			}

			OkCommand.RaiseCanExecuteChanged();
		}

		private bool DuplicateCommandCanExecute()
		{
			return SelectedFilter != null;
		}

		private string GetFilterNewTitle(ChangedFilterItem filter)
		{
			return SavedListsVM.GetSuggestedTitleForNewFilter(filter?.FilterTitle, Filters.Select(f => f.FilterTitle));
		}
		#endregion

		#region EditCommand

		public void EditCommandExecute()
		{
			if (_selectedFilter != null && _peopleCollectionListViewPresenter != null)
			{
				FilterItem temp = _selectedFilter;
				// The presenter edits through a ref argument and may hand back a different item;
				// if cancelled, the entry is left as it was.
				_peopleCollectionListViewPresenter.FilterPersonList(false, ref temp, false, out bool cancelled, false);
				if (!cancelled)
				{
					int index = _filters.IndexOf(_selectedFilter);
					// The result is wrapped again with setChanged true so its Changed state
					// carries over. Replacing the slot raises CollectionChanged, which sets
					// HasChanges.
					_filters[index] = new ChangedFilterItem(temp, setChanged: true);
					SelectedFilter = _filters[index];
				}
			}
		}

		public bool EditCommandCanExecute()
		{
			return SelectedFilter != null;
		}

		#endregion

		#region OkCommand

		public RelayCommand<Window> OkCommand => _okCommand ?? (_okCommand = new RelayCommand<Window>(OkCommandExecute, OkCommandCanExecute));

		private void OkCommandExecute(Window window)
		{
			foreach (var fltr in _filters)
			{
				// One Changed filter is enough to set HasChanges; adds, removes and edits have
				// already set it through CollectionChanged.
				if (!fltr.Changed) continue;

				HasChanges = true;
				break;
			}

			// On a window shown with ShowDialog, setting DialogResult closes it and returns true
			// to the caller.
			window.DialogResult = true;
		}

		private bool OkCommandCanExecute(Window window)
		{
			// With no selection there are no details to validate, so OK is allowed.
			return SelectedFilter == null || DetailsIsValid;
		}

		#endregion

		#region HelpCommand

		public RelayCommand HelpCommand => _helpCommand ?? (_helpCommand = new RelayCommand(HelpCommandExecute));

		private void HelpCommandExecute()
		{
			try
			{
				var helpPath = Utils.GetHelpFilePath();
				System.Windows.Forms.HelpNavigator navigationType = System.Windows.Forms.HelpNavigator.Topic;
				// Opens the Manage_Lists topic of the help file; any exception is swallowed.
				HelpUtility.ShowHelp(helpPath, navigationType, HelpTopic);
			}
			catch (Exception)
			{
				// ignored
			}
		}

		#endregion

		private bool ValidateFilterTitle(string title, long id, out string validatedTitle)
		{
			if (!string.IsNullOrWhiteSpace(title))
			{
				try
				{
					// Only filters with a different group id count as taken, so the edited
					// filter's own title does not clash with itself.
					var titles = Filters.Where(ff => ff.FilterGroupId != id).Select(fff => fff.FilterTitle);
					validatedTitle = SavedListsVM.GetSuggestedTitleForNewFilter(title, titles);
					return true;
				}
				catch (Exception)
				{
					// ignored
				}
			}
			// Blank input, or an exception from the suggestion, yields false with an empty title.
			validatedTitle = string.Empty;
        	return false;

		}
	}
}
