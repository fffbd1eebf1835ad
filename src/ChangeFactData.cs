/*
 * Shows the facts of one fact type in a grid with a check column and applies bulk edits to the
 * checked facts: a new fact type, moving data between place and description, or a new private
 * flag. LoadFact fills the grid on the calling thread from one person's facts, or from their
 * relationships' facts for union types. LoadFacts asks the presenter for every fact of the type on
 * a pool task, and BeginInvoke carries each row and the final label update back to the UI thread.
 * The "selected people" radio opens a PeopleFilterDialog, whose person IDs fill _filterListID;
 * InnerAddRow then drops rows whose owners are not in it. OK collects the facts stored in the
 * checked rows' tags and runs the presenter's ChangeFacts on a worker thread behind a
 * ProgressDialog, and closing the hosting form cancels a shared token that stops any load still
 * running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

using FTM.Data;
using FTM.Shared;
using FTM.Shared.Controls;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

using FactComparer = MyFamily.Shared.ChronologicalFactComparer;
using DateComparer = MyFamily.Shared.FactDateComparer;

namespace FTM.UI.Common
{
    [ToolboxItem(false)]
    [SmartPart]
    public partial class ChangeFactData : UserControl, IChangeFactData, ISmartPartInfoProvider
    {
        /// <summary>
        /// True when the current fact type carries the Union flag, meaning its facts are owned by
        /// relationships rather than people; InnerAddRow and the filter setup branch on it.
        /// </summary>
        private bool _isUnionFact;
        /// <summary>
        /// Tracks which radio button the handlers last treated as selected, starting true to match
        /// radioAll's designer state, so each CheckedChanged handler acts only on a real switch and
        /// ignores the event raised for the button being unchecked.
        /// </summary>
        private bool _radioAllChecked = true;
        /// <summary>
        /// Count returned by the presenter's ChangeFacts; a value above zero turns the progress
        /// dialog's result into OK.
        /// </summary>
        private int _recordsChanged;
        /// <summary>
        /// Person IDs of the active filter; an empty list means no filter and every owner is shown.
        /// The same list instance is handed to the filter dialog and its view model, so it is
        /// always cleared and refilled in place, never replaced.
        /// </summary>
        private readonly List<int> _filterListID = new List<int>();
        /// <summary>
        /// Owner IDs of the fact passed to LoadFact, recorded when the filter dialog is first
        /// built; compared with the chosen filter to decide whether to reload just that person's
        /// facts.
        /// </summary>
        private List<int> _selectedPersons;
        /// <summary>
        /// Person and fact passed to LoadFact; both stay null when the control is only driven
        /// through LoadFacts.
        /// </summary>
        private IPerson _selectedPerson;
        private IFact _selectedFact;
        /// <summary>
        /// Fact type being edited; its name appears in the header, the loading and no-results
        /// messages, and the window title.
        /// </summary>
        private IFactType _factType;
        /// <summary>
        /// Target type chosen on OK, or null when the type is not being changed.
        /// </summary>
        private IFactType _newFactType;
        /// <summary>
        /// All facts of the type returned by the presenter, assigned on the background task.
        /// </summary>
        private IList<IFact> _facts;
        private Thread _thread;
        /// <summary>
        /// Kept index-aligned with cmbFactType.Items: entry i of this list is the type whose name
        /// sits at combo index i, which btnOk_Click relies on when it reads the selected type.
        /// </summary>
        private List<IFactType> _factTypes;
        private WorkItem _workItem;
        /// <summary>
        /// Filter dialog, created and configured only on the first use of the selected-people radio
        /// and then reused, so its initial filter is built once.
        /// </summary>
        private PeopleFilterDialog _pfd;
        /// <summary>
        /// Progress dialog for one OK run; the worker thread closes it by setting its DialogResult.
        /// </summary>
        private ProgressDialog progressDlg;
        /// <summary>
        /// Form currently hosting the control, whose Closing event is hooked to cancel loading.
        /// </summary>
        private Form parentForm;

        /// <summary>
        /// One source per control instance; it is cancelled when the hosting form closes and never
        /// recreated, so after that every load stops early.
        /// </summary>
        CancellationTokenSource tokenSource;
        CancellationToken cancellationToken;
        /// <summary>
        /// Set by LoadFact just before it checks radioSelected in code, so the CheckedChanged
        /// handler does not open the filter dialog for a switch the user did not make.
        /// </summary>
        private bool _loadFactCalled = false;
        /// <summary>
        /// Delegates created on first need and cached, so the repeated BeginInvoke calls from the
        /// loading task reuse one instance each.
        /// </summary>
        private ShowHideLoadingLableDelegate _loadingDelegate;
        private AddRowDelegate _addDelegate;
        /// <summary>
        /// Checked facts captured on the UI thread before the worker thread starts, so the worker
        /// never reads the grid.
        /// </summary>
        List<IFact> _threadFacts;
        ChangeFactMoveDataAction _threadMoveAction = ChangeFactMoveDataAction.None;
        ChangeFactPrivateAction _threadPrivateAction = ChangeFactPrivateAction.None;
        SortOrder _colDateSortOrder = SortOrder.Ascending;
        ChangeFactDataPresenter _presenter;
        /// <summary>
        /// Row index of the last click in the check column, or -1; EnableOkButton tests this row
        /// first before scanning the whole grid. It is range-checked on use because reloads clear
        /// the rows.
        /// </summary>
        int _lastCellClick = -1;

        /// <summary>
        /// Number of records the last OK run changed, for the code that hosts this view.
        /// </summary>
        public int RecordsChanged
        {
            get
            {
                return _recordsChanged;
            }
        }

        public IFactType FactType
        {
            get { return _factType; }
        }

        /// <summary>
        /// Null unless the last OK run chose a different fact type.
        /// </summary>
        public IFactType NewFactType
        {
            get { return _newFactType; }
        }

        public ChangeFactData()
        {
            InitializeComponent();
            tokenSource = new CancellationTokenSource();
            cancellationToken = tokenSource.Token;
            helpProvider.HelpNamespace = Utils.GetHelpFilePath();

            // Gives both combos a selection from the start; btnOk_Click maps index 0 to
            // MovePlaceToDescription and SetPrivate through its else branches.
            cmbMoveData.SelectedIndex = 0;
            cmbPrivateStatus.SelectedIndex = 0;
        }

        /// <summary>
        /// Overridden to hook in our custom help system
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The base class handles other command keys first; F1 is then always reported as
            // handled and opens the same help as the Help button.
            bool ret = base.ProcessCmdKey(ref msg, keyData);

            // If help was called with the F1 key, let the help provider deal with it.
            if (keyData == Keys.F1)
            {
                btnHelp_Click(null, null);
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Gets or sets the presenter for this view.
        /// </summary>
        [CreateNew]
        public ChangeFactDataPresenter Presenter
        {
            // Links the view back into the presenter and keeps its WorkItem, which is later used
            // to create the filter dialog. The CreateNew attribute asks the ObjectBuilder to
            // inject a new presenter here.
            set
            {
                _presenter = value;
                _presenter.View = this;
                _workItem = _presenter.WorkItem;
            }
        }        

        /// <summary>
        /// Loads all records of the IFact type f.FactTypeID that are
        /// owned by the specified person and displays them in a grid.
        /// </summary>
        public void LoadFact(IFact f, IPerson person)
        {
            _selectedPerson = person;
            _selectedFact = f;
            _factType = f.Type;
            // Union types keep their facts on relationships, so the branch below and InnerAddRow
            // both depend on this flag.
            _isUnionFact = (_factType.Info & FactTypeInfo.Union) == FactTypeInfo.Union;
            // If the All radio is current, switch to Selected in code, since only this person's
            // facts are shown; the flag set first keeps the radio handler from opening the filter
            // dialog.
            if (_radioAllChecked)
            {
                _loadFactCalled = true;
                radioSelected.Checked = true;
            }
            // Hides the grid and disables the buttons while rows are added; the call at the end
            // reverses this and sorts by owner.
            ShowHideLoadingLabel(true, false);
            _dataGrid.Rows.Clear();
            if (_selectedPerson != null)
            {
                List<IFact> facts = new List<IFact>();
                // For a union type the person's matching facts live on each of their
                // relationships, so they are gathered from every relationship.
                if ((_factType.Info & FactTypeInfo.Union) == FactTypeInfo.Union)
                {
                    // Add relationship fact
                    IList<IRelationship> relationships = _selectedPerson.GetRelationships(false);
                    if (relationships != null)
                    {
                        foreach (IRelationship r in relationships)
                        {
                            facts.AddRange(r.Facts.FindAll(_factType.ID));
                        }
                    }
                }
                else
                {
                    facts.AddRange(_selectedPerson.Facts.FindAll(_factType.ID));
                }
                // If the person owns no fact of this type in the collections searched, the passed
                // fact is shown alone, checked. Otherwise only the row of the passed fact starts
                // checked, matched by ID. Rows still pass through the owner filter in InnerAddRow.
                if (facts != null && facts.Count > 0)
                {
                    foreach (IFact o in facts)
                    {
                        AddRow(o, o.ID == f.ID);
                    }
                }
                else
                {
                    AddRow(f, true);
                }
            }
            else
            {
                AddRow(f, true);
            }
            // The type combo is refilled for the current type before the grid is revealed.
            LoadFactTypes();

            // Load data complete
            ShowHideLoadingLabel(false, true);
        }

        /// <summary>
        /// Loads all records of the IFact type with the specified FactType ID.
        /// </summary>
        public void LoadFacts(FactTypeID id)
        {
            // Load all records with specified type
            LoadFacts(_presenter.GetFactType(id));
        }

        /// <summary>
        /// Loads all records of the IFact type ft.
        /// </summary>
        public void LoadFacts(IFactType ft)
        {
            // Returns at once; rows arrive later from the task, and the final label update runs
            // when the task has queued them all.
            _factType = ft;
            _isUnionFact = (_factType.Info & FactTypeInfo.Union) == FactTypeInfo.Union;
            // The spinner is shown only for this asynchronous load; the no-results path later
            // clears the image.
            lblLoading.Image = FTM.Shared.GlobalResources.loading_spinner;
            ShowHideLoadingLabel(true, false);
            // The type combo is filled here on the UI thread, before the task starts touching the
            // grid.
            LoadFactTypes();
            // Passing the token means a task not yet started is skipped once the hosting form has
            // closed.
            var t = Task.Run(() => { LoadFactsThread(); }, cancellationToken);
        }      

        private void ShowHideLoadingLabel(bool visible, bool performSort)
        {
            // BeginInvoke queues the call on the UI thread without waiting. Because the rows from
            // AddRow are queued on the same control first, the final update from the loading task
            // runs after every row is already in the grid.
            if (_dataGrid.InvokeRequired)
            {
                if (_loadingDelegate == null)
                {
                    _loadingDelegate = InnerShowHideLoadingLabel;
                }
                _dataGrid.BeginInvoke(_loadingDelegate, visible, performSort);
            }
            else
            {
                InnerShowHideLoadingLabel(visible, performSort);
            }
        }

        /// <summary>
        /// Handles three states: visible true means loading; visible false with rows means done,
        /// showing the header with the row count; visible false with no rows is turned into a
        /// visible "no facts" message with the grid hidden.
        /// </summary>
        private void InnerShowHideLoadingLabel(bool visible, bool performSort)
        {
            try
            {
                bool noRows = false;
                // Example: a load that finds no facts calls this with visible false and zero rows,
                // so noRows becomes true, visible is forced back to true and the loading panel
                // stays up holding the message.
                if (!visible && _dataGrid.Rows.Count == 0)
                {
                    //No rows to display - done loading or visible is false but no rows to display, display no results label
                    noRows = true;
                    lblLoading.Image = null;
                    lblLoading.Text = string.Format(GlobalStrings.ChangeFactDataNoFactsLabel, _factType.ToString());
                    visible = true;
                    _dataGrid.Visible = false;
                }
                else if (!visible)
                {
                    //Update number of records loaded if done loading
                    lblHeader.Text = string.Format(GlobalStrings.ChangeFactDataHeaderLabelFormat, _factType.ToString(), _dataGrid.Rows.Count);
                }
                else if (visible)
                {
                    //Up date text while loading
                    lblLoading.Text = String.Format(GlobalStrings.ChangeFactDataLoadingFormat, _factType.ToString());
                }

                // Sort by owner only after a load that finished with rows.
                if (performSort && !noRows && !visible)
                {
                    _dataGrid.Sort(colOwner, ListSortDirection.Ascending);
                }

                _loadingPanel.Visible = visible;
                _dataGrid.Visible = !visible;
                // Buttons are enabled once loading ends, and also in the no-rows state so the user
                // can still close the dialog or get help.
                btnOk.Enabled = !visible | noRows;
                btnClose.Enabled = !visible | noRows;
                btnHelp.Enabled = !visible | noRows;

                // Enabling OK here is provisional; EnableOkButton turns it off again unless an
                // action box is ticked and some row is checked.
                if (btnOk.Enabled)
                {
                    //Force an update of OK button enabled state
                    EnableOkButton(false, false);
                }
                
                //If no rows on the initial load and we were filtering, reset filter state since all people will be 
                //displayed since there are no facts to list
                if (radioSelected.Checked && noRows && _filterListID.Count > 0)
                {
                    radioAll.Visible = true;
                    radioSelected.Visible = true;
                    radioItemsLabel.Visible = true;
                }
                else
                {
                    radioAll.Visible = !visible;
                    radioSelected.Visible = !visible;
                    radioItemsLabel.Visible = !visible;
                }
                btnCheckAll.Enabled = btnCheckAll.Visible = !visible;
                btnUncheckAll.Enabled = btnUncheckAll.Visible = !visible;
                chkChangeFactType.Enabled = chkChangeFactType.Visible = !visible;
                chkMoveData.Enabled = chkMoveData.Visible = !visible;
                chkChangePrivateStatus.Enabled = chkChangePrivateStatus.Visible = !visible;
                // Each combo becomes usable only when loading is over and its action checkbox is
                // ticked.
                cmbFactType.Enabled = !visible && chkChangeFactType.Checked;
                cmbMoveData.Enabled = !visible && chkMoveData.Checked;
                cmbPrivateStatus.Enabled = !visible && chkChangePrivateStatus.Checked;

                // The combos are hidden while loading and in the no-rows state.
                cmbFactType.Visible = cmbMoveData.Visible = cmbPrivateStatus.Visible = !noRows && !visible;
                lblHeader.Visible = !visible;
                divider.Visible = !visible;                
            }
            catch (Exception)
            {
            }
        }

        private void LoadFactsThread()
        {
            // Runs on a pool thread, so the presenter query happens off the UI thread; every row
            // is added already checked.
            _facts = this._presenter.GetFacts(_factType.ID);
            if (_facts != null && _facts.Count > 0)
            {
                foreach (IFact o in _facts)
                {
                    // Checked between facts so a closed form stops the loop; returning here also
                    // skips the final label update.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }
                    AddRow(o, true);
                }
            }
            // Load data complete
            ShowHideLoadingLabel(false, true);
        }

        private void AddRow(IFact f, bool check)
        {
            // Same marshaling as ShowHideLoadingLabel: from the loading task each row is queued on
            // the UI thread, while calls from the UI thread add the row directly.
            if (_dataGrid.InvokeRequired)
            {
                if (_addDelegate == null)
                {
                    _addDelegate = InnerAddRow;
                }
                _dataGrid.BeginInvoke(_addDelegate, f, check);
            }
            else
            {
                InnerAddRow(f, check);
            }
        }

        private void InnerAddRow(IFact f, bool check)
        {
            // Checked again here because rows queued before cancellation can still run after the
            // form starts closing.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            //Get the owner name
            string ownersName = string.Empty;
            // A row is added only when an owner name is found. Facts that are not IOwned, have no
            // owner, or whose owner fails the filter end with an empty or null name and are
            // skipped.
            var owned = f as IOwned;
            if (owned != null && owned.Owner != null)
            {
                if (!_isUnionFact)
                {
                    var owner = owned.Owner as IPerson;
                    if (owner != null)
                    {
                        // An empty filter admits every owner; otherwise the person's ID must be in
                        // the filter list.
                        if (_filterListID.Count == 0 || _filterListID.Contains((int)owner.ID))
                        {
                            ownersName = owner.Name.ToString();
                        }
                        else
                        {
                            ownersName = null;
                        }
                    }
                }
                else
                {
                    var relationship = owned.Owner as IRelationship;
                    if (relationship != null)
                    {
                        if (relationship.Primary != null && relationship.Secondary != null)
                        {
                            // A relationship fact passes the filter when either partner's ID is
                            // listed; with both partners present the names use the "fL" format
                            // joined by " / ", while a single partner uses the default name text.
                            if (_filterListID.Count == 0 || _filterListID.Contains((int)relationship.Primary.ID) || _filterListID.Contains((int)relationship.Secondary.ID))
                            {
                                ownersName = relationship.Primary.Name.ToString("fL") + " / " + relationship.Secondary.Name.ToString("fL");
                            }
                        }
                        else if (relationship.Primary != null)
                        {
                            if (_filterListID.Count == 0 || _filterListID.Contains((int)relationship.Primary.ID))
                            {
                                ownersName = relationship.Primary.Name.ToString();
                            }
                        }
                        else if (relationship.Secondary != null)
                        {
                            if (_filterListID.Count == 0 || _filterListID.Contains((int)relationship.Secondary.ID))
                            {
                                ownersName = relationship.Secondary.Name.ToString();
                            }
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(ownersName))
            {
                // Values follow the column order set up in the designer: check, owner, date,
                // place, description, private; an empty string is used for a missing date or
                // place.
                int index = _dataGrid.Rows.Add(
                    check,
                    ownersName,
                    f.Date != null ? f.Date.ToString() : "",
                    f.Place != null && f.Place.Name != null ? f.Place.Name.ToString() : "",
                    f.Text,
                    f.IsPrivate ? GlobalStrings.Yes : string.Empty);
                // We need to be able to sort date like it was a fact object
                _dataGrid.Rows[index].Cells[0].Tag = f;
            }
        }

        /// <summary>
        /// Lists every type the presenter offers except the current type and the Change,
        /// SourceCitation and Relationship types. When the presenter returns nothing the combo
        /// stays empty, its index stays -1, and btnOk_Click then cannot pick a new type.
        /// </summary>
        private void LoadFactTypes()
        {
            cmbFactType.Items.Clear();
            var facttypes = _presenter.GetFactTypes(_factType);
            if (facttypes != null && facttypes.Count > 0)
            {
                _factTypes = new List<IFactType>(facttypes.Count);
                foreach (var ft in facttypes)
                {
                    // Exclude this type and the following
                    if (ft.ID != _factType.ID &&
                        ft.ID != FactTypeID.Change &&
                        ft.ID != FactTypeID.SourceCitation &&
                        ft.ID != FactTypeID.Relationship)
                    {
                        _factTypes.Add(ft);
                        cmbFactType.Items.Add(ft.ToString());
                    }
                }
                if (cmbFactType.Items.Count > 0)
                {
                    cmbFactType.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// For WindowSmartPartInfo, or any type it can be assigned to, describes a modal, sizable
        /// 700 by 500 window with a 500 by 350 minimum, centered on its parent, with btnClose as
        /// cancel button; extra form properties are passed by name in Keys. Any other info type is
        /// built with its default constructor.
        /// </summary>
        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            ISmartPartInfo ispi;
            if (smartPartInfoType.IsAssignableFrom(typeof(Microsoft.Practices.SmartClient.Library.Workspaces.WindowSmartPartInfo)))
            {
                Microsoft.Practices.SmartClient.Library.Workspaces.WindowSmartPartInfo wspi = new Microsoft.Practices.SmartClient.Library.Workspaces.WindowSmartPartInfo();
                wspi.Modal = true;
                wspi.MinimizeBox = false;
                wspi.MaximizeBox = false;
                wspi.ControlBox = true;
                wspi.Width = 700;
                wspi.Height = 500;
                wspi.Keys["FormBorderStyle"] = FormBorderStyle.Sizable;
                wspi.Keys["CancelButton"] = btnClose;
                wspi.Keys["MinimumSize"] = new Size(500, 350);
                wspi.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
                wspi.Keys["ShowInTaskBar"] = false;
                wspi.Keys["ShowIcon"] = false;
                ispi = wspi;
            }
            else
            {
                ispi = Activator.CreateInstance(smartPartInfoType) as ISmartPartInfo;
            }
            // The title uses an empty type name when no fact type has been loaded yet.
            ispi.Title = string.Format(GlobalStrings.ChangeFactDataTitleFormat, _factType != null ? _factType.ToString() : "");
            return ispi;
        }

        #region FTM Button Click Events

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Uses the help file path set in the constructor and the keyword and navigator the
            // designer set on this control, then returns focus to OK.
            HelpUtility.ShowHelp(
                helpProvider.HelpNamespace,
                helpProvider.GetHelpNavigator(this),
                helpProvider.GetHelpKeyword(this));
            btnOk.Focus();
        }

        #endregion

        #region FTM UI - Check/Uncheck events

        /// <summary>
        /// Handles the Click event of the btnUncheckAll control.
        /// </summary>
        private void btnUncheckAll_Click(object sender, EventArgs e)
        {
            // Clears every check and forces OK off.
            if (_dataGrid.Rows != null && _dataGrid.Rows.Count > 0)
            {
                for (int i = 0; i < _dataGrid.Rows.Count; i++)
                {
                    _dataGrid.Rows[i].Cells[0].Value = false;
                }
                EnableOkButton(false, true);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnCheckAll control.
        /// </summary>
        private void btnCheckAll_Click(object sender, EventArgs e)
        {
            // Checks every row and forces OK on, but EnableOkButton still leaves it disabled when
            // no action checkbox is ticked.
            if (_dataGrid.Rows != null && _dataGrid.Rows.Count > 0)
            {
                for (int i = 0; i < _dataGrid.Rows.Count; i++)
                {
                    _dataGrid.Rows[i].Cells[0].Value = true;
                }
                EnableOkButton(true, true);
            }

        }
        #endregion

        #region FTM UI - Form Control state events

        /// <summary>
        /// Handles the Click event of the chkChangeFactType control.
        /// </summary>
        private void chkChangeFactType_Click(object sender, EventArgs e)
        {
            // Each action checkbox enables its combo, then OK is re-evaluated from the grid
            // without forcing.
            cmbFactType.Enabled = chkChangeFactType.Checked;
            //use lastCellClick for OK state
            EnableOkButton(false, false);
        }

        /// <summary>
        /// Handles the Click event of the chkMoveData control.
        /// </summary>
        private void chkMoveData_Click(object sender, EventArgs e)
        {
            cmbMoveData.Enabled = chkMoveData.Checked;
            //use lastCellClick for OK state
            EnableOkButton(false, false);
        }

        private void chkChangePrivateStatus_Click(object sender, EventArgs e)
        {
            cmbPrivateStatus.Enabled = chkChangePrivateStatus.Checked;
            //use lastCellClick for OK state
            EnableOkButton(false, false);
        }

        #endregion

        #region FTM UI - Commit Changes

        /// <summary>
        /// Handles the Click event of the btnOk control.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // Nothing happens unless the grid has rows, at least one action is ticked, and at
            // least one row is checked.
            if (_dataGrid.Rows.Count > 0)
            {
                if (chkMoveData.Checked || chkChangeFactType.Checked || chkChangePrivateStatus.Checked)
                {
                    _threadFacts = new List<IFact>(_dataGrid.Rows.Count);
                    for (int i = 0; i < _dataGrid.Rows.Count; i++)
                    {
                        // Equals against a boxed true treats null or unset cell values as
                        // unchecked; the fact comes from the tag InnerAddRow stored on the row.
                        if (Equals(_dataGrid.Rows[i].Cells[0].Value, true) && _dataGrid.Rows[i].Cells[0].Tag != null)
                        {
                            _threadFacts.Add(_dataGrid.Rows[i].Cells[0].Tag as IFact);
                        }
                    }

                    if (_threadFacts != null && _threadFacts.Count > 0)
                    {
                        _newFactType = null;
                        _threadMoveAction = ChangeFactMoveDataAction.None;
                        _threadPrivateAction = ChangeFactPrivateAction.None;
                        if (chkChangePrivateStatus.Checked)
                        {
                            // Private combo: index 1 clears the private flag, any other index sets
                            // it.
                            if (cmbPrivateStatus.SelectedIndex == 1)
                            {
                                _threadPrivateAction = ChangeFactPrivateAction.SetNotPrivate;
                            }
                            else
                            {
                                _threadPrivateAction = ChangeFactPrivateAction.SetPrivate;
                            }
                        }
                        if (chkMoveData.Checked)
                        {
                            // Move combo: index 1 moves description to place, index 2 swaps them,
                            // any other index (0 by default) moves place to description.
                            if (cmbMoveData.SelectedIndex == 1)
                            {
                                _threadMoveAction = ChangeFactMoveDataAction.MoveDescriptionToPlace;
                            }
                            else if (cmbMoveData.SelectedIndex == 2)
                            {
                                _threadMoveAction = ChangeFactMoveDataAction.SwapPlaceAndDescription;
                            }
                            else
                            {
                                _threadMoveAction = ChangeFactMoveDataAction.MovePlaceToDescription;
                            }
                        }
                        // A new type is chosen only when the combo has a selection whose type
                        // differs from the current one; otherwise _newFactType stays null.
                        if (chkChangeFactType.Checked && cmbFactType.SelectedIndex > -1 && 
                            _factTypes[cmbFactType.SelectedIndex].ID != _factType.ID)
                        {
                            _newFactType = _factTypes[cmbFactType.SelectedIndex];
                        }
                        List<string> completeProgressLabel = new List<string>();
                        // Passed to the progress dialog as its completion label, together with the
                        // formatted message from resources.
                        completeProgressLabel.Add(
                            "comp|%c+||" + GlobalStrings.ChangeFactDataCompleteProgressLabelFormat);
                        Thread th = new Thread((ThreadStart)ChangingFactsThread);
                        // The worker takes the UI thread's culture so any localized text it
                        // produces matches the dialog, and runs as a background thread so it does
                        // not keep the process alive.
                        th.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        th.IsBackground = true;
                        // The dialog gets the worker thread and uses the checked-fact count as its
                        // total; it cannot be cancelled and blocks here until the worker sets its
                        // result.
                        progressDlg =
                            new ProgressDialog(
                                GlobalStrings.Progress, false, _threadFacts.Count, th,
                                completeProgressLabel.ToArray());
                        progressDlg.SetCancellable(false);
                        progressDlg.StartPosition = FormStartPosition.CenterParent;
                        progressDlg.ShowDialog(Parent);
                    }
                }
            }
        }

        /// <summary>
        /// Auto-save is suspended for the whole batch and resumed in the finally block even if
        /// ChangeFacts throws, which is then swallowed.
        /// </summary>
        private void ChangingFactsThread()
        {
            _presenter?.DataService?.SuspendAutoSaveAllChanges();
            try
            {
                _recordsChanged = _presenter.ChangeFacts(_threadFacts, _newFactType, _threadMoveAction, _threadPrivateAction);
            }
            catch (Exception)
            {
            }
            finally
            {
                _presenter?.DataService?.ResumeAutoSaveAllChanges();

                // Setting DialogResult closes the modal progress dialog; OK means at least one
                // record changed, otherwise Cancel.
                progressDlg.DialogResult = _recordsChanged > 0 ? DialogResult.OK : DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Progress callback during ChangeFacts: moves the bar to current; the total was already
        /// given when the dialog was built.
        /// </summary>
        public void UpdatedRecordsProcessed(int current, int total)
        {
            progressDlg.SetPosition(current);
        }

        #endregion

        #region FTM UI - Filter Events

        /// <summary>
        /// Acts only on the switch from All to Selected, and opens the filter dialog unless
        /// LoadFact made the switch. The flag is cleared on every call so it never outlives the one
        /// switch it was set for.
        /// </summary>
        private void radioSelected_CheckedChanged(object sender, EventArgs e)
        {
            if (_radioAllChecked)
            {
                _radioAllChecked = false;
                if (!_loadFactCalled)
                {
                    radioSelected_MouseClick(null, null); //Call dialog to select filter
                }
            }
            _loadFactCalled = false;
        }

        /// <summary>
        /// Called here with null arguments from radioSelected_CheckedChanged, and only does
        /// anything while Selected is checked.
        /// </summary>
        private void radioSelected_MouseClick(object sender, MouseEventArgs e)
        {
            if (radioSelected.Checked)
            {
                DialogResult result;
                if (_pfd == null)
                {
                    _pfd = _workItem.Items.AddNew<PeopleFilterDialog>();
                    _pfd.FilterList = null;

                    // On first use the filter view model is seeded with the owner of the selected
                    // fact, or both partners for a union fact, so the dialog opens with that
                    // person or couple already filtered.
                    var vm = new FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem("Untitled", new List<int>(), 0);

                    if (_selectedFact != null)
                    {
                        _selectedPersons = new List<int>();
                        _filterListID.Clear();
                        if (_selectedFact is IOwned owned)
                        {
                            if (!_isUnionFact)
                            {
                                var l_owner = owned.Owner as IPerson;
                                if (l_owner != null)
                                {
                                    _selectedPersons.Add((int)l_owner.ID);
                                    _filterListID.Add((int)l_owner.ID);
                                    AddFilterForPersonID(vm, l_owner.ID);
                                }
                            }
                            else
                            {
                                var relationship = owned.Owner as IRelationship;
                                if (relationship != null)
                                {
                                    if (relationship.Primary != null)
                                    {
                                        _selectedPersons.Add((int)relationship.Primary.ID);
                                        _filterListID.Add((int)relationship.Primary.ID);

                                        AddFilterForPersonID(vm, relationship.Primary.ID);
                                    }

                                    if (relationship.Secondary != null)
                                    {
                                        _selectedPersons.Add((int)relationship.Secondary.ID);
                                        _filterListID.Add((int)relationship.Secondary.ID);
                                        AddFilterForPersonID(vm, relationship.Secondary.ID);
                                    }
                                }
                            }
                        }
                        if (_filterListID.Count > 0)
                        {
                            _pfd.FilterList = _filterListID;
                        }

                    }

                    vm.FilteredList = _filterListID;

                    _pfd.ViewModel = vm;

                    _pfd.DataManager = _presenter.DataService;
                    
                    FTM.Data.FtmPersonManager personManager = (FTM.Data.FtmPersonManager)_presenter.DataService.People;
                    // Chooses LastNameFirstH when any of the AKA, title or married-name display
                    // options is on, else LastNameFirst, for the person lists shown in the dialog.
                    var sortOrder = (Settings.Default.NameOptionsUseAKA || Settings.Default.NameOptionsUseTitle || Settings.Default.NameOptionsUseMarriedName) ? FtmPersonSortOrder.LastNameFirstH : FtmPersonSortOrder.LastNameFirst;
                    var task = personManager.GetSortedBySortOrder(sortOrder, FtmSortDirection.Ascending, PersonFormatInfo.Default);
                    var task2 = personManager.GetSortedBySortOrder(sortOrder, FtmSortDirection.Ascending, PersonFormatInfo.Default);
                    _pfd.SetPersonListTask(task, task2);
                }
                result = _pfd.ShowDialog(this);
                // Only an OK result with a non-empty list replaces the current filter.
                if (result == DialogResult.OK && _pfd.FilterList != null && _pfd.FilterList.Count > 0)
                {
                    _filterListID.Clear();
                    _filterListID.AddRange(_pfd.FilterList);
                }
                // An empty filter or a cancelled dialog sends the radios back to All, whose
                // handler reloads every fact of the type.
                if (_filterListID.Count == 0 || result == DialogResult.Cancel)
                {
                    radioAll.Checked = true;
                    return;
                }
                else
                {
                    if (result == DialogResult.OK)
                    {
                        _radioAllChecked = false;

                        //Clear the row so the load methods trigger a reload
                        _dataGrid.Rows.Clear();
                        ShowHideLoadingLabel(true, false);
                        bool showSelectedFactsOnly = false;
                        // If the chosen filter is exactly the selected fact's owners, only that
                        // person's facts are reloaded via LoadFact. Example: selected fact owned
                        // by person 12 and filter [12] gives equal counts and a full match; filter
                        // [12, 40] differs in count, so all facts load in the background and
                        // InnerAddRow filters them.
                        if (_selectedFact != null && _selectedPersons != null && _selectedPersons.Count == _filterListID.Count)
                        {
                            bool math = true;
                            foreach (var i in _filterListID)
                            {
                                if (!_selectedPersons.Contains(i))
                                {
                                    math = false;
                                    break;
                                }
                            }
                            if (math)
                            {
                                LoadFact(_selectedFact, _selectedPerson);
                                showSelectedFactsOnly = true;
                            }
                        }
                        if (!showSelectedFactsOnly)
                        {
                            LoadFacts(_factType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a dynamic filter item whose query selects just the given person ID and adds it to
        /// the view model; the remaining constructor arguments are fixed values.
        /// </summary>
        private void AddFilterForPersonID(FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem filter, PersonID iD)
        {
            filter.AddItem(new FTM.UI.Common.PeopleCollection.DynamicFilterItemVM(_presenter.DataService, -1, "{\"SchemaVersion\": \"1.0\", \"Platform\": \"Win\",\"PersonID\":" + iD.ToString() + ",\"Type\": 1}", "SELECT " + iD.ToString() + " AS ID", 0, 0, true, 0, (FTM.Data.DB.TableIDMask)0L, -1));
        }

        /// <summary>
        /// Acts only on the switch from Selected back to All; the event raised when All is
        /// unchecked finds the flag already true and is ignored.
        /// </summary>
        private void radioAll_CheckedChanged(object sender, EventArgs e)
        {
            if (!_radioAllChecked)
            {
                _radioAllChecked = true;
                radioAll_MouseClick(null, null);
            }
        }

        private void radioAll_MouseClick(object sender, MouseEventArgs e)
        {
            // Reloads when a filter is active, or when the filter dialog was never opened but
            // LoadFact limited the grid to one person; clearing the filter lets every owner
            // through.
            if (_filterListID.Count > 0 || (_pfd == null && _selectedFact != null))
            {
                _filterListID.Clear();
                //Clear the row so the load methods trigger a reload
                _dataGrid.Rows.Clear();
                ShowHideLoadingLabel(true, false);
                LoadFacts(_factType);
            }
        }
        #endregion

        #region FTM UI - Sort methods

        private void _dataGrid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            // Default sorting compares cell text, which would misorder dates, so rows of the date
            // column are compared through the facts in their tags instead.
            if (e.Column == colDate)
            {
                Cursor = Cursors.WaitCursor; //Show user that sort is taking a long time
                // Each pair of date rows is compared by their facts with DateRowComparer; the grid
                // applies the direction chosen by the header click.
                e.SortResult = new DateRowComparer(SortOrder.Ascending).Compare(_dataGrid.Rows[e.RowIndex1], _dataGrid.Rows[e.RowIndex2]);
                e.Handled = true;
                Cursor = Cursors.Default;
            }
            else
            {
                //Reset sort glyph for Date column
                colDate.HeaderCell.SortGlyphDirection = SortOrder.None;
            }
        }

        class DateRowComparer : System.Collections.IComparer
        {
            /// <summary>
            /// Static, so it is shared by every instance: the most recently constructed comparer
            /// sets the order for all. Here it is always built with Ascending, keeping it at 1, and
            /// the grid applies the clicked direction itself.
            /// </summary>
            static int sortOrderModifier = 1;
            private IComparer<IFact> _chronoComparer = new FactComparer();
            private IComparer<IFact> _dateComparer = new DateComparer();            

            public DateRowComparer(SortOrder sortOrder)
            {
                if (sortOrder == SortOrder.Descending)
                {
                    sortOrderModifier = -1;
                }
                else if (sortOrder == SortOrder.Ascending)
                {
                    sortOrderModifier = 1;
                }
            }

            /// <summary>
            /// Rows without a fact tag sort after rows that have one. Facts with equal dates fall
            /// back to the chronological comparer, and the result is multiplied by the shared order
            /// modifier.
            /// </summary>
            public int Compare(object a, object b)
            {
                IFact sortFactA = ((DataGridViewRow)a).Cells[0].Tag as IFact;
                IFact sortFactB = ((DataGridViewRow)b).Cells[0].Tag as IFact;

                // Check for null rows
                if (sortFactA == null && sortFactB == null)
                {
                    return 0;
                }
                if (sortFactA == null)
                {
                    return 1;
                }
                if (sortFactB == null)
                {
                    return -1;
                }

                int retVal = _dateComparer.Compare(sortFactA, sortFactB);
                // If dates are the same, compare chronologically
                if (retVal == 0)
                {
                    retVal = _chronoComparer.Compare(sortFactA, sortFactB);
                }

                return sortOrderModifier * retVal;
            }
        }
        #endregion
        #region FTM UI - Data Grid Control methods

        private void _dataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // The grid and check column are read-only, so the check is toggled here; a null value
            // toggles to true, and header clicks with row index -1 are ignored.
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                _lastCellClick = e.RowIndex;
                _dataGrid.Rows[e.RowIndex].Cells[0].Value = !Equals(_dataGrid.Rows[e.RowIndex].Cells[0].Value, true);
                // The enableIt argument is ignored when force is false; OK is re-evaluated from
                // the grid.
                EnableOkButton(true, false);
            }
        }

        /// <summary>
        /// With no action box ticked OK is always off. With force, enableIt decides. Otherwise an
        /// enabled OK stays on only while some row is checked, and a disabled OK turns on once any
        /// row is checked. Example: OK enabled, row 3 just unchecked, so the fast check fails, the
        /// scan finds row 5 checked and OK stays on.
        /// </summary>
        private void EnableOkButton(bool enableIt, bool force)
        {
            // Do we have something to do?
            if (!(chkChangeFactType.Checked || chkChangePrivateStatus.Checked || chkMoveData.Checked))
            {
                btnOk.Enabled = false;
                return;
            }

            // Are we forcing a change?
            if (force)
            {
                btnOk.Enabled = enableIt;
                return;
            }

            // Just check the data grid                
            if (btnOk.Enabled)
            {
                // Are we turning it Off?
                // Best case - The last row checked was checked
                bool enabled = false;
                if (_lastCellClick > -1 && _lastCellClick < _dataGrid.Rows.Count)
                {
                    enabled = Equals(_dataGrid.Rows[_lastCellClick].Cells[0].Value, true);
                }

                // Worst case - Go through each row to see if there is a check mark
                if (!enabled)
                {
                    for (int i = 0; i < _dataGrid.Rows.Count; i++)
                    {
                        if (Equals(_dataGrid.Rows[i].Cells[0].Value, true))
                        {
                            enabled = true;
                            break;
                        }
                    }
                }
                if (!enabled)
                {
                    btnOk.Enabled = false;
                }
            }
            else
            {
                // Are we turning it On?
                if (_lastCellClick > -1 && _lastCellClick < _dataGrid.Rows.Count && Equals(_dataGrid.Rows[_lastCellClick].Cells[0].Value, true))
                {
                    btnOk.Enabled = true;
                    return;
                }
                // Just go throught the rows
                for (int i = 0; i < _dataGrid.Rows.Count; i++)
                {
                    if (Equals(_dataGrid.Rows[i].Cells[0].Value, true))
                    {
                        btnOk.Enabled = true;
                        break;
                    }
                }
            }

            return;
        }

        #endregion

        #region FTM UI - Form Closing Event

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Unhooks from the previous form before hooking the new one so the handler is never
            // attached twice; FindForm returns null once the control is detached.
            if (parentForm != null)
                parentForm.Closing -= OnParentFormClosing;

            parentForm = FindForm();

            if (parentForm != null)
                parentForm.Closing += OnParentFormClosing;
        }

        /// <summary>
        /// Unhooks itself and cancels the shared token so loading stops adding rows to a closing
        /// form.
        /// </summary>
        private void OnParentFormClosing(object sender, CancelEventArgs e)
        {
            parentForm.Closing -= OnParentFormClosing;
            parentForm = null;
            tokenSource?.Cancel();
        }
        #endregion
        #region FTM UI - Close Form

        protected override void Dispose(bool disposing)
        {
            // The presenter and designer components are released only on an explicit dispose.
            if (disposing)
            {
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
        #endregion

        #region Threadsafe Datagrid Add Helpers

        /// <summary>
        /// Signatures match InnerAddRow and InnerShowHideLoadingLabel so the cached delegates can
        /// be passed to BeginInvoke.
        /// </summary>
        private delegate void AddRowDelegate(IFact f, bool check);
        private delegate void ShowHideLoadingLableDelegate(bool visible, bool performSort);

        #endregion
    }
}
