/*
 * Keeps the "apply filter" toggle, the filter button caption and the save command in step with
 * whichever saved filter is selected for a people list. The constructor subscribes to the
 * saved-lists view model's selection, collection and command events. It reacts by refreshing
 * dynamic filters through the data service, switching the presenter between filtered and index
 * display, and re-evaluating SaveCommand. The filter and save commands open the presenter's filter
 * dialog or a save/edit window, then write the result back through the presenter's Filter and the
 * saved-lists model. The presenter's Filter is shared state: the filter dialogs set it and saving
 * reads it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using FTM.Shared;
using FTM.Shared.ViewModels;
using MyFamily.Shared;
using System.Collections.Specialized;
using MyFamily.Shared.Interfaces;
using FTM.Shared.Services;
using FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView;
using System.Diagnostics;
using FTM.Shared.Helpers;
using FTM.UI.Common.CustomMessageBoxes;
using MessageBoxService = FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common.PeopleCollection
{
    internal class FiltersVM : ViewModelBase
    {
        /// <summary>
        /// Both events start with an empty handler, so raising them with no outside subscriber does
        /// nothing.
        /// </summary>
        public event Action<EventArgs<FilterItem>> SelectedItemChanged = (args) => { };
        public event Action ManageFiltersBeforeExecute = () => {};

        public FiltersVM(PeopleCollectionListViewPresenter p, IDataService dm, IMessageBoxService messageBoxService)
        {
            _dataManager = dm;
            _messageBoxService = messageBoxService;
            _presenter = p;

            // The saved-lists model shares this object's data service and presenter, and its
            // events drive most of the state changes here.
            _savedListsVm = new SavedListsVM(dm, p, true);
            _savedListsVm.SelectedItemChanged += _savedListsVm_SelectedItemChanged;
            _savedListsVm.Filters.CollectionChanged += Filters_CollectionChanged;
            _savedListsVm.ManageFiltersBeforeExecute += _savedListsVm_ManageFiltersBeforeExecute;
            _savedListsVm.CreateNewFilter += _savedListsVm_CreateNewFilter;
            _savedListsVm.EditFilter += _savedListsVm_EditFilter;
        }

        /// <summary>
        /// Is false when there is no saved-lists model, no selection, or the "no filter" item is
        /// selected, because the ?? true makes a missing selection count as the no-filter item.
        /// </summary>
        bool IsSelectedRealDataFilter => !(_savedListsVm?.SelectedFilter?.IsNoFilterItem ?? true);

        void Filters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_savedListsVm == null)
            {
                return;
            }

            // When the last filter is removed or the selection is not real data, the selection is
            // cleared and filtering is switched off, and the ApplyFilter setter returns the
            // presenter to index display.
            if (!(_savedListsVm?.HasFilters ?? false) || !IsSelectedRealDataFilter)
            {
                _savedListsVm.UpdateSelectedFilter(null);
                this.ApplyFilter = this.ApplyFilterEnabled = false;
                SaveCommand.RaiseCanExecuteChanged();
            }
            // The caption depends on the selected filter, so it is re-raised even when nothing
            // else changed.
            RaisePropertyChanged("FilterButtonText");
        }

        void _savedListsVm_SelectedItemChanged(EventArgs<FilterItem> obj)
        {
            // Listeners outside this class are told about the new selection before the filter
            // state here is recomputed.
            SelectedItemChanged?.Invoke(obj);
            if (IsSelectedRealDataFilter)
            {
                // The filtered people are read before the dynamic refresh, so filtering is enabled
                // only if a list existed before the refresh.
                var appliedFilteredList = _savedListsVm.SelectedFilteredPeople;
                RefreshAndUpdateCurrentDynamicFilter();
                // Turning ApplyFilter on from off runs the setter, which refreshes the current
                // dynamic filter a second time.
                this.ApplyFilter = this.ApplyFilterEnabled = appliedFilteredList != null;
            }
            else
            {
                this.ApplyFilter = this.ApplyFilterEnabled = false;
            }
            SaveCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged("FilterButtonText");
        }

        void _savedListsVm_ManageFiltersBeforeExecute()
        {
            ManageFiltersBeforeExecute?.Invoke();
        }

        void RefreshAndUpdateCurrentDynamicFilter()
        {
            var groupId = _savedListsVm?.SelectedFilter?.FilterGroupId;
            // A null id compares as false, so only saved filters with a positive id are refreshed.
            // Ids of 0 and -1, as given to unsaved filters below, are skipped.
            if (groupId > 0)
            {
                RefreshAndUpdateDynamicFilter(_savedListsVm.SelectedFilter);
            }
        }

        void RefreshAndUpdateDynamicFilter(FilterItem item)
        {
            if (item != null)
            {
                var groupId = item.FilterGroupId;
                // This accepts any non-null id. The data is refreshed before the presenter is
                // updated, so the presenter receives the refreshed filter.
                if (groupId != null)
                {
                    _dataManager.RefreshDynamicFilter((int)groupId);
                    Presenter.UpdateFilter(item);
                }
            }
        }

        /// <summary>
        /// SaveCommandExecuteCheckRefresh passes the newly stored id here. Other callers can leave
        /// the default of -1.
        /// </summary>
        public void RefreshFilters(long filterGroupIdToSelect = -1)
        {
            _savedListsVm.RefreshFilters(filterGroupIdToSelect);
        }

        public SavedListsVM SavedListsDataContext
        {
            get
            {
                return _savedListsVm;
            }
        }

        protected PeopleCollectionListViewPresenter Presenter
        {
            get
            {
                return _presenter;
            }
        }

        public bool ApplyFilter
        {
            get
            {
                return this._applyFilter;
            }
            set
            {
                // Assigning the current value is ignored, so there is no repeated refresh or
                // list-type switch.
                if (_applyFilter == value)
                    return;
                _applyFilter = value;
                if (_applyFilter)
                {
                    RefreshAndUpdateCurrentDynamicFilter();
                }
                Presenter.SetListType(_applyFilter ? PersonListDisplayType.Filter : PersonListDisplayType.Index, false);
                RaisePropertyChanged("ApplyFilter");
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Shows the edit caption only for a real selected filter. A null selection gives null ==
        /// false, which is false, so it falls back to the plain caption.
        /// </summary>
        public string FilterButtonText => _savedListsVm?.SelectedFilter?.IsNoFilterItem == false ? Properties.Resources.EditFilterEllipsis : Properties.Resources.FilterText;

        public bool ApplyFilterEnabled
        {
            get
            {
                return this._applyFilterEnabled;
            }
            // Raises the change on every assignment, even when the value is unchanged.
            private set
            {
                _applyFilterEnabled = value;
                RaisePropertyChanged("ApplyFilterEnabled");
            }
        }

        public bool Privatized
        {
            get
            {
                return _privatized;
            }
            set
            {
                // The local value is stored before the comparison, so the getter reflects it even
                // when the saved-lists model already agrees. SaveCommand is re-evaluated only when
                // that model actually changes.
                _privatized = value;
                if (_savedListsVm.Privatized == value)
                    return;
                _savedListsVm.Privatized = value;
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand FilterCommand
        {
            get
            {
                return _filterCommand ?? (_filterCommand = new RelayCommand(FilterCommandExecute));
            }
        }

        private void FilterCommandExecute()
        {
            var useAndOperator = false;
            // When the user wasn't filtering, and had no filter saved/selected. We just bring up the new filter dialog
            if (!ApplyFilter && !IsSelectedRealDataFilter)
            {
                CreateNewFilter(false);
                return;
            }

            // Otherwise if we have a current one selected, edit it. Or if it doesn't have an id, create one on the fly.
            var currentFilter = _savedListsVm?.SelectedFilter;
            if (currentFilter == null)
            {
                // Reuses the presenter's filter only while it is unsaved (id -1). Otherwise a
                // blank filter is built with the default title, no people and id 0.
                currentFilter = _presenter?.Filter?.FilterGroupId == -1 ? _presenter.Filter : null;
                if (currentFilter == null)
                {
                    currentFilter = new FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem(Properties.Resources.DefaultSavedListTitle, new List <int>(), 0);
                }
            }
            
            var filter = currentFilter;
            bool haveFilter, wasCancelled;
            // The filter is passed by ref, so the dialog may replace it. The return value says
            // whether a filter resulted.
            haveFilter = _presenter.FilterPersonList(useAndOperator, ref filter, true, out wasCancelled);

            if (!wasCancelled)
            {
                // Only a filter that already has a stored id is saved again. Unsaved ones live
                // only on the presenter, and the selection is cleared.
                if (filter.FilterGroupId > 0)
                {
                    _savedListsVm.SaveFilterItem(filter, filter.FilteredList, true);
                }
                _presenter.Filter = filter;
                _savedListsVm.UpdateSelectedFilter(filter.FilterGroupId > 0 ? filter : null);

                // ApplyFilter is set after the selection is updated, because its setter refreshes
                // whatever filter is then selected.
                ApplyFilter = this.ApplyFilterEnabled = haveFilter;
                SaveCommand.RaiseCanExecuteChanged();
                Presenter.View.Refresh();
            }
        }
        private void _savedListsVm_CreateNewFilter()
        {
            CreateNewFilter(true);
        }

        /// <summary>
        /// Loops only when a filter was built, a save is wanted and the save was not completed. For
        /// example, if the user builds a filter and cancels the save window, the save returns false
        /// and the filter dialog reopens with the same filter and the "and" operator enabled.
        /// Cancelling the filter dialog ends the loop.
        /// </summary>
        private void CreateNewFilter(bool needSave = false)
        {
            FilterItem newFilter = new FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem(Properties.Resources.DefaultSavedListTitle, new List<int>(), 0);

            bool haveFilter, wasCancelled;
            var isSaved = false;
            var shouldDisableAndOperator = true;
            do
            {
                haveFilter = _presenter.FilterPersonList(shouldDisableAndOperator, ref newFilter, true, out wasCancelled, needSave);

                if (wasCancelled) 
                {
                    return;
                }

                _presenter.Filter = newFilter;
                // The new filter has no stored id yet, so nothing in the saved list is selected.
                _savedListsVm.UpdateSelectedFilter(null);

                shouldDisableAndOperator = haveFilter ? false : true;

                if (haveFilter && needSave)
                {
                    // After a successful save, RefreshFilters selects the new id. ApplyFilter is
                    // not touched on this path.
                    isSaved = SaveCommandExecuteCheckRefresh(true);
                }
                else
                {
                    ApplyFilter = ApplyFilterEnabled = haveFilter;
                    SaveCommand.RaiseCanExecuteChanged();
                    Presenter.View.Refresh();

                    return;
                }

            } while(!isSaved);
        }

        void _savedListsVm_EditFilter(EventArgs<FilterItem> filter)
        {
            EditFilter(filter?.Data);
        }

        void EditFilter(FilterItem filter)
        {
            // A null filter or one without a positive id is ignored, so only stored filters are
            // edited.
            if (filter?.FilterGroupId > 0)
            {
                var useAndOperator = false;
                bool haveFilter, wasCancelled;
                haveFilter = _presenter.FilterPersonList(useAndOperator, ref filter, true, out wasCancelled);

                if (!wasCancelled)
                {
                    // The edited filter is stored even when the dialog reports no resulting
                    // filter.
                    _savedListsVm.SaveFilterItem(filter, filter.FilteredList, true);
                    _presenter.Filter = filter;
                    _savedListsVm.UpdateSelectedFilter(filter);

                    ApplyFilter = ApplyFilterEnabled = haveFilter;
                    SaveCommand.RaiseCanExecuteChanged();
                    Presenter.View.Refresh();
                }
            }
        }

        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand(SaveCommandExecute, SaveCommandCanExecute));
            }
        }

        private void SaveCommandExecute()
        {
            SaveCommandExecuteCheckRefresh();
        }

        /// <summary>
        /// Returns true only when the user finished the save window. Any exception is written to
        /// debug output and reported as false.
        /// </summary>
        public bool SaveCommandExecuteCheckRefresh(bool needRefresh = true)
        {
            var newFilterItem = Presenter?.Filter;
            if (newFilterItem == null)
            {
                return false;
            }
            try
            {
                long filterGroupId; // We will need to sometimes know the ID of the created filter.
                var didSave = SaveCommandExecute2(newFilterItem, out filterGroupId);
                if (didSave)
                {
                    // Gives the presenter's filter the id it was stored under, so it matches the
                    // saved list.
                    Presenter?.Filter.UpdateFilterGroupID(filterGroupId);
                    if (needRefresh)
                    {
                        RefreshFilters(filterGroupId);
                    }
                    SaveCommand.RaiseCanExecuteChanged();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            return false;
        }

        /// <summary>
        /// Works on a copy whose title is suggested from suggestedName and the existing titles, so
        /// the presenter's filter keeps its own title if the user cancels. Returns false with id -1
        /// when there is nothing to save or the window is cancelled.
        /// </summary>
        private bool SaveCommandExecute2(FilterItem filterToSave, out long savedGroupId, string suggestedName = null)
        {
            if (filterToSave != null)
            {
                var filterToSaveCopy = new FilterItem(filterToSave, 
                    SavedListsVM.GetSuggestedTitleForNewFilter(suggestedName, existingTitles: from ff in _savedListsVm.RealDataFilter select ff.FilterTitle));

                var filterSaveDialogViewModel = new FilterSaveEditDialogVM(_dataManager, filterToSaveCopy, (IPeopleFilterSupport)_presenter,
                    () =>
                    {
                        return new FilterItem();
                    });

                var userCompleted = ShowSaveEditDialog(filterSaveDialogViewModel);
                if (userCompleted && filterSaveDialogViewModel.SelectedFilter != null)
                {
                    var newFilterTitle = filterSaveDialogViewModel.SelectedFilter.FilterTitle;

                    // Titles are compared with ==, which is exact and case-sensitive.
                    var alreadyExisted = _savedListsVm.RealDataFilter.Any(f => f.FilterTitle == newFilterTitle);
                    if (alreadyExisted)
                    {
                        var overwrite = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.Overwrite);
                        var buttons = new[] { overwrite, MessageBoxPredefinedButtonInfoFactory.CreateCancel() };
                        var dialogResult = CustomMessageBoxHelper.CreateStandardDialog(_messageBoxService,
                            GlobalStrings.WindowTitleBlank, GlobalStrings.OverwriteSmartFilterMessageText,
                            string.Format(GlobalStrings.OverwriteSmartFilterDetailsText, newFilterTitle),
                            MessageBoxService.Image.Warning, buttons, overwrite).ShowDialog();

                        // The dialog result is the index of the clicked button, so it is compared
                        // with the position of the Overwrite button in the array.
                        var overwriteIndex = buttons.FindIndex(x => x == overwrite);
                        if (dialogResult == overwriteIndex)
                        {
                            // Overwrite existing one
                            var firstExisting = _savedListsVm.RealDataFilter.FirstOrDefault(f => f.FilterTitle == newFilterTitle);
                            _savedListsVm.OverwriteFilterWith(firstExisting, filterSaveDialogViewModel.SelectedFilter);
                            // Don't need to call saveFilterItem.
                            // Need this so after filterCommand, the saved list will point to the filter
                            savedGroupId = firstExisting.FilterGroupId;
                        }
                        else
                        {
                            // Recursive call with no confirm dialog, have user retype name
                            return SaveCommandExecute2(filterToSaveCopy, out savedGroupId, newFilterTitle);
                        }
                    }
                    else
                    {
                        // A new title is stored as a new filter, and the returned id is passed
                        // back to the caller.
                        savedGroupId = _savedListsVm.SaveFilterItem(filterSaveDialogViewModel.SelectedFilter, null, false);
                    }
                    return true;
                }
            }

            savedGroupId = -1;
            return false;
        }

        /// <summary>
        /// Enabled only when not privatized, filtering is on, and the selection is missing or has
        /// an id of 0 or less. For example, an applied filter with id 5 gives false, while one with
        /// id -1 gives true.
        /// </summary>
        private bool SaveCommandCanExecute()
        {
            if (Privatized)
                return false;

            if (ApplyFilter)
            {
                if (_savedListsVm.SelectedFilter == null)
                    return true;
                if ((_savedListsVm.SelectedFilter?.FilterGroupId ?? 0) <= 0)
                    return true;
            }
            return false;
        }

        bool ShowSaveEditDialog(FilterSaveEditDialogVM dialogViewModel)
        {
            Window filterSaveDialog;
            // DisplayEditView picks the edit window over the plain save window. Both share the
            // same view model.
            if (!dialogViewModel.DisplayEditView)
            {
                filterSaveDialog = new FilterSaveDialog();
            }
            else
            {
                filterSaveDialog = new FilterEditDialog();
            }

            filterSaveDialog.DataContext = dialogViewModel;
            var wih = new System.Windows.Interop.WindowInteropHelper(filterSaveDialog);
            // The first open Windows Forms form becomes the owner of the WPF window, so at least
            // one form must be open.
            wih.Owner = System.Windows.Forms.Application.OpenForms[0].Handle;
            // ShowDialog returns a nullable bool, and only an explicit true counts as completed.
            return filterSaveDialog.ShowDialog() == true;
        }

        #region Member Variables

        readonly IDataService _dataManager;
        private readonly IMessageBoxService _messageBoxService;
        readonly PeopleCollectionListViewPresenter _presenter;
        /// <summary>
        /// Created in the constructor and subscribed to there. Most state here follows its
        /// selection and filter collection.
        /// </summary>
        readonly SavedListsVM _savedListsVm;

        bool _applyFilter;
        bool _applyFilterEnabled;
        bool _privatized;

        /// <summary>
        /// Both commands are created on first access by their properties.
        /// </summary>
        RelayCommand _filterCommand;
        RelayCommand _saveCommand;
        #endregion
    }
}
