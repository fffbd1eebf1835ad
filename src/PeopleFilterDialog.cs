/*
 * Lets the user build a set of people. The left virtual list shows everyone (_personList) and the
 * right one shows the people chosen so far (_filteredPersonList), both from sorted lists supplied
 * asynchronously through SetPersonListTask. Each include, exclude, ancestor or filter action does
 * two things: it edits _filterList, the working set of person IDs, and it appends a
 * DynamicFilterItemVM to ViewModel holding the action's JSON, generated SQL and invalidating
 * tables. UpdateFilterList then pushes the IDs into the right-hand list, and UpdateFilterModel
 * copies them into ViewModel.FilteredList. Presenter must be injected before DataManager is set,
 * and ViewModel before any button is used. One CancellationTokenSource is shared by every UI
 * continuation and is cancelled when the form is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DB.SQLite;
using FTM.Data.Sort;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.SortedList;
using FTM.UI.Common.PeopleCollection.Views;
using MyFamily.Shared;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using System.Linq;
using System.Dynamic;
using Newtonsoft.Json;
using FTM.Data.NextDB;
using System.Windows.Forms.Integration;
using System.Runtime.CompilerServices;

namespace FTM.UI.Common
{
    [ToolboxItem(false)]
    [SmartPart]
    public class PeopleFilterDialog : Form, IPeopleFilterDialog, ISearchUIInterface
    {
        /// <summary>
        /// Turns a filter's JSON into SQL for each new filter item; it is null until the
        /// DataManager setter builds it from Presenter.DataService.
        /// </summary>
        private SQLGenerator _generator;
        /// <summary>
        /// Built alongside _generator in the DataManager setter, it lists the tables whose changes
        /// make a filter item's stored result stale.
        /// </summary>
        private InvalidatingTablesGenerator _invalidatingTablesGenerator;
        /// <summary>
        /// WPF control hosted in dynamicFilterItemsElementHost; it receives the two callbacks
        /// ReplacePersonsForFilterAction and ShowFilterInOutDialod so edits made inside it flow
        /// back into _filterList.
        /// </summary>
        private readonly DynamicFilterItemsUserControl _dynamicFilterItemsUserControl;
        private readonly RetrieveFilterButtonControl _retrieveFilterButtonControl;

        /// <summary>
        /// Everyone shown in lstPerson; assigned through PersonList once the list task completes.
        /// </summary>
        private IFtmPersonSortedList _personList;
        private Task _personListTask;
        /// <summary>
        /// Working set of included person IDs, the source for both the right list and
        /// ViewModel.FilteredList. Actions replace or mutate it in place, and the FilterList setter
        /// turns null into an empty list.
        /// </summary>
        private IList<int> _filterList;
        private IFtmPersonSortedList _filteredPersonList;
        private Task _filteredPersonListTask;
        private AncestorsDialog _ancestorDlg;
        /// <summary>
        /// Created once per dialog and cancelled only in the Disposed handler, so every pending
        /// continuation stops together.
        /// </summary>
        private CancellationTokenSource _taskCancelationToken;
        /// <summary>
        /// Non-null while a SetFilteredIds chain is pending; UpdateFilterList hands it back instead
        /// of starting a second one.
        /// </summary>
        private Task _updateFilterTask;
        private FindPersonManager _findPersonManager;
        /// <summary>
        /// Form heights in pixels for the collapsed and expanded states of the filter-items
        /// expander.
        /// </summary>
        private const int collapsedHeight = 440;
        private const int expandedHeight = 627;
        private FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem _viewModel;
        /// <summary>
        /// Cache key for the blank row; it cannot clash with a person ID as long as IDs are not
        /// negative.
        /// </summary>
        private const int _emptyPersonIndex = -1;
        private PeopleFilterDialogPresenter _presenter;

        public WorkItem WorkItem { get; set; }

        /// <summary>
        /// Needs the designer controls first, because the WPF hosts and the button images are
        /// assigned to them right after InitializeComponent.
        /// </summary>
        public PeopleFilterDialog(WorkItem workItem)
        {
            InitializeComponent();

            WorkItem = workItem;
            _dynamicFilterItemsUserControl = new DynamicFilterItemsUserControl(ReplacePersonsForFilterAction, ShowFilterInOutDialod);
            _retrieveFilterButtonControl = new RetrieveFilterButtonControl(ReplacePersonsForFilterAction, ShowFilterInOutDialod);
            dynamicFilterItemsElementHost.Child = _dynamicFilterItemsUserControl;
            retrieveFilterBtnElementHost.Child = _retrieveFilterButtonControl;
            // Min and max share the same width, so the user can only resize vertically; the form
            // starts at the expanded height.
            Height = expandedHeight;
            MinimumSize = new Size(Width, Height);
            MaximumSize = new Size(Width, int.MaxValue);
            var expander = (System.Windows.Controls.Expander)_dynamicFilterItemsUserControl.Expander;
            expander.Expanded += (s, e) =>
            {
                // When expanded, the form may grow up to the height of the tallest monitor but not
                // shrink below expandedHeight.
                MaximumSize = new Size(Width, Screen.AllScreens.Max(m => m.Bounds.Height));
                MinimumSize = new Size(Width, expandedHeight);
                Height = expandedHeight;
            };
            expander.Collapsed += (s, e) =>
            {
                // When collapsed, min and max are both pinned to collapsedHeight, so the form
                // cannot be resized vertically at all.
                MaximumSize = MinimumSize = new Size(Width, collapsedHeight);
                Height = collapsedHeight;
            };

            btnFindPrev.Image = GlobalResources.NavStackBackButton;
            btnFindNext.Image = GlobalResources.NavStackForwardButton;
            helpProvider.HelpNamespace = Shared.Utils.GetHelpFilePath();

            this.Disposed += PeopleFilterDialog_Disposed;
            _taskCancelationToken = new CancellationTokenSource();
            _findPersonManager = new FindPersonManager(this);
            // The find buttons stay disabled until txtName_TextChanged reports a match.
            btnFindNext.Enabled = btnFindPrev.Enabled = false;
        }

        /// <summary>
        /// Setting the model rebinds both hosted WPF controls. A positive FilterGroupId switches
        /// the OK caption to the Save text, and nothing here switches it back.
        /// </summary>
        public FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                if (_dynamicFilterItemsUserControl != null)
                {
                    _dynamicFilterItemsUserControl.DataContext = _viewModel;
                }
                if (_retrieveFilterButtonControl != null)
                {
                    _retrieveFilterButtonControl.DataContext = _viewModel;
                }
                if (_viewModel?.FilterGroupId > 0)
                {
                    btnOK.Text = GlobalStrings.SaveButton;
                }
            }
        }

        /// <summary>
        /// Precondition: ViewModel is set and btnOK already has its caption; otherwise it throws
        /// instead of relabelling.
        /// </summary>
        public void SetForceUseOfSaveButtonText()
        {
            if (_viewModel == null)
                throw new ArgumentNullException("First set viewModel");

            if (string.IsNullOrEmpty(btnOK?.Text))
                throw new ArgumentException("Btn is not initialized");

             btnOK.Text = GlobalStrings.SaveButton;
        }

        private void CheckViewModelNotNull()
        {
            if (ViewModel == null)
                throw new ArgumentNullException(nameof(ViewModel));
        }

        /// <summary>
        /// Runs when the form is disposed. It unbinds the WPF controls, cancels the search and all
        /// continuations, waits for both list continuations to settle, then disposes both sorted
        /// lists.
        /// </summary>
        private void PeopleFilterDialog_Disposed(object sender, EventArgs e)
        {
            if (_dynamicFilterItemsUserControl != null)
            {
                _dynamicFilterItemsUserControl.DataContext = null;
                _dynamicFilterItemsUserControl.DataManager = null;
            }
            if (_retrieveFilterButtonControl != null)
            {
                _retrieveFilterButtonControl.DataContext = null;
                _retrieveFilterButtonControl.DataManager = null;
            }
            // The handler's boolean result is never used, so the catch blocks below swallow any
            // AggregateException whatever its inner exceptions are.
            Func<AggregateException, bool> handler = exception => exception.InnerExceptions.All(inner => inner is TaskCanceledException);

            // Both task fields are assigned together in SetPersonListTask, so a non-null
            // _personListTask also means _filteredPersonListTask is set.
            if (_personListTask != null)
            {
                _findPersonManager.Cancel();
                _taskCancelationToken.Cancel();

                try
                {
                    // Because the token was cancelled just above, a continuation that has not
                    // started ends as canceled, and Wait on it throws an AggregateException that
                    // is caught below.
                    if (!_personListTask.IsCanceled)
                    {
                        _personListTask.Wait();
                    }
                }
                catch (AggregateException ex)
                {
                    handler(ex);
                }
                finally
                {
                    // Disposed in finally, so the list is released even when the wait threw.
                    _personList?.Dispose();
                }
                try
                {
                    if (!_filteredPersonListTask.IsCanceled)
                    {
                        _filteredPersonListTask.Wait();
                    }
                }
                catch (AggregateException ex)
                {
                    handler(ex);
                }
                finally
                {
                    _filteredPersonList?.Dispose();
                }
            }
        }

        /// <summary>
        /// F1 opens help and is reported as handled, whatever the base implementation returned.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var handled = base.ProcessCmdKey(ref msg, keyData);
            if (keyData == Keys.F1)
            {
                btnHelp_Click(null, null);
                handled = true;
            }
            return handled;
        }

        /// <summary>
        /// CreateNew makes the composite UI builder inject a fresh presenter; the setter links it
        /// back to this view.
        /// </summary>
        [CreateNew]
        public PeopleFilterDialogPresenter Presenter
        {
            get { return _presenter; }
            set
            {
                _presenter = value;
                _presenter.View = this;
            }
        }

        /// <summary>
        /// Write-only. It dereferences Presenter, so the presenter must already be injected, and it
        /// is the only place the SQL and invalidating-table generators are created.
        /// </summary>
        public IDataService DataManager
        {
            set 
            {
                Presenter.DataService = value;
                _generator = new SQLGenerator(Presenter.DataService);
                _invalidatingTablesGenerator = new InvalidatingTablesGenerator(Presenter.DataService);

                if (_dynamicFilterItemsUserControl!=null)
                {
                    _dynamicFilterItemsUserControl.DataManager = value;
                }
                if (_retrieveFilterButtonControl != null)
                {
                    _retrieveFilterButtonControl.DataManager = value;
                }
            }          
        }

        
        /// <summary>
        /// Disables the action buttons while loading. If either task is null, it clears the
        /// matching list field and returns without scheduling anything, which leaves the buttons
        /// disabled.
        /// </summary>
        public void SetPersonListTask(Task<IFtmPersonSortedList> personListTask, Task<IFtmPersonSortedList> filteredpersonListTask)
        {
            EnableButtons(false);

            if (personListTask == null)
            {
                _personList = null;
            }

            if (filteredpersonListTask == null)
            {
                _filteredPersonList = null;
            }

            if (personListTask == null || filteredpersonListTask == null)
            {
                return;
            }

            // The token is also checked inside each body, so a cancellation that arrives after a
            // continuation was queued stops it before it touches the controls.
            CancellationToken cancelationToken = _taskCancelationToken.Token;
            // OnlyOnRanToCompletion means a faulted or cancelled person-list task never enables
            // the buttons. The continuation runs on the UI thread because it fills lstPerson.
            _personListTask = personListTask.ContinueWith(t =>
            {
                cancelationToken.ThrowIfCancellationRequested();

                PersonList = t.Result;

                EnableButtons(true);

            }, _taskCancelationToken.Token, 
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.FromCurrentSynchronizationContext());

            // Uses TaskContinuationOptions.None, so it runs for every outcome of the antecedent. A
            // fault rethrows the original inner exception; for a cancelled antecedent, t.Result
            // throws.
            _filteredPersonListTask = filteredpersonListTask.ContinueWith(t =>
            {
                if (t.Status == TaskStatus.Faulted)
                {
                    throw t.Exception.InnerException;
                }

                cancelationToken.ThrowIfCancellationRequested();
                _filteredPersonList = t.Result;

                // Once the filtered list exists, the current _filterList IDs are pushed into it.
                UpdateFilterList();

            }, _taskCancelationToken.Token,
                TaskContinuationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
        }

        /// <summary>
        /// Switches every action button and the name box together, marshalling to the UI thread
        /// through Invoke when called from another thread.
        /// </summary>
        private void EnableButtons(bool enable)
        {
            Action enableAction = () =>
            {
                btnAncestors.Enabled = enable;
                btnDecendants.Enabled = enable;
                btnExclude.Enabled = enable;
                btnInclude.Enabled = enable;
                btnExcludeAll.Enabled = enable;
                btnIncludeAll.Enabled = enable;
                btnFilterIn.Enabled = enable;
                btnFilterOut.Enabled = enable;
                txtName.Enabled = enable;
                // Enabling re-runs the search handler so the find buttons match the text already
                // typed; disabling forces them off directly.
                if (enable)
                {
                    //do it, after ends of _personListTask
                    txtName_TextChanged(null,null);
                }
                else
                {
                    btnFindNext.Enabled = enable;
                    btnFindPrev.Enabled = enable;
                }
                btnOK.Enabled = enable;
            };

            if (InvokeRequired)
            {
                Invoke(enableAction);
            }
            else
            {
                enableAction();
            }
        }

        /// <summary>
        /// Setting the list resets lstPerson's virtual size, selects the first row when there is
        /// one and shows the count. Null is rejected.
        /// </summary>
        public IFtmPersonSortedList PersonList
        {
            get { return _personList; }

            set
            {
                if (value == null)
                    throw new ArgumentNullException("'PersonList' property");

                _personList = value;

                lstPerson.Items.Clear();
                // Any exception from resizing the virtual list is discarded, and the code
                // continues to the count label.
                try
                {
                    lstPerson.VirtualListSize = _personList.Count;
                }
                catch (Exception)
                {
                }

                if (_personList.Count != 0)
                {
                    lstPerson.Items[0].Selected = true;
                }
                lblIndividualCountList.Text = _personList.Count.ToString();
            }
        }

        /// <summary>
        /// The getter reads the IDs back from _filteredPersonList rather than returning
        /// _filterList, and returns an empty list when there is no list or it reports none.
        /// </summary>
        public IList<int> FilterList
        {
            get
            {

                IList<int> filteredListResult = null;
                if (_filteredPersonList != null)
                {
                    filteredListResult = _filteredPersonList.GetFilteredIds();
                }
                if (filteredListResult == null)
                {
                    filteredListResult = new List<int>();
                }

                return filteredListResult;
            }

            // The setter stores the IDs, waits for UpdateFilterList, then on the UI thread resets
            // lstFilter's size, selects its first row and updates the count label.
            set
            {
                _filterList = value;
                if (_filterList == null)
                {
                    _filterList = new List<int>();
                }

                UpdateFilterList().ContinueWith(t =>
                {
                    lstFilter.Items.Clear();

                    if (_filteredPersonList != null)
                    {
                        try
                        {
                            lstFilter.VirtualListSize = _filterList.Count;
                        }
                        catch (Exception)
                        {
                        }

                        if (_filterList.Count != 0)
                        {
                            lstFilter.Items[0].Selected = true;
                        }
                    }

                    lblIndividualCountFilter.Text = _filterList.Count.ToString();

                }, _taskCancelationToken.Token, TaskContinuationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
            }
        }

        private void lstAll_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            e.Item = RetrieveVirtualItem(_personList, e.ItemIndex, _personListViewItemCache);
        }

        private void listView1_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            e.Item = RetrieveVirtualItem(_filteredPersonList, e.ItemIndex, _filteredListViewItemCache);
        }

        /// <summary>
        /// Row caches keyed by person ID rather than row index, so a person reuses the same
        /// ListViewItem after the sort order shifts. Weak references let unused items be collected.
        /// </summary>
        private WeakRefDictionary<int, ListViewItem> _personListViewItemCache = new WeakRefDictionary<int, ListViewItem>();
        private WeakRefDictionary<int, ListViewItem> _filteredListViewItemCache = new WeakRefDictionary<int, ListViewItem>();

        /// <summary>
        /// Builds or reuses the row for a position. An index outside the list, for example 5 on a
        /// three-person list, or a null entry yields the shared blank row cached under
        /// _emptyPersonIndex. The second column holds the birth date, or is empty when there is no
        /// birth event or it has no date.
        /// </summary>
        private ListViewItem RetrieveVirtualItem(IFtmSortedList<IPerson> list, int index, WeakRefDictionary<int, ListViewItem> cache)
        {
            if (list != null && 0 < list.Count && index < list.Count && index >= 0 && list[index] != null)
            {
                IPerson person = list[index];
                ListViewItem result;

                if (!cache.ContainsKey((int)person.ID))
                {
                    result = new ListViewItem(person.ToString("R"));
                    if (person.Birth != null)
                    {
                        result.SubItems.Add(person.Birth.Date != null ? person.Birth.ToString("d") : string.Empty);
                    }
                    else
                    {
                        result.SubItems.Add(string.Empty);
                    }

                    result.ToolTipText = BuildToolTip(person);

                    cache.Add((int)person.ID, result);
                }
                else
                {
                    result = cache[(int)person.ID];
                }

                return result;
            }
            else
            {
                ListViewItem result;
                if (!cache.ContainsKey(_emptyPersonIndex))
                {
                    result = new ListViewItem(string.Empty);
                    result.SubItems.Add(string.Empty);
                    cache.Add(_emptyPersonIndex, result);
                }
                else
                {
                    result = cache[_emptyPersonIndex];
                }

                return result;
            }
        }

        /// <summary>
        /// Builds the hover text from the person's name plus the birth, marriage and death events,
        /// each formatted with the "{0:d, p}" pattern.
        /// </summary>
        private string BuildToolTip(IPerson person)
        {
            char[] summingCharacters = new char[] { ' ', ',' };

            string dateFormat = "{0:d, p}";
            string personStr = person.ToString() + "\n";

            // Trimming spaces and commas at both ends strips the separator left over when one part
            // of the formatted event is empty.
            string birthStr = string.Format(dateFormat, person.Birth).Trim(summingCharacters) + "\n";

            string marriageStr = string.Format(dateFormat, person.Marriage).Trim(summingCharacters) + "\n";

            string deathStr = string.Format(dateFormat, person.Death).Trim(summingCharacters);

            return string.Format(GlobalStrings.PersonFilterListToolTip, personStr, birthStr, marriageStr, deathStr).ToToolTip();
        }

        /// <summary>
        /// Pushes _filterList into the filtered list and refreshes lstFilter. A call made while an
        /// update is pending starts no second SetFilteredIds and returns the pending chain, so
        /// callers can still chain work after the refresh.
        /// </summary>
        private Task UpdateFilterList()
        {
            if (_updateFilterTask != null)
            {
                return _updateFilterTask;
            }

            if (_filteredPersonList != null)
            {
                // FilterMode.MarriageChildren is the mode used for every update made from this
                // dialog.
                _updateFilterTask = _filteredPersonList.SetFilteredIds(_filterList, FilterMode.MarriageChildren);
            }

            Action<Task> action = t =>
            {
                // Cleared first so that the next call can start a fresh update even if the rest of
                // this refresh throws.
                _updateFilterTask = null;
                if (t != null)
                {
                    // Only checked when running as a continuation; the synchronous path below
                    // passes null.
                    _taskCancelationToken.Token.ThrowIfCancellationRequested();
                }
                try
                {
                    lstFilter.VirtualListSize = _filterList.Count;
                }
                catch (Exception)
                {
                }

                lstFilter.Invalidate();
                lblIndividualCountFilter.Text = _filterList.Count.ToString();
                txtName.Focus();
            };

            Task continueTask = null;
            if (_updateFilterTask != null)
            {
                // The stored task becomes the UI refresh itself, so a caller that receives it
                // resumes only after lstFilter and the count label are updated.
                _updateFilterTask = _updateFilterTask.ContinueWith(action,
                _taskCancelationToken.Token, TaskContinuationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
                continueTask = _updateFilterTask;
            }
            else
            {
                // With no filtered list yet, the refresh runs immediately. An empty task on the UI
                // scheduler is returned so callers can chain the same way in both cases.
                action(null);
                continueTask = Task.Factory.StartNew(() => { }, _taskCancelationToken.Token,
                    TaskCreationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
            }
            return continueTask;
        }

        /// <summary>
        /// Adds the selected person as a single-person include item. The boolean passed to
        /// DynamicFilterItemVM is true here and false in the exclude and filter-out actions. A
        /// person already in _filterList gets no new item.
        /// </summary>
        private void btnInclude_Click(object sender, EventArgs e)
        {
            CheckViewModelNotNull();
            if (lstPerson.SelectedIndices.Count > 0)
            {
                int selectedPerson = _personList.GetObjectIdByIndex(lstPerson.SelectedIndices[0]);

                Task continueTask = null;
                if (!_filterList.Contains(selectedPerson))
                {
                    _filterList.Add(selectedPerson);

                    dynamic json = PrepareJson();
                    json.PersonID = selectedPerson;
                    json.Type = FilterType.Person;
                    ViewModel.AddItem(new PeopleCollection.DynamicFilterItemVM(Presenter.DataService, 0, JsonConvert.SerializeObject(json), _generator.GenerateSQL(json), 0, 0, true, 0, _invalidatingTablesGenerator.GetInvalidatingTables(json)));

                    continueTask = UpdateFilterList();
                }
                // Afterwards the selection moves one row down so repeated clicks walk the list.
                // This waits for the refresh when one was started, and happens at once when the
                // person was already included.
                Action<Task> action = new Action<Task>(t =>
                {
                    // On the last row the selection stays put.
                    if (lstPerson.SelectedIndices[0] < lstPerson.Items.Count - 1)
                    {
                        int nextIndex = lstPerson.SelectedIndices[0] + 1;
                        lstPerson.Items[nextIndex].Selected = true;
                        lstPerson.EnsureVisible(nextIndex);
                    }
                });

                if (continueTask != null)
                {
                    continueTask.ContinueWith(action, _taskCancelationToken.Token, TaskContinuationOptions.None,
                        TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
                }
                else
                {
                    action(null);
                }

                UpdateFilterModel();
            }
        }


        /// <summary>
        /// Replaces every filter item with one AllPersons item, and fills _filterList with every
        /// person ID read from the database.
        /// </summary>
        private void btnIncludeAll_Click(object sender, EventArgs e)
        {
            CheckViewModelNotNull();
            Cursor = Cursors.WaitCursor;

            dynamic json = PrepareJson();
            json.Type = FilterType.AllPersons;
            ViewModel.RemoveAllItems();
            ViewModel.AddItem(new PeopleCollection.DynamicFilterItemVM(Presenter.DataService, 0, JsonConvert.SerializeObject(json), _generator.GenerateSQL(json), 0, 0, true, 0, _invalidatingTablesGenerator.GetInvalidatingTables(json)));

            _filterList = new List<int>();
            FillFilteredListWithAllPerson();
            // The wait cursor set above is restored only after the right list has been refreshed.
            UpdateFilterList().ContinueWith(t => Cursor = Cursors.Default, _taskCancelationToken.Token, TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
            UpdateFilterModel();
        }

        /// <summary>
        /// Callback used by the hosted controls to re-edit an existing item's JSON. It returns true
        /// with new SQL when the user accepts, and false with sql null otherwise.
        /// </summary>
        private bool ShowFilterInOutDialod(bool isFilterIn, dynamic json, out dynamic sql)
        {
            sql=null;
            // Ancestor items reuse the AncestorsDialog, preloaded from the JSON. The ancestor
            // depth is read from "Generations" when that property exists, else from
            // "AncestorsGenerations", but it is always written back as AncestorsGenerations.
            if (json.Type == FilterType.ManyPerson_Ancestor)
            {
                if (_ancestorDlg == null)
                {
                    _ancestorDlg = new AncestorsDialog();
                    _ancestorDlg.StartPosition = FormStartPosition.CenterParent;
                }

                _ancestorDlg.SetIncludeAllParents(json.IncludeAllParents);
                _ancestorDlg.SetIncludeAllSpouses(json.IncludeAllSpouses);
                _ancestorDlg.SetAncestorsGenerations(SQLGenerator.IsPropertyExist(json, "Generations") ? json.Generations : json.AncestorsGenerations);
                _ancestorDlg.SetDescendantsGenerations(json.DescendantsGenerations);
                if (_ancestorDlg.ShowDialog(this) == DialogResult.OK)
                {
                    json.IncludeAllParents = _ancestorDlg.IncludeAllParents;
                    json.IncludeAllSpouses = _ancestorDlg.IncludeAllSpouses;
                    json.AncestorsGenerations = _ancestorDlg.MaxAncestorGen;
                    json.DescendantsGenerations = _ancestorDlg.MaxDescendantGen;
                    sql = _generator.GenerateSQL(json);
                    return true;
                }
            }
            else
            {
                // Filter-in edits run against the full list and filter-out edits against the
                // filtered list. The returned ID list is not used here; only the regenerated SQL
                // is.
                if (Presenter.FilterInOut(isFilterIn,
                                     isFilterIn? _personList: _filteredPersonList, json,  out IList<PersonID> excludeList))
                {
                    sql = _generator.GenerateSQL(json);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The presenter fills the JSON with the chosen criteria. When it also returns matching
        /// IDs, they are merged in: with presenter IDs [3,5] and _filterList [5,7], Union yields
        /// [3,5,7] without duplicates.
        /// </summary>
        private void btnFilterIn_Click(object sender, EventArgs e)
        {
            CheckViewModelNotNull();
            dynamic json = PrepareJson();
            if (Presenter.FilterInOut(true, _personList, json, out IList<PersonID> excludeList))
            {
                ViewModel.AddItem(new PeopleCollection.DynamicFilterItemVM(Presenter.DataService, 0, JsonConvert.SerializeObject(json),
                    _generator.GenerateSQL(json), 0, 0, true, 0, _invalidatingTablesGenerator.GetInvalidatingTables(json))
                    );
                if (excludeList != null)
                {
                    _filterList = excludeList.Select(id => (int)id).Union(_filterList).ToList();
                    UpdateFilterList();
                    UpdateFilterModel();
                }
            }
        }

        /// <summary>
        /// Copies a snapshot of _filterList into the model, so later in-place edits to _filterList
        /// do not alter it until the next call.
        /// </summary>
        private void UpdateFilterModel()
        {
            CheckViewModelNotNull();
            List<int> items = _filterList.ToList();
            ViewModel.FilteredList.Clear();
            ViewModel.FilteredList.AddRange(items);
            ViewModel.PersonsCount = ViewModel.FilteredList.Count;
        }

        /// <summary>
        /// Shows the ancestor options before reading the selection. When accepted, it adds the
        /// chosen person and an ancestor item, then recomputes the whole ID set from all ViewModel
        /// items.
        /// </summary>
        private void btnAncestors_Click(object sender, EventArgs e)
        {
            CheckViewModelNotNull();
            Cursor = Cursors.WaitCursor;
            Task continueTask = null;
            if (0 < lstPerson.SelectedIndices.Count)
            {
                if (_ancestorDlg == null)
                {
                    _ancestorDlg = new AncestorsDialog();
                    _ancestorDlg.StartPosition = FormStartPosition.CenterParent;
                }

                if (_ancestorDlg.ShowDialog(this) == DialogResult.OK)
                {
                    IPerson person = _personList[lstPerson.SelectedIndices[0]];

                    if (!_filterList.Contains((int)person.ID))
                    {
                        _filterList.Add((int)person.ID);
                    }
                    dynamic json = PrepareJson();
                    json.PersonID = person.ID;
                    json.Type = FilterType.ManyPerson_Ancestor;
                    json.IncludeAllParents = _ancestorDlg.IncludeAllParents;
                    json.IncludeAllSpouses = _ancestorDlg.IncludeAllSpouses;
                    json.AncestorsGenerations = _ancestorDlg.MaxAncestorGen;
                    json.DescendantsGenerations = _ancestorDlg.MaxDescendantGen;
                    ViewModel.AddItem(new PeopleCollection.DynamicFilterItemVM(Presenter.DataService, 0, JsonConvert.SerializeObject(json), _generator.GenerateSQL(json), 0, 0, true, 0, _invalidatingTablesGenerator.GetInvalidatingTables(json)));

                    RefreshFilterList();

                    continueTask = UpdateFilterList();
                }
                // Runs whether or not the dialog was accepted.
                UpdateFilterModel();
            }
            // The cursor is restored after the refresh when one was started, otherwise
            // immediately.
            if (continueTask != null)
            {
                continueTask.ContinueWith(t => Cursor = Cursors.Default, _taskCancelationToken.Token, TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
            }
            else
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Unlike the ancestors action, this asks no options: it adds the selected person and a
        /// Person_Ancestor_AncestorCriteria_Match item, then recomputes the ID set from all items.
        /// </summary>
        private void btnDecendants_Click(object sender, EventArgs e)
        {
            CheckViewModelNotNull();
            Cursor = Cursors.WaitCursor;
            Task continueTask = null;
            if (0 < lstPerson.SelectedIndices.Count)
            {
                IPerson person = _personList[lstPerson.SelectedIndices[0]];
                if (!_filterList.Contains((int)person.ID))
                {
                    _filterList.Add((int)person.ID);
                }
                dynamic json = PrepareJson();
                json.PersonID = person.ID;
                json.Type = FilterType.Person_Ancestor_AncestorCriteria_Match;

                ViewModel.AddItem(new PeopleCollection.DynamicFilterItemVM(Presenter.DataService, 0, JsonConvert.SerializeObject(json), _generator.GenerateSQL(json), 0, 0, true, 0, _invalidatingTablesGenerator.GetInvalidatingTables(json)));
                RefreshFilterList();
                continueTask = UpdateFilterList();
                UpdateFilterModel();
            }
            if (continueTask != null)
            {
                continueTask.ContinueWith(t => Cursor = Cursors.Default, _taskCancelationToken.Token, TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
            }
            else
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Re-evaluates every filter item in memory; a null result keeps the current _filterList.
        /// </summary>
        private void RefreshFilterList()
        {
            List<int> result = ViewModel.RefereshPersonsByFilterInMemory(Presenter.DataService);
            if (result != null)
            {
                _filterList = result;
            }
        }

        /// <summary>
        /// Filter-out runs against the right-hand list and adds an exclude item. Returned IDs are
        /// removed through the FilterList setter, which also resets lstFilter's selection: [1,2,3]
        /// minus [2] gives [1,3].
        /// </summary>
        private void btnFilterOut_Click(object sender, EventArgs e)
        {
            CheckViewModelNotNull();
            dynamic json = PrepareJson();
            if (Presenter.FilterInOut(false, _filteredPersonList, json, out IList<PersonID> excludeList))
            {
                ViewModel.AddItem(new PeopleCollection.DynamicFilterItemVM(Presenter.DataService, 0, JsonConvert.SerializeObject(json),
                    _generator.GenerateSQL(json), 0, 0, false, 0, _invalidatingTablesGenerator.GetInvalidatingTables(json)));
                if (excludeList != null)
                {
                    IEnumerable<int> exludeResult = excludeList.Select(id => (int)id);
                    FilterList = _filterList.Except(exludeResult).ToList();
                    UpdateFilterModel();
                }
            }
        }

        /// <summary>
        /// Requires DataService to be the concrete FTM.Data.DataManager whose NextDB implements
        /// IDbManagersProvider; any other implementation throws InvalidCastException at the cast.
        /// </summary>
        private void FillFilteredListWithAllPerson()
        {
            _filterList = ((IDbManagersProvider)((FTM.Data.DataManager)Presenter.DataService).NextDB).DbPersonManager.GetAllIDs();
        }

        /// <summary>
        /// Adds an exclude item for the selected right-hand person and removes its ID; removing an
        /// ID that is not present leaves the list unchanged.
        /// </summary>
        private void btnExclude_Click(object sender, EventArgs e)
        {
            CheckViewModelNotNull();
            if (0 < lstFilter.SelectedIndices.Count)
            {
                int selectedPerson = _filteredPersonList.GetObjectIdByIndex(lstFilter.SelectedIndices[0]);
                dynamic json = PrepareJson();
                json.PersonID = selectedPerson;
                json.Type = FilterType.Person;
                ViewModel.AddItem(new PeopleCollection.DynamicFilterItemVM(Presenter.DataService, 0, JsonConvert.SerializeObject(json), _generator.GenerateSQL(json), 0, 0, false, 0, _invalidatingTablesGenerator.GetInvalidatingTables(json)));
                _filterList.Remove(selectedPerson);
                UpdateFilterList();
                UpdateFilterModel();
            }
        }

        /// <summary>
        /// Clears IDs and all filter items, updating the model before the slower list refresh.
        /// </summary>
        private void btnExcludeAll_Click(object sender, EventArgs e)
        {
            CheckViewModelNotNull();
            Cursor = Cursors.WaitCursor;
            _filterList.Clear();
            ViewModel.RemoveAllItems();
            UpdateFilterModel();
            UpdateFilterList().ContinueWith(t =>
                    Cursor = Cursors.Default, _taskCancelationToken.Token, TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
        }

        /// <summary>
        /// Search-as-you-type. Running only while the box has focus means programmatic calls
        /// (EnableButtons, or the clear in txtName_KeyDown after focus moved) cancel any running
        /// search instead of starting one. An index of -1 means no match. All exceptions, including
        /// cancellation, are swallowed.
        /// </summary>
        private async void txtName_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!txtName.Focused)
                {
                    _findPersonManager.Cancel();
                    return;
                }
                if (string.IsNullOrEmpty(txtName.Text))
                {
                    btnFindPrev.Enabled = btnFindNext.Enabled = false;
                    return;
                }

                if (0 < lstPerson.VirtualListSize)
                {
                    btnFindPrev.Enabled = btnFindNext.Enabled = false;
                    int index = await _findPersonManager.SearchAsync(_personList, txtName.Text, true);
                    btnFindPrev.Enabled = btnFindNext.Enabled = index != -1;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Searches backwards from the row above the selection, clamped to 0: with row 0 selected,
        /// --startIndex gives -1, which Math.Max turns into 0. An out-of-range result is ignored by
        /// SelectListViewItem.
        /// </summary>
        private void btnFindPrev_Click(object sender, EventArgs e)
        {
            int startIndex = 0;
            if (lstPerson.SelectedIndices.Count != 0)
            {
                startIndex = lstPerson.SelectedIndices[0];
            }

            startIndex = _personList.FindPrevIndexAmongName(txtName.Text, Math.Max(0, --startIndex), true);

            SelectListViewItem(startIndex);
        }

        /// <summary>
        /// Searches forwards from the row below the selection, clamped to the last row: with row
        /// Count-1 selected, ++startIndex gives Count, which is clamped back to Count-1.
        /// </summary>
        private void btnFindNext_Click(object sender, EventArgs e)
        {
            int startIndex = 0;
            if (lstPerson.SelectedIndices.Count != 0)
            {
                startIndex = lstPerson.SelectedIndices[0];
            }

            startIndex = _personList.FindNextIndexAmongName(txtName.Text, Math.Min(_personList.Count - 1, ++startIndex), true);

            SelectListViewItem(startIndex);
        }

        /// <summary>
        /// Selects and focuses a valid row. When the list lacks focus it scrolls so three rows show
        /// above the match, e.g. index 10 puts row 7 on top; for index 2 or less, or lists of six
        /// rows or fewer, row 0 goes on top.
        /// </summary>
        private void SelectListViewItem(int index)
        {
            if (0 <= index && index < _personList.Count)
            {
                lstPerson.Items[index].Selected = true;
                lstPerson.FocusedItem = lstPerson.Items[index];
                if (!lstPerson.Focused)
                {
                    if (lstPerson.VirtualListSize > 6 && index > 2)
                    {
                        lstPerson.TopItem = lstPerson.Items[index - 3];
                    }
                    else
                    {
                        lstPerson.TopItem = lstPerson.Items[0];
                    }
                }
            }
        }

        private void lstPerson_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (0 < lstPerson.SelectedIndices.Count)
            {
                SelectListViewItem(lstPerson.SelectedIndices[0]);
            }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }

        /// <summary>
        /// Date columns are 130 pixels when the date format contains "Mmmm", else 90; the name
        /// column takes the remaining width minus the scrollbar and 4 pixels.
        /// </summary>
        private void PeopleFilterDialog_Load(object sender, EventArgs e)
        {
            colBirthDateAll.Width = colBirthDateIncluded.Width = Settings.Default.DateOutputFormatString.Contains("Mmmm") ? 130 : 90;
            colNameAll.Width = colNameIncluded.Width = lstPerson.Width - colBirthDateAll.Width - SystemInformation.VerticalScrollBarWidth - 4;

            // Selects the presenter's current person once the person list has been delivered, or
            // immediately when no list task was set.
            Action<Task> action = new Action<Task>(t =>
            {
                if (Presenter.SelectedPerson != null)
                {
                    int selectedPersonIndex = _personList.IndexOf((int)Presenter.SelectedPerson.ID);
                    SelectListViewItem(selectedPersonIndex);
                }
            });

            if (_personListTask != null)
            {
                _personListTask.ContinueWith(action, _taskCancelationToken.Token, TaskContinuationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                action(null);
            }
        }

        /// <summary>
        /// Up and Down in the name box move the list selection and hand focus to the list. The
        /// clear that follows then runs the TextChanged handler without focus, so it cancels the
        /// search rather than restarting it.
        /// </summary>
        private void txtName_KeyDown(object sender, KeyEventArgs e)
        {
            if (0 < lstPerson.SelectedIndices.Count)
            {
                int index = lstPerson.SelectedIndices[0];
                if ((e.KeyValue == (int)Keys.Down) && index < lstPerson.Items.Count - 1)
                {
                    lstPerson.Focus();
                    lstPerson.SelectItemByIndex(index + 1);
                    e.Handled = true;
                    txtName.Text = string.Empty;
                }
                else if ((e.KeyValue == (int)Keys.Up) && index > 0)
                {
                    lstPerson.Focus();
                    lstPerson.SelectItemByIndex(index - 1);
                    e.Handled = true;
                    txtName.Text = string.Empty;
                }
            }
        }

        private void lstPerson_DoubleClick(object sender, EventArgs e)
        {
            btnInclude_Click(sender, e);
        }

        private void lstFilter_DoubleClick(object sender, EventArgs e)
        {
            btnExclude_Click(sender, e);
        }

        /// <summary>
        /// Every filter JSON starts from these two properties; callers add Type and its parameters
        /// before it is serialized and passed to the SQL and table generators.
        /// </summary>
        private dynamic PrepareJson()
        {
            dynamic json = new ExpandoObject();
            json.SchemaVersion = "1.0";
            json.Platform = "Win";
            return json;
        }

        /// <summary>
        /// Callback from the hosted controls. A null list means recompute from the model's items;
        /// if that also yields null, nothing changes.
        /// </summary>
        private void ReplacePersonsForFilterAction(List<int> personFilteredList)
        {
            CheckViewModelNotNull();
            if (personFilteredList == null)
            {
                personFilteredList = ViewModel.RefereshPersonsByFilterInMemory(Presenter.DataService);
            }
            if (personFilteredList != null)
            {
                _filterList = personFilteredList;
                UpdateFilterList();
                UpdateFilterModel();
            }
        }

        /// <summary>
        /// Applies a search hit only while the user is still typing in the visible dialog and the
        /// index is valid.
        /// </summary>
        public void SearchResult(int index)
        {
            if (txtName.Focused && Visible && index > -1)
            {
                SelectListViewItem(index);
            }
        }

        /// <summary>
        /// The search start and end notifications need no work in this dialog.
        /// </summary>
        public void BeginSearch()
        {
        }

        public void EndSearch()
        {
        }

        /// <summary>
        /// base.Dispose raises the Disposed event, so PeopleFilterDialog_Disposed runs after the
        /// presenter and the ancestor dialog are already disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_ancestorDlg != null)
                {
                    _ancestorDlg.Dispose();
                }
                if (_presenter != null)
                {
                    _presenter.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-created controls, built in InitializeComponent.
        /// </summary>
        private IContainer components;
        private ListView lstPerson;
        private ColumnHeader colNameAll;
        private ColumnHeader colBirthDateAll;
        private TextBox txtName;
        private Label lblName;
        private Label lblIndividualCountFilter;
        private Button btnOK;
        private Button btnHelp;
        private Button btnCancel;
        private Button btnExcludeAll;
        private Button btnExclude;
        private Button btnFilterOut;
        private Button btnFilterIn;
        private Button btnDecendants;
        private Button btnAncestors;
        private Button btnIncludeAll;
        private Button btnInclude;
        private ListView lstFilter;
        private ColumnHeader colNameIncluded;
        private ColumnHeader colBirthDateIncluded;
        private Label lblIncludedCount;
        private Label lblIndividualCountList;
        private Label lblListCount;
        private Button btnFindPrev;
        private Button btnFindNext;
        private HelpProvider helpProvider;
        private ToolTip toolTipList;
        private ElementHost dynamicFilterItemsElementHost;
        private ElementHost retrieveFilterBtnElementHost;

        /// <summary>
        /// Both lists are single-select and in virtual mode, which is why the code reads
        /// SelectedIndices[0] and supplies rows through the RetrieveVirtualItem handlers. The
        /// ElementHost children start null and are set in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PeopleFilterDialog));
            lstPerson = new ListView();
            colNameAll = new ColumnHeader();
            colBirthDateAll = new ColumnHeader();
            txtName = new TextBox();
            lblName = new Label();
            lblIndividualCountFilter = new Label();
            btnOK = new Button();
            btnHelp = new Button();
            btnCancel = new Button();
            btnExcludeAll = new Button();
            btnExclude = new Button();
            btnFilterOut = new Button();
            btnFilterIn = new Button();
            btnDecendants = new Button();
            btnAncestors = new Button();
            btnIncludeAll = new Button();
            btnInclude = new Button();
            lstFilter = new ListView();
            colNameIncluded = new ColumnHeader();
            colBirthDateIncluded = new ColumnHeader();
            lblIncludedCount = new Label();
            lblIndividualCountList = new Label();
            lblListCount = new Label();
            btnFindPrev = new Button();
            btnFindNext = new Button();
            helpProvider = new HelpProvider();
            toolTipList = new ToolTip(components);
            dynamicFilterItemsElementHost = new ElementHost();
            retrieveFilterBtnElementHost = new ElementHost();
            SuspendLayout();
            // 
            // lstPerson
            // 
            lstPerson.Columns.AddRange(new ColumnHeader[] { colNameAll, colBirthDateAll });
            lstPerson.FullRowSelect = true;
            lstPerson.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lstPerson.HideSelection = false;
            resources.ApplyResources(lstPerson, "lstPerson");
            lstPerson.MultiSelect = false;
            lstPerson.Name = "lstPerson";
            helpProvider.SetShowHelp(lstPerson, (bool)resources.GetObject("lstPerson.ShowHelp"));
            lstPerson.ShowItemToolTips = true;
            lstPerson.UseCompatibleStateImageBehavior = false;
            lstPerson.View = View.Details;
            lstPerson.VirtualMode = true;
            lstPerson.RetrieveVirtualItem += lstAll_RetrieveVirtualItem;
            lstPerson.SelectedIndexChanged += lstPerson_SelectedIndexChanged;
            lstPerson.DoubleClick += lstPerson_DoubleClick;
            // 
            // colNameAll
            // 
            resources.ApplyResources(colNameAll, "colNameAll");
            // 
            // colBirthDateAll
            // 
            resources.ApplyResources(colBirthDateAll, "colBirthDateAll");
            // 
            // txtName
            // 
            resources.ApplyResources(txtName, "txtName");
            txtName.Name = "txtName";
            helpProvider.SetShowHelp(txtName, (bool)resources.GetObject("txtName.ShowHelp"));
            txtName.TextChanged += txtName_TextChanged;
            txtName.KeyDown += txtName_KeyDown;
            // 
            // lblName
            // 
            resources.ApplyResources(lblName, "lblName");
            lblName.Name = "lblName";
            helpProvider.SetShowHelp(lblName, (bool)resources.GetObject("lblName.ShowHelp"));
            // 
            // lblIndividualCountFilter
            // 
            resources.ApplyResources(lblIndividualCountFilter, "lblIndividualCountFilter");
            lblIndividualCountFilter.Name = "lblIndividualCountFilter";
            helpProvider.SetShowHelp(lblIndividualCountFilter, (bool)resources.GetObject("lblIndividualCountFilter.ShowHelp"));
            // 
            // btnOK
            // 
            resources.ApplyResources(btnOK, "btnOK");
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Name = "btnOK";
            helpProvider.SetShowHelp(btnOK, (bool)resources.GetObject("btnOK.ShowHelp"));
            btnOK.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            resources.ApplyResources(btnHelp, "btnHelp");
            btnHelp.Name = "btnHelp";
            helpProvider.SetShowHelp(btnHelp, (bool)resources.GetObject("btnHelp.ShowHelp"));
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            helpProvider.SetShowHelp(btnCancel, (bool)resources.GetObject("btnCancel.ShowHelp"));
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnExcludeAll
            // 
            resources.ApplyResources(btnExcludeAll, "btnExcludeAll");
            btnExcludeAll.Name = "btnExcludeAll";
            helpProvider.SetShowHelp(btnExcludeAll, (bool)resources.GetObject("btnExcludeAll.ShowHelp"));
            btnExcludeAll.UseVisualStyleBackColor = true;
            btnExcludeAll.Click += btnExcludeAll_Click;
            // 
            // btnExclude
            // 
            resources.ApplyResources(btnExclude, "btnExclude");
            btnExclude.Name = "btnExclude";
            helpProvider.SetShowHelp(btnExclude, (bool)resources.GetObject("btnExclude.ShowHelp"));
            btnExclude.UseVisualStyleBackColor = true;
            btnExclude.Click += btnExclude_Click;
            // 
            // btnFilterOut
            // 
            resources.ApplyResources(btnFilterOut, "btnFilterOut");
            btnFilterOut.Name = "btnFilterOut";
            helpProvider.SetShowHelp(btnFilterOut, (bool)resources.GetObject("btnFilterOut.ShowHelp"));
            btnFilterOut.UseVisualStyleBackColor = true;
            btnFilterOut.Click += btnFilterOut_Click;
            // 
            // btnFilterIn
            // 
            resources.ApplyResources(btnFilterIn, "btnFilterIn");
            btnFilterIn.Name = "btnFilterIn";
            helpProvider.SetShowHelp(btnFilterIn, (bool)resources.GetObject("btnFilterIn.ShowHelp"));
            btnFilterIn.UseVisualStyleBackColor = true;
            btnFilterIn.Click += btnFilterIn_Click;
            // 
            // btnDecendants
            // 
            resources.ApplyResources(btnDecendants, "btnDecendants");
            btnDecendants.Name = "btnDecendants";
            helpProvider.SetShowHelp(btnDecendants, (bool)resources.GetObject("btnDecendants.ShowHelp"));
            btnDecendants.UseVisualStyleBackColor = true;
            btnDecendants.Click += btnDecendants_Click;
            // 
            // btnAncestors
            // 
            resources.ApplyResources(btnAncestors, "btnAncestors");
            btnAncestors.Name = "btnAncestors";
            helpProvider.SetShowHelp(btnAncestors, (bool)resources.GetObject("btnAncestors.ShowHelp"));
            btnAncestors.UseVisualStyleBackColor = true;
            btnAncestors.Click += btnAncestors_Click;
            // 
            // btnIncludeAll
            // 
            resources.ApplyResources(btnIncludeAll, "btnIncludeAll");
            btnIncludeAll.Name = "btnIncludeAll";
            helpProvider.SetShowHelp(btnIncludeAll, (bool)resources.GetObject("btnIncludeAll.ShowHelp"));
            btnIncludeAll.UseVisualStyleBackColor = true;
            btnIncludeAll.Click += btnIncludeAll_Click;
            // 
            // btnInclude
            // 
            resources.ApplyResources(btnInclude, "btnInclude");
            btnInclude.Name = "btnInclude";
            helpProvider.SetShowHelp(btnInclude, (bool)resources.GetObject("btnInclude.ShowHelp"));
            btnInclude.UseVisualStyleBackColor = true;
            btnInclude.Click += btnInclude_Click;
            // 
            // lstFilter
            // 
            lstFilter.Columns.AddRange(new ColumnHeader[] { colNameIncluded, colBirthDateIncluded });
            lstFilter.FullRowSelect = true;
            lstFilter.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lstFilter.HideSelection = false;
            resources.ApplyResources(lstFilter, "lstFilter");
            lstFilter.MultiSelect = false;
            lstFilter.Name = "lstFilter";
            helpProvider.SetShowHelp(lstFilter, (bool)resources.GetObject("lstFilter.ShowHelp"));
            lstFilter.ShowItemToolTips = true;
            lstFilter.UseCompatibleStateImageBehavior = false;
            lstFilter.View = View.Details;
            lstFilter.VirtualMode = true;
            lstFilter.RetrieveVirtualItem += listView1_RetrieveVirtualItem;
            lstFilter.DoubleClick += lstFilter_DoubleClick;
            // 
            // colNameIncluded
            // 
            resources.ApplyResources(colNameIncluded, "colNameIncluded");
            // 
            // colBirthDateIncluded
            // 
            resources.ApplyResources(colBirthDateIncluded, "colBirthDateIncluded");
            // 
            // lblIncludedCount
            // 
            resources.ApplyResources(lblIncludedCount, "lblIncludedCount");
            lblIncludedCount.Name = "lblIncludedCount";
            helpProvider.SetShowHelp(lblIncludedCount, (bool)resources.GetObject("lblIncludedCount.ShowHelp"));
            // 
            // lblIndividualCountList
            // 
            resources.ApplyResources(lblIndividualCountList, "lblIndividualCountList");
            lblIndividualCountList.Name = "lblIndividualCountList";
            helpProvider.SetShowHelp(lblIndividualCountList, (bool)resources.GetObject("lblIndividualCountList.ShowHelp"));
            // 
            // lblListCount
            // 
            resources.ApplyResources(lblListCount, "lblListCount");
            lblListCount.Name = "lblListCount";
            helpProvider.SetShowHelp(lblListCount, (bool)resources.GetObject("lblListCount.ShowHelp"));
            // 
            // btnFindPrev
            // 
            resources.ApplyResources(btnFindPrev, "btnFindPrev");
            btnFindPrev.FlatAppearance.BorderColor = Color.FromArgb(127, 157, 185);
            btnFindPrev.Name = "btnFindPrev";
            helpProvider.SetShowHelp(btnFindPrev, (bool)resources.GetObject("btnFindPrev.ShowHelp"));
            toolTipList.SetToolTip(btnFindPrev, resources.GetString("btnFindPrev.ToolTip"));
            btnFindPrev.UseVisualStyleBackColor = true;
            btnFindPrev.Click += btnFindPrev_Click;
            // 
            // btnFindNext
            // 
            resources.ApplyResources(btnFindNext, "btnFindNext");
            btnFindNext.FlatAppearance.BorderColor = Color.FromArgb(127, 157, 185);
            btnFindNext.Name = "btnFindNext";
            helpProvider.SetShowHelp(btnFindNext, (bool)resources.GetObject("btnFindNext.ShowHelp"));
            toolTipList.SetToolTip(btnFindNext, resources.GetString("btnFindNext.ToolTip"));
            btnFindNext.UseVisualStyleBackColor = true;
            btnFindNext.Click += btnFindNext_Click;
            // 
            // dynamicFilterItemsElementHost
            // 
            resources.ApplyResources(dynamicFilterItemsElementHost, "dynamicFilterItemsElementHost");
            dynamicFilterItemsElementHost.Name = "dynamicFilterItemsElementHost";
            dynamicFilterItemsElementHost.Child = null;
            // 
            // retrieveFilterBtnElementHost
            // 
            resources.ApplyResources(retrieveFilterBtnElementHost, "retrieveFilterBtnElementHost");
            retrieveFilterBtnElementHost.Name = "retrieveFilterBtnElementHost";
            retrieveFilterBtnElementHost.Child = null;
            // 
            // PeopleFilterDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            Controls.Add(retrieveFilterBtnElementHost);
            Controls.Add(dynamicFilterItemsElementHost);
            Controls.Add(btnFindPrev);
            Controls.Add(btnFindNext);
            Controls.Add(lblListCount);
            Controls.Add(lblIncludedCount);
            Controls.Add(lstFilter);
            Controls.Add(lstPerson);
            Controls.Add(txtName);
            Controls.Add(lblIndividualCountList);
            Controls.Add(lblName);
            Controls.Add(lblIndividualCountFilter);
            Controls.Add(btnOK);
            Controls.Add(btnHelp);
            Controls.Add(btnCancel);
            Controls.Add(btnExcludeAll);
            Controls.Add(btnExclude);
            Controls.Add(btnFilterOut);
            Controls.Add(btnFilterIn);
            Controls.Add(btnDecendants);
            Controls.Add(btnAncestors);
            Controls.Add(btnIncludeAll);
            Controls.Add(btnInclude);
            helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            helpProvider.SetHelpNavigator(this, (HelpNavigator)resources.GetObject("$this.HelpNavigator"));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PeopleFilterDialog";
            helpProvider.SetShowHelp(this, (bool)resources.GetObject("$this.ShowHelp"));
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += PeopleFilterDialog_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
