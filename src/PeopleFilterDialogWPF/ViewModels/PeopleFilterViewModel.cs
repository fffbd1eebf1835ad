/*
 * Drives the people filter dialog by wrapping an IPeopleFilterModel. The model's reset events
 * rebuild the all-people list, the filtered list and the filter list, and its loading event
 * updates the status text. SetViewWindow must be called so that the window's Loaded event runs
 * StartLoadData, which asks the model to initialise with the default filter name and load its
 * data. Commands pass include, exclude, ancestor, descendant and filter-in/out requests to the
 * model, and several of them set IsFilteredPersonLoading first, which disables most commands until
 * the filtered list arrives. SearchName finds the first match, and Next/Prev step through further
 * matches with wrap-around; Apply reports success through OnResult before closing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using FTM.UI.Common.PeopleFilterDialogWPF.Collections;
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using FTM.UI.Common.PeopleFilterDialogWPF.ViewModels.Interfaces;
using FTM.UI.Common.Properties;

namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels
{
    public class PeopleFilterViewModel : PeopleFilterViewModelBase<IPeopleFilterModel>, IView
    {
        #region Fields
        private Window window;
        /// <summary>
        /// Position in AllPeopleSource of the current search match. A negative value from
        /// GetFirstItem means nothing matched, and Next/Prev move it before each query.
        /// </summary>
        private int _index;
        private VirtualizedCollection<PersonViewModel> _allPeopleSource;
        private VirtualizedCollection<PersonViewModel> _filteredPersonSource;
        private IList<PersonViewModel> selectedPeople;
        private PersonViewModel selectedPerson;
        private PersonViewModel selectedPersonFiltered;
        private string searchName;
        private bool _result;
        private string _filterName;
        private bool _hasFoundItems;
        private bool _isAllPersonLoading;
        private bool _isFilteredPersonLoading;
        private string _modelEventDescription;
        private bool _isBusyRuning;
        #endregion

        /// <summary>
        /// InitCommands runs first because the selection setters and UpdateStateFilterButtons call
        /// RaiseCanExecuteChanged on the command properties, which stay null until it creates them.
        /// </summary>
        public PeopleFilterViewModel(IPeopleFilterModel model)
            : base(model)
        {
            InitCommands();
            MarkText = Resources.MarkTextFilterName;
            // Every list change reaches the view model through these events, so it holds no lists
            // until the model raises them.
            Model.ResetPersonsList += OnResetPeopleList;
            Model.ResetFilteredPersonList += OnResetFilteredPersonList;
            Model.ResetFiltersList += OnResetFiltersList;
            Model.DescriprionLoading += OnDiscriptionLoading;
        }

        #region Set view
        /// <summary>
        /// Data loading waits until the window has loaded, and the model gets the same window
        /// through View.
        /// </summary>
        public void SetViewWindow(Window window)
        {
            this.window = window;
            window.Loaded += (s, a) => { StartLoadData(); };
            if (Model != null)
            {
                Model.View = View;
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// These are expression-bodied, so each read creates a new command, and no CanExecute
        /// predicate is passed for these three.
        /// </summary>
        public DelegateCommand ClosingWindow => new DelegateCommand(WindowClosing);
        public DelegateCommand CommandApply { get; private set; }
        public DelegateCommand CommandCancel => new DelegateCommand(CloseWindow);
        public DelegateCommand CommandHelp => new DelegateCommand(()=> { Model.Help();});
        public DelegateCommand CommandInclude { get; private set;}
        public DelegateCommand CommandIncludeAll { get; private set;}
        public DelegateCommand CommandAncestors { get; private set;}
        public DelegateCommand CommandDescendants { get; private set;}
        public DelegateCommand CommandFilterIn { get; private set;}
        public DelegateCommand CommandExclude { get; private set;}
        public DelegateCommand CommandExcludeAll { get; private set;}
        public DelegateCommand CommandFilterOut { get; private set;}
        public DelegateCommand CommandNext { get; private set; }
        public DelegateCommand CommandPrev { get; private set; }

        public ObservableCollection<FilterViewModel> FiltersSource { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Replacing the list disposes the old one and raises PropertyChanged while the field is
        /// null. The new value is stored without a notification, so OnResetPeopleList raises it
        /// again after assigning.
        /// </summary>
        public VirtualizedCollection<PersonViewModel> AllPeopleSource
        {
            get { return _allPeopleSource; }
            set
            {
                if (_allPeopleSource != null)
                {
                    _allPeopleSource.Dispose();
                    _allPeopleSource = null;
                    RaisePropertyChanged(nameof(AllPeopleSource));
                }
                _allPeopleSource = value;
            }
        }

        /// <summary>
        /// Follows the same dispose-then-replace rule as AllPeopleSource, and
        /// OnResetFilteredPersonList raises the notification after assigning.
        /// </summary>
        public VirtualizedCollection<PersonViewModel> FilteredPersonSource
        {
            get
            {
                return _filteredPersonSource;
            }
            set
            {
                if (_filteredPersonSource != null)
                {
                    _filteredPersonSource.Dispose();
                    _filteredPersonSource = null;
                    RaisePropertyChanged(nameof(FilteredPersonSource));
                }
                _filteredPersonSource = value;
            }
        }

        public IList<PersonViewModel> SelectedPeople
        {
            get { return selectedPeople; }
            set
            {
                selectedPeople = value;
                RaisePropertyChanged(nameof(SelectedPeople));
            }
        }

        /// <summary>
        /// Include, ancestors and descendants act on this person, so their availability is
        /// re-queried on every change.
        /// </summary>
        public PersonViewModel SelectedPerson
        {
            get { return selectedPerson; }
            set
            {
                selectedPerson = value;
                CommandInclude.RaiseCanExecuteChanged();
                CommandAncestors.RaiseCanExecuteChanged();
                CommandDescendants.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Exclude acts on this person from the filtered list.
        /// </summary>
        public PersonViewModel SelectedPersonFiltered
        {
            get { return selectedPersonFiltered; }
            set
            {
                selectedPersonFiltered = value;
                CommandExclude.RaiseCanExecuteChanged();
            }
        }

        public FilterViewModel SelectedFilter { get; set; }

        private bool HasSelectedPersonListFiltered()
        {
            return SelectedPersonFiltered != null && !IsFilteredPersonLoading;
        }

        private bool HasPersonListFiltered()
        {
            return FilteredPersonSource?.Count > 0 && !IsFilteredPersonLoading;
        }

        /// <summary>
        /// Apply needs at least one filter and is blocked while IsBusyRuning is true.
        /// </summary>
        private bool HasFilters()
        {
            return FiltersSource?.Count > 0 && !IsBusyRuning;
        }

        private bool HasSelectedPersonListAll()
        {
            return !IsFilteredPersonLoading && SelectedPerson != null;
        }

        /// <summary>
        /// Include-all and filter-in depend on the filtered list's loading flag, not
        /// IsAllPersonLoading, so they stay disabled while a model operation rebuilds the filtered
        /// list.
        /// </summary>
        private bool HasPersonListAll()
        {
             return AllPeopleSource?.Count > 0 && !IsFilteredPersonLoading;
        }

        /// <summary>
        /// Each assignment starts a new asynchronous first-match search. The selection changes only
        /// when the model answers.
        /// </summary>
        public string SearchName
        {
            get { return searchName; }
            set
            {
                searchName = value;
                FindFirstItem();
            }
        }

        public Action CloseWindow { get; internal set; }

        public Action<bool> OnResult { get; internal set; }

        public UIElement View => window;

        /// <summary>
        /// OnResult is invoked only when the value actually changes, so it must be assigned before
        /// Apply runs.
        /// </summary>
        private bool Result
        {
            get
            {
                return _result;
            }
            set
            {
                if (value == _result)
                    return;
                _result = value;
                OnResult(_result);
            }
        }

        /// <summary>
        /// MarkText is the placeholder for an empty name box. Setting it after a real name was
        /// typed resets the model's root filter name to the default, and any other value becomes
        /// the root filter name. Example: with a typed name in place, restoring the placeholder
        /// sets RootFilterName to Resources.DefaultFilterName, and the second check skips the
        /// overwrite.
        /// </summary>
        public string FilterName
        {
            get
            {
                return _filterName;
            }
            set
            {
                if (MarkText.Equals(value) && !string.IsNullOrEmpty(_filterName))
                {
                    Model.RootFilterName = Resources.DefaultFilterName;
                }
                _filterName = value;
                if (!FilterName.Equals(MarkText))
                {
                    Model.RootFilterName = _filterName;
                }
            }
        }

        public string MarkText { get; private set; }

        /// <summary>
        /// Next and Prev are enabled only while the last first-match search found something.
        /// </summary>
        private bool HasFoundItems
        {
            get { return _hasFoundItems; }
            set
            {
                if (value == _hasFoundItems) return;
                _hasFoundItems = value;
                CommandPrev.RaiseCanExecuteChanged();
                CommandNext.RaiseCanExecuteChanged();
            }
        }

        public int PersonsListed { get; set; }
        public int PersonsFiltered { get; set; }

        public bool IsAllPersonLoading {
            get { return _isAllPersonLoading; }
            private set
            {
                _isAllPersonLoading = value;
                RaisePropertyChanged(nameof(IsAllPersonLoading));
            }
        }

        /// <summary>
        /// Execute and model loading events set this flag, and only OnResetFilteredPersonList sets
        /// it back to false.
        /// </summary>
        public bool IsFilteredPersonLoading
        {
            get { return _isFilteredPersonLoading; }
            private set
            {
                if (value == _isFilteredPersonLoading) return;
                _isFilteredPersonLoading = value;
                RaisePropertyChanged(nameof(IsFilteredPersonLoading));
            }
        }
        public string ModelEventDescription
        {
            get { return _modelEventDescription; }
            set
            {
                if (value == _modelEventDescription) return;
                _modelEventDescription = value;
                RaisePropertyChanged(nameof(ModelEventDescription));
            }
        }
        /// <summary>
        /// Every filter command is re-queried on change, though only Apply's predicate reads this
        /// flag.
        /// </summary>
        public bool IsBusyRuning
        {
            get { return _isBusyRuning; }
            set
            {
                _isBusyRuning = value;
                UpdateStateFilterButtons();
            }
        }
        #endregion

        #region EventHandler

        private void OnResetFiltersList(object sender, FilterListArgs e)
        {
            // Each model filter gets a new FilterViewModel. The collection is replaced rather than
            // updated, so PropertyChanged must be raised for bindings to see the new instance.
            FiltersSource = new ObservableCollection<FilterViewModel>(e.Filters.Select(x => new FilterViewModel(x)));
            RaisePropertyChanged(nameof(FiltersSource));
            CommandApply.RaiseCanExecuteChanged();
        }

        private void OnResetFilteredPersonList(object sender, PersonsListArgs e)
        {
            // The collection gets GetNewPerson as its item factory and reads its count from
            // e.Persons through the lambda.
            FilteredPersonSource = new VirtualizedCollection<PersonViewModel>(GetNewPerson, () => e.Persons.Count, e.Persons);
            RaisePropertyChanged(nameof(FilteredPersonSource));
            PersonsFiltered = FilteredPersonSource.Count;
            RaisePropertyChanged(nameof(PersonsFiltered));
            CommandExcludeAll.RaiseCanExecuteChanged();
            CommandFilterOut.RaiseCanExecuteChanged();
            // The loading flag is cleared after the new list and counts are in place, then the
            // commands are re-queried.
            IsFilteredPersonLoading = false;
            UpdateStateFilterButtons();
        }

        private void OnResetPeopleList(object sender, PersonsListArgs e)
        {
            // Built the same way as the filtered list. Loading ends by clearing
            // IsAllPersonLoading, which StartLoadData set.
            AllPeopleSource = new VirtualizedCollection<PersonViewModel>(GetNewPerson, () => e.Persons.Count, e.Persons);
            RaisePropertyChanged(nameof(AllPeopleSource));
            PersonsListed = AllPeopleSource.Count();
            RaisePropertyChanged(nameof(PersonsListed));
            CommandIncludeAll.RaiseCanExecuteChanged();
            CommandFilterIn.RaiseCanExecuteChanged();
            IsAllPersonLoading = false;
        }

        private void OnDiscriptionLoading(object sender, ListLoadingStateArgs e)
        {
            // Loading any list other than None marks the filtered list busy. This handler never
            // clears the flag; it only updates the status text.
            if (e.LoadingList != Enums.LoadingLists.None)
            {
                IsFilteredPersonLoading = true;
            }
            ModelEventDescription = e.StateDiscription;
        }

        /// <summary>
        /// Item factory for both virtualized collections: turns a person ID into a view model over
        /// the model's person.
        /// </summary>
        private PersonViewModel GetNewPerson(int personID)
        {
            return new PersonViewModel(Model.GetNewPersonModel(personID));
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Include, IncludeAll, Descendants, Exclude and ExcludeAll go through Execute and set the
        /// loading flag before calling the model. Ancestors, FilterIn and FilterOut call the model
        /// directly.
        /// </summary>
        private void InitCommands()
        {
            CommandApply = new DelegateCommand(Apply, r => HasFilters());
            CommandNext = new DelegateCommand(()=> { Next(); }, r => HasFoundItems);
            CommandPrev = new DelegateCommand(()=> { Previous(); }, r => HasFoundItems);
            CommandInclude = new DelegateCommand(
                Execute(()=> { Model.Include(SelectedPerson.Model.PersonId); }),
                r=> HasSelectedPersonListAll());
            CommandIncludeAll = new DelegateCommand(Execute(Model.IncludeAll), r => HasPersonListAll());
            CommandFilterIn = new DelegateCommand(()=> { Model.FilterIn(); }, r => HasPersonListAll());
            CommandDescendants = new DelegateCommand(Execute(()=> { Model.Descendants(SelectedPerson.Model.PersonId); }), r=> HasSelectedPersonListAll());
            CommandAncestors = new DelegateCommand(()=> { Model.Ancestors(SelectedPerson.Model.PersonId); }, r=> HasSelectedPersonListAll());
            CommandExclude = new DelegateCommand(
                Execute(()=> { Model.Exclude(SelectedPersonFiltered.Model.PersonId); }),
                r=> HasSelectedPersonListFiltered());
            CommandExcludeAll = new DelegateCommand(Execute(Model.ExcludeAll), r => HasPersonListFiltered());
            CommandFilterOut = new DelegateCommand(()=> { Model.FilterOut(); }, r => HasPersonListFiltered());
        }

        /// <summary>
        /// When the dialog closes without Apply, the model is cancelled on a thread-pool thread,
        /// and both lists are disposed only after that finishes.
        /// </summary>
        private async void WindowClosing()
        {
            if (!Result)
            {
                await System.Threading.Tasks.Task.Run(()=> { Model.Cancel(true); });
            }

            FilteredPersonSource?.Dispose();
            AllPeopleSource?.Dispose();
        }

        /// <summary>
        /// Result is set first so OnResult reports success before the model applies and the window
        /// closes. The name is passed on only if it is non-empty, is not the placeholder and
        /// differs from the model's current root name.
        /// </summary>
        private void Apply()
        {
            Result = true;
            if (!string.IsNullOrEmpty(FilterName) && !FilterName.Equals(MarkText) &&
                !Model.RootFilterName.Equals(FilterName))
            {
                Model.RootFilterName = FilterName;
            }
            Model.Apply();
            CloseWindow();
        }

        private void StartLoadData()
        {
            // OnResetPeopleList clears this again when the model delivers the list.
            IsAllPersonLoading = true;
            Model.InitFilterAndLoadData(Resources.DefaultFilterName);
        }

        /// <summary>
        /// Searches backwards from the position before _index, and a negative answer means no
        /// match. Unless that query was at 0, it wraps by setting _index to Count and retrying from
        /// the last item. Example: Count 10, _index 3, no earlier match: the query uses 2 and
        /// fails, _index becomes 10, and the retry queries 9.
        /// </summary>
        private async System.Threading.Tasks.Task Previous()
        {
            int pos = await Model.GetPreviousItem(SearchName, --_index);
            if (pos < 0)
            {
                if (_index == 0) return;
                _index = AllPeopleSource.Count;
                await Previous();
                return;
            }

            SelectedPeople = new List<PersonViewModel> { AllPeopleSource.ElementAt(pos) };
            _index = pos--;
        }

        /// <summary>
        /// Searches forwards from the position after _index. With no match, it resets _index to -1
        /// so the retry queries from 0, and a failed query at 0 stops. Example: last match at 7,
        /// none later: the query at 8 fails, _index becomes -1, and the retry queries 0.
        /// </summary>
        private async System.Threading.Tasks.Task Next()
        {
            int pos = await Model.GetNextItem(SearchName, ++_index);
            if (pos<0)
            {
                if (_index == 0) return;
                _index = -1;
                await Next();
                return;
            }
            SelectedPeople = new List<PersonViewModel> { AllPeopleSource.ElementAt(pos) };
            _index = pos++;
        }

        /// <summary>
        /// Selects the first match and enables Next/Prev. With no match, SelectedPeople keeps its
        /// previous value.
        /// </summary>
        private async void FindFirstItem()
        {
            _index = await Model.GetFirstItem(SearchName);
            HasFoundItems = _index >= 0;

            if (HasFoundItems)
            {
                SelectedPeople = new List<PersonViewModel> {AllPeopleSource.ElementAt(_index)};
            }
        }

        /// <summary>
        /// Re-queries every command whose predicate depends on the loading or busy flags.
        /// </summary>
        private void UpdateStateFilterButtons()
        {
            CommandAncestors.RaiseCanExecuteChanged();
            CommandDescendants.RaiseCanExecuteChanged();
            CommandExclude.RaiseCanExecuteChanged();
            CommandExcludeAll.RaiseCanExecuteChanged();
            CommandFilterIn.RaiseCanExecuteChanged();
            CommandFilterOut.RaiseCanExecuteChanged();
            CommandInclude.RaiseCanExecuteChanged();
            CommandIncludeAll.RaiseCanExecuteChanged();
            CommandApply.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Wraps a model action so the filtered list is marked loading before the call; the model's
        /// filtered-list reset clears the flag. A null action only sets the flag.
        /// </summary>
        private Action Execute(Action action)
        {
            return () =>
            {
                IsFilteredPersonLoading = true;
                action?.Invoke();
            };
        }
        #endregion
    }
}
