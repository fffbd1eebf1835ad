/*
 * Lets the user choose what a media item is linked to: one person, a gathered set of people, one
 * fact of a person (including the facts of that person's relationships), or a place. On Load the
 * presenter supplies a sorted people list and a place list, which the two virtual list views read
 * row by row on demand. Clicking a person, typing find text or pressing find previous or next all
 * end in SelectListViewItem, which also refills the fact list; Include, Exclude and Family fill
 * lstPersons, and _personsInList tracks the IDs in it. CheckForBtnOkEnabled runs after each change
 * so OK is enabled only when the current mode has a target, and btnOK_Click then sets
 * MediaContainer or MediaContainerList for the caller. The window size is saved to Settings on
 * resize and read back when the host asks for window info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared.Controls;
using Microsoft.Practices.ObjectBuilder;
using FTM.Shared;
using System.Drawing;
using FTM.Data.Sort;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System.Reflection;
using System.ComponentModel;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library.Workspaces;

namespace FTM.UI.Common
{
    #region Class MediaLinkToPersonPlaceDialog

    /// <summary>
    /// This class defines a dialog used to associate a media file with a person
    /// or to a place, fact, or source detail
    /// It implements the IMediaLinkToPersonPlaceDialog interface
    /// </summary>
    [SmartPart]
    [ToolboxItem(false)]
    public partial class MediaLinkToPersonPlaceDialog : UserControl, IMediaLinkToPersonPlaceDialog, ISmartPartInfoProvider, ISearchUIInterface
    {
        #region Fields

        /// <summary>
        /// Sorted people that back the virtual lstPeople, read by row index; it is set by Load,
        /// disposed when the control is disposed, and null before loading and after disposal.
        /// </summary>
        private IFtmPersonSortedList _sortedPeopleList;
        /// <summary>
        /// Places that back the virtual lstPlaces by row index; it starts empty so that its Count
        /// is 0 until Load replaces it.
        /// </summary>
        private List<IPlace> _places = new List<IPlace>();
        /// <summary>
        /// True only while the constructor runs, so that SizeChanged events raised while the layout
        /// is built do not overwrite the saved dialog size.
        /// </summary>
        private bool _initializing;
        /// <summary>
        /// Row last chosen through SelectListViewItem; find previous and find next start their
        /// search one row before or after it.
        /// </summary>
        private int _selectedIndex;
        /// <summary>
        /// Minimum widths in pixels that the two lstPersons columns may not go below, for column 0
        /// and column 1 respectively.
        /// </summary>
        private const int _minpcolNameWidth = 120;
        private const int _minpcolBirthDateWidth = 75;
        private FindPersonManager _findPersonManager;
        /// <summary>
        /// Person whose facts are shown in lstFacts, set each time SelectListViewItem loads a row.
        /// </summary>
        private IPerson _personSelected;
        /// <summary>
        /// Re-entry guard for SelectListViewItem: marking a row Selected there raises
        /// SelectedIndexChanged, which calls SelectListViewItem again, and the guard makes that
        /// nested call do nothing.
        /// </summary>
        private bool bSelecting;
        /// <summary>
        /// IDs of the people now in lstPersons, kept in step with its items so that a person can be
        /// added only once.
        /// </summary>
        private HashSet<int> _personsInList = new HashSet<int>();
        /// <summary>
        /// Injected through the Presenter setter and disposed together with the designer
        /// components.
        /// </summary>
        private MediaLinkToPersonPlaceDialogPresenter _presenter;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public MediaLinkToPersonPlaceDialog()
        {
            // Set before InitializeComponent and cleared after it, so the SizeChanged handler
            // skips saving the size during setup.
            _initializing = true;
            InitializeComponent();
            btnFindPrev.Image = GlobalResources.NavStackBackButton;
            btnFindNext.Image = GlobalResources.NavStackForwardButton;
            helpProvider.HelpNamespace = Utils.GetHelpFilePath();
            _initializing = false;
            // The people list is owned by this control and released when the control is disposed.
            Disposed += MediaLinkToPersonPlaceDialog_Disposed;
            // The manager is given this control, which implements ISearchUIInterface; SearchResult
            // below is the member that receives a found row index.
            _findPersonManager = new FindPersonManager(this);
        }

        /// <summary>
        /// Disposes the people list and clears the field, so that a second Disposed event finds
        /// null and does nothing.
        /// </summary>
        private void MediaLinkToPersonPlaceDialog_Disposed(object sender, EventArgs e)
        {
            if (_sortedPeopleList != null)
            {
                _sortedPeopleList.Dispose();
                _sortedPeopleList = null;
            }
        }

        #endregion Constructors

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // F1 always opens help and counts as handled, even when the base class did not handle
            // the key; every other key keeps the base result.
            bool handled = base.ProcessCmdKey(ref msg, keyData);
            if (keyData == Keys.F1)
            {
                btnHelp_Click(null, null);
                handled = true;
            }
            return handled;
        }

        /// <summary>
        /// This is a hack to make the dialog show up as a modal dialog
        /// </summary>
        /// <param name="smartPartInfoType"></param>
        /// <returns></returns>
        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            // When the requested type accepts a WindowSmartPartInfo, builds a modal window that
            // can be resized but not minimized or maximized, sized from the saved setting, with OK
            // and Cancel as accept and cancel buttons, a minimum of 720 by 400, centred on its
            // parent and kept off the taskbar; any other type is created through its parameterless
            // constructor.
            ISmartPartInfo View;
            if (smartPartInfoType.IsAssignableFrom(typeof(WindowSmartPartInfo)))
            {
                var windowSmartPartInfo = new WindowSmartPartInfo();
                windowSmartPartInfo.Modal = true;
                windowSmartPartInfo.ControlBox = true;
                windowSmartPartInfo.MinimizeBox = false;
                windowSmartPartInfo.MaximizeBox = false;
                windowSmartPartInfo.Width = Settings.Default.MediaLinkToPersonPlaceDialogSize.Width;
                windowSmartPartInfo.Height = Settings.Default.MediaLinkToPersonPlaceDialogSize.Height;
                windowSmartPartInfo.Keys["AcceptButton"] = btnOK;
                windowSmartPartInfo.Keys["CancelButton"] = btnCancel;
                windowSmartPartInfo.Keys["MinimumSize"] = new Size(720, 400);
                windowSmartPartInfo.Keys["FormBorderStyle"] = FormBorderStyle.Sizable;
                windowSmartPartInfo.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
                windowSmartPartInfo.Keys["ShowInTaskBar"] = false;
                windowSmartPartInfo.Keys["ShowIcon"] = false;
                View = windowSmartPartInfo;
            }
            else
            {
                View = Activator.CreateInstance(smartPartInfoType) as ISmartPartInfo;
            }

            // The title stays empty unless MediaItems has been set, in which case the shared
            // universal title is used.
            View.Description = string.Empty;
            View.Title = string.Empty;
            if (this.MediaItems != null)
            {
                View.Title = GlobalStrings.MediaLinkUniversalTitle;
            }
            return View;
        }

        /// <summary>
        /// Sets the presenter associated with this form
        /// </summary>
        [CreateNew]
        public MediaLinkToPersonPlaceDialogPresenter Presenter
        {
            // Links the presenter to this view in both directions; the value must not be null,
            // because its View is assigned straight away.
            set
            {
                _presenter = value;
                _presenter.View = this;
            }
        }

        /// <summary>
        /// Holds a reference to the syncworks Media object selected
        /// </summary>
        public IList<IMedia> MediaItems { get; set; }

        /// <summary>
        /// Holds a reference to the Media object selected
        /// </summary>
        public IMediaContainer MediaContainer { get; private set; }

        /// <summary>
        /// Set only when OK is clicked in person-only mode and the gathered list holds a number of
        /// people other than one; with exactly one, MediaContainer is set instead.
        /// </summary>
        public IList<IMediaContainer> MediaContainerList { get; private set; }

        /// <summary>
        /// Sets whether we should link media to the selected person by default
        /// </summary>
        public bool LinkPerson
        {
            // Sets both radio buttons, so that each raises CheckedChanged and the matching list is
            // shown.
            set
            {
                rbtnLinkPerson.Checked = value;
                rbtnLinkPlace.Checked = !value;
            }
        }

        #region Form

        /// <summary>
        /// Shows a wait cursor, loads people and then places through the presenter, and sizes each
        /// virtual list to its count; if loading throws, the rest of Load still runs with whatever
        /// was loaded by then.
        /// </summary>
        private async void MediaLinkToPersonPlaceDialog_Load(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            try
            {
                _sortedPeopleList = await _presenter.LoadPeople();
                // A null people list gives zero rows.
                lstPeople.VirtualListSize = _sortedPeopleList?.Count ?? 0;
                _places = await _presenter.LoadPlaces();
                lstPlaces.VirtualListSize = _places.Count;
            }
            catch (Exception)
            {
            }

            // Preselects the person linked last time if that person is still in the list, and
            // otherwise the first row; for example, a last-linked person at index 42 gives
            // selectIndex 42. Adding to SelectedIndices raises SelectedIndexChanged, which loads
            // that person's facts.
            if (_sortedPeopleList?.Count > 0)
            {
                var selectIndex = 0;
                var person = _presenter.LastPersonLinked;
                if ((person != null) && _sortedPeopleList.Contains(person.ID))
                {
                    selectIndex = _sortedPeopleList.IndexOf(person.ID);
                }
                lstPeople.SelectedIndices.Clear();
                lstPeople.SelectedIndices.Add(selectIndex);
            }

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// This event is fired when the Link type is changed to or from Person
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnLinkPerson_CheckedChanged(object sender, EventArgs e)
        {
            // The handler does not read Checked; it applies the person layout on every call,
            // whether the button was checked or unchecked, and enables the fact and source panel.
            lstPeople.Visible = true;
            lstPlaces.Visible = false;
            panelFactSource.Enabled = true;

            rbtnLinkOnly.Text = GlobalStrings.MediaLinkToPerson;
            rbtnLinkFact.Text = GlobalStrings.MediaLinkToPersonFact;
        }

        /// <summary>
        /// This event is fired when the Link type is changed to or from Place
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnLinkPlace_CheckedChanged(object sender, EventArgs e)
        {
            // Shows places in place of people and disables the fact and source panel, then checks
            // OK again, since place mode only needs a selected place.
            lstPeople.Visible = false;
            lstPlaces.Visible = true;
            panelFactSource.Enabled = false;

            rbtnLinkOnly.Text = GlobalStrings.MediaLinkToPlace;
            rbtnLinkFact.Text = GlobalStrings.MediaLinkToPlaceFact;
            CheckForBtnOkEnabled();
        }

        private void lstPlaces_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckForBtnOkEnabled();
        }

        private void lstPlaces_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // Each place row has one column, the place's display name, taken from the place at the
            // requested index.
            e.Item = new ListViewItem(_places[e.ItemIndex].DisplayName);
        }

        /// <summary>
        /// This event is fired when the Name of a person is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstPeople_SelectedIndexChanged(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one index is selected; with none selected the fact
            // list is emptied.
            if (lstPeople.SelectedIndices.Count > 0)
            {
                SelectListViewItem(lstPeople.SelectedIndices[0]);
            }
            else
            {
                lstFacts.Items.Clear();
            }
            CheckForBtnOkEnabled();
        }

        /// <summary>
        /// This function enables/disables the finding buttons if txtFind has text/no text.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtFind_TextChanged(object sender, EventArgs e)
        {
            // A change made while the box lacks focus, such as the clearing in txtFind_KeyDown
            // after focus has moved to the list, cancels any running search instead of starting a
            // new one.
            if (!txtFind.Focused)
            {
                _findPersonManager.Cancel();
                return;
            }

            // The find buttons are enabled only when there is text, and the search is started
            // without being awaited, so typing is not blocked while it runs.
            if (lstPeople.VirtualListSize > 0)
            {
                btnFindPrev.Enabled = txtFind.Text.Length != 0;
                btnFindNext.Enabled = txtFind.Text.Length != 0;

                string find = txtFind.Text;
                _findPersonManager.SearchAsync(_sortedPeopleList, find, _presenter.IsReverseNameUsed).Forget();
            }
            txtFind.Focus();
        }

        /// <summary>
        /// This function is called when the user clicks the Find Previous button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFindPrev_Click(object sender, EventArgs e)
        {
            // Searches backwards from the row before the current one, so that with row 10 selected
            // the search starts at 9; a result of -1 means no match and leaves the selection as it
            // is.
            if (lstPeople.VirtualListSize > 0)
            {
                // Get the index of the previous person with the given name
                int index = _sortedPeopleList.FindPrevIndexAmongName(txtFind.Text, _selectedIndex - 1, _presenter.IsReverseNameUsed);

                // Check to see if a valid index was returned
                if (index != -1)
                {
                    SelectListViewItem(index);
                }
            }
        }

        /// <summary>
        /// This function is called when the user clicks the Find Next button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFindNext_Click(object sender, EventArgs e)
        {
            // Searches forwards from the row after the current one, so that with row 10 selected
            // the search starts at 11; a result of -1 leaves the selection as it is.
            if (lstPeople.VirtualListSize > 0)
            {
                // Get the index of the next person with the given name
                int index = _sortedPeopleList.FindNextIndexAmongName(txtFind.Text, _selectedIndex + 1, _presenter.IsReverseNameUsed);

                // Check to see if a valid index was returned
                if (index != -1)
                {
                    SelectListViewItem(index);
                }
            }
        }

        /// <summary>
        /// Central path for choosing a person: it selects the row, scrolls it into view, and
        /// rebuilds lstFacts inside BeginUpdate and EndUpdate so the list redraws once.
        /// </summary>
        private void SelectListViewItem(int index)
        {
            if (!bSelecting)
            {
                bSelecting = true;
                lstFacts.BeginUpdate();
                lstFacts.Items.Clear();
                // An index outside the list, or a null list, makes the lifted comparison false, so
                // only the fact list is cleared.
                if (index >= 0 && index < _sortedPeopleList?.Count)
                {
                    _personSelected = _sortedPeopleList[index];
                    lstPeople.Items[index].Selected = true;
                    _selectedIndex = index;
                    if (!lstPeople.Focused)
                    {
                        // When the list does not have focus, the chosen row is scrolled to three
                        // rows below the top; for index 10 in 100 rows, row 7 becomes the top.
                        // With six rows or fewer, or an index of 2 or less, row 0 stays on top.
                        if (lstPeople.VirtualListSize > 6 && index > 2)
                        {
                            lstPeople.TopItem = lstPeople.Items[index - 3];
                        }
                        else
                        {
                            lstPeople.TopItem = lstPeople.Items[0];
                        }
                    }

                    // Load all person facts
                    foreach (var fact in _personSelected.Facts.GetAll())
                    {
                        // If not the sex fact, add it
                        if (fact.Type.ID != FactTypeID.Sex)
                        {
                            // Every fact of the person except the sex fact is listed.
                            AddFactToList(fact);
                        }
                    }
                    // Load all spouse facts
                    foreach (var relationship in _personSelected.GetRelationships(false))
                    {
                        // The facts of each of the person's relationships are listed after the
                        // person's own facts.
                        foreach (var fact in relationship.Facts.GetAll())
                        {
                            AddFactToList(fact);
                        }
                    }

                    // The fact column is sized to its content plus 4 pixels, but at most half the
                    // usable width; for a list 404 wide with a 17-pixel scrollbar the cap is (404
                    // - 17 - 4) / 2 = 191, and the date column then gets 404 - 191 - 17 - 4 = 192.
                    colFact.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                    colFact.Width += 4;
                    if (colFact.Width > (lstFacts.Width - SystemInformation.VerticalScrollBarWidth - 4) / 2)
                    {
                        colFact.Width = (lstFacts.Width - SystemInformation.VerticalScrollBarWidth - 4) / 2;
                    }

                    lstFacts_SizeChanged(null, null);
                    if (lstFacts.Items.Count != 0)
                    {
                        // The first fact is selected so that fact mode starts with a target ready
                        // for OK.
                        lstFacts.Items[0].Selected = true;
                        lstFacts.EnsureVisible(0);
                    }
                }
                // Drawing resumes and the guard is cleared on every path, including when the index
                // was out of range.
                lstFacts.EndUpdate();
                bSelecting = false;
            }
        }

        private void AddFactToList(IFact fact)
        {
            // The fact's type is the first column and its text the second; lstFacts sorts
            // ascending on the first column, so rows end up in order of type name, not in the
            // order they were added. The Tag holds the fact itself, which btnOK_Click reads back.
            var listViewItem = lstFacts.Items.Add(fact.Type.ToString());
            listViewItem.SubItems.Add(fact.ToString());
            listViewItem.Tag = fact;
            listViewItem.ToolTipText = string.Format("{0}: {1}", fact.Type, fact).ToToolTip();
        }

        /// <summary>
        /// This event is fired when a list view item is retrieved from lstPeople
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstPeople_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // Before the people list is loaded, each requested row gets a blank item.
            if (_sortedPeopleList == null)
            {
                e.Item = new ListViewItem(String.Empty);
                return;
            }

            IPerson person = _sortedPeopleList[e.ItemIndex];
            // The name column uses the "R" format of the person; the birth column is left empty
            // when there is no birth fact or it has no date.
            e.Item = new ListViewItem(person.ToString("R"));
            if (person.Birth != null && person.Birth.Date != null)
            {
                e.Item.SubItems.Add(person.Birth.Date.ToString());
            }
            else
            {
                e.Item.SubItems.Add(string.Empty);
            }
        }

        /// <summary>
        /// This event is fired when the person only link type radio button is checked/unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnLinkPersonOnly_CheckedChanged(object sender, EventArgs e)
        {
            // Update the radio button states
            lstFacts.Enabled = false;
            // Person-only mode hides the fact list and shows the gathered persons list together
            // with its Include, Exclude and Family buttons.
            lstFacts.Visible = false;
            btn_Include.Enabled = true;
            btn_Exclude.Enabled = true;
            btn_Family.Enabled = true;
            lstPersons.Enabled = true;
            lstPersons.Visible = true;
            // Update the OK button state
            CheckForBtnOkEnabled();
        }

        /// <summary>
        /// This event is fired when the person/fact link type radio button is checked/unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnLinkPersonFact_CheckedChanged(object sender, EventArgs e)
        {
            // Update the radio button states
            lstFacts.Enabled = true;
            // Fact mode shows the fact list and hides and disables the gathered persons list and
            // its buttons.
            lstFacts.Visible = true;
            btn_Include.Enabled = false;
            btn_Exclude.Enabled = false;
            btn_Family.Enabled = false;
            lstPersons.Enabled = false;
            lstPersons.Visible = false;
            // Update the OK button state
            CheckForBtnOkEnabled();
        }

        /// <summary>
        /// The purpose of this function is to enable/disable the OK button
        /// </summary>
        private void CheckForBtnOkEnabled()
        {
            // Update the OK button state
            if (rbtnLinkPlace.Checked)
            {
                // Place mode needs a selected place, person-only mode needs a selected person and
                // at least one gathered person, and fact mode needs both a selected person and a
                // selected fact; place mode is tested first because the link-only and link-fact
                // buttons keep their state when it is active.
                btnOK.Enabled = lstPlaces.SelectedIndices.Count > 0;
            }
            else if (rbtnLinkOnly.Checked)
            {
                btnOK.Enabled = (lstPeople.SelectedIndices.Count > 0) && (lstPersons.Items.Count > 0);
            }
            else if(rbtnLinkFact.Checked)
            {
                btnOK.Enabled = (lstPeople.SelectedIndices.Count > 0) && (lstFacts.SelectedIndices.Count > 0);
            }
        }

        /// <summary>
        /// This event method is called when the OK button is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Stores the result: in person-only mode a real click (non-null e) returns the
            // gathered people and empties lstPersons, while a null e returns the selected row of
            // lstPeople; in fact mode it returns the selected fact's Tag; in place mode it returns
            // the place at the selected row.
            if (rbtnLinkPerson.Checked && (_sortedPeopleList != null)) // Link media to a person
            {
                if (rbtnLinkOnly.Checked)
                {
                    // Return the person selected
                    if (e != null)
                    {
                        // Exactly one gathered person is returned as MediaContainer, and any other
                        // count fills MediaContainerList in list order.
                        if (lstPersons.Items.Count == 1)
                        {
                            MediaContainer = lstPersons.Items[0].Tag as IMediaContainer;
                        }
                        else
                        {
                            MediaContainerList = new List<IMediaContainer>(lstPersons.Items.Count);
                            foreach (ListViewItem item in lstPersons.Items)
                            {
                                MediaContainerList.Add(item.Tag as IMediaContainer);
                            }
                        }
                        lstPersons.Items.Clear();
                    }
                    else
                    {
                        var selected = lstPeople.SelectedIndices[0];
                        if ((selected > -1) &&
                            (selected < _sortedPeopleList.Count))
                        {
                            var person = _sortedPeopleList[selected];
                            MediaContainer = person as IMediaContainer;
                        }
                    }
                }
                else
                {
                    // Return the fact selected
                    MediaContainer = lstFacts.SelectedItems[0].Tag as IMediaContainer;
                }
            }
            else if (rbtnLinkPlace.Checked && lstPlaces.SelectedIndices.Count > 0) // Link media to a place
            {
                // The selected virtual index maps straight onto _places, because rows are built
                // from that list by index.
                MediaContainer = _places[lstPlaces.SelectedIndices[0]] as IMediaContainer;
            }
        }

        /// <summary>
        /// This event method is called when the cancel button is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Set to null (no person or place selected)
            MediaContainer = null;
        }

        /// <summary>
        /// This event method adjust the width of the fact column when the list view is resized
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstFacts_SizeChanged(object sender, EventArgs e)
        {
            // The date column fills whatever the fact column, the scrollbar width and a 4-pixel
            // margin leave free.
            colDate.Width = lstFacts.Width - colFact.Width - SystemInformation.VerticalScrollBarWidth - 4;
        }

        /// <summary>
        /// Event method following a selection of a new fact
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstFacts_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(rbtnLinkFact.Checked)
            {
                // In fact mode, OK follows only whether a fact is selected.
                btnOK.Enabled = (lstFacts.SelectedIndices.Count > 0);
            }
        }

        /// <summary>
        /// Event method when the person ListView item is double clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstPeople_DoubleClick(object sender, EventArgs e)
        {
            // In person-only mode a double-click acts like Include and adds the person to the
            // gathered list.
            if (rbtnLinkOnly.Checked)
            {
                btn_Include_Click(sender, e);
            }
        }

        private void lstFacts_DoubleClick(object sender, EventArgs e)
        {
            // Fills the result through btnOK_Click with a null e, then clears the parent form's
            // DialogResult and hides it; the parent must be a Form for the casts to succeed.
            btnOK_Click(this, null);
            ((Form)Parent).DialogResult = DialogResult.None;
            ((Form)Parent).Hide();
        }

        /// <summary>
        /// Event method when the form is resized
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaLinkToPersonPlaceDialog_SizeChanged(object sender, EventArgs e)
        {
            // Saves the hosting window's size for the next time GetSmartPartInfo builds the
            // window, but not while the constructor is running.
            if (!_initializing)
            {
                if (Parent != null)
                {
                    Settings.Default.MediaLinkToPersonPlaceDialogSize = Parent.Size;
                }
            }

            // The birth date column is 130 wide when the date format contains "Mmmm" and 90 wide
            // otherwise; the name column takes the rest, so a 400-wide list with a 17-pixel
            // scrollbar gives 400 - 90 - 17 - 4 = 289.
            colBirthDate.Width = Settings.Default.DateOutputFormatString.Contains("Mmmm") ? 130 : 90;
            colName.Width = lstPeople.Width - colBirthDate.Width - SystemInformation.VerticalScrollBarWidth - 4;

            // In lstPersons the birth date column fills the width the name column leaves free.
            pcolBirthDate.Width = lstPersons.Width - pcolName.Width - SystemInformation.VerticalScrollBarWidth - 4;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Opens the help file at the navigator and keyword that the designer assigned to this
            // control.
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (lstPeople.Visible && lstPeople.SelectedIndices.Count > 0)
            {
                var selectedIndex = lstPeople.SelectedIndices[0];
                // Key code 40 is the down arrow and 38 the up arrow; either one moves the
                // selection by one row within the list's bounds and marks the key handled.
                if (e.KeyValue == 40 && selectedIndex < lstPeople.VirtualListSize - 1)
                {
                    // Focus moves to the list before the text is cleared, so the TextChanged that
                    // follows sees the box without focus and cancels the search instead of
                    // starting an empty one.
                    lstPeople.Focus();
                    lstPeople.SelectItemByIndex(selectedIndex + 1);
                    e.Handled = true;
                    txtFind.Text = string.Empty;
                }
                else if (e.KeyValue == 38 && selectedIndex > 0)
                {
                    lstPeople.Focus();
                    lstPeople.SelectItemByIndex(selectedIndex - 1);
                    e.Handled = true;
                    txtFind.Text = string.Empty;
                }
            }
        }
        #endregion Form

        #region ISearchUIInterface Members

        public void SearchResult(int index)
        {
            // Results are ignored while the control is hidden, while the find box lacks focus, or
            // when the index is -1.
            if (!Visible)
            {
                return;
            }
            if (txtFind.Focused && (index > -1))
            {
                SelectListViewItem(index);
            }
        }

        /// <summary>
        /// Required by ISearchUIInterface; this control has nothing to do when a search begins.
        /// </summary>
        public void BeginSearch()
        {

        }

        /// <summary>
        /// Required by ISearchUIInterface; this control has nothing to do when a search ends.
        /// </summary>
        public void EndSearch()
        {

        }
       
        #endregion

        /// <summary>
        /// Adds the person selected in lstPeople to the gathered list, then checks OK again, since
        /// person-only mode needs at least one gathered person.
        /// </summary>
        private void btn_Include_Click(object sender, EventArgs e)
        {
            if (lstPeople.SelectedIndices.Count > 0)
            {
                int index = lstPeople.SelectedIndices[0];
                if (index >= 0 && index < _sortedPeopleList?.Count)
                {
                    var person = _sortedPeopleList[index];
                    AddPersonToPersonList(person);
                }
            }

            CheckForBtnOkEnabled();
        }

        /// <summary>
        /// Adds a row with the same name and birth date columns as lstPeople, with the person in
        /// Tag; a person whose ID is already in the set is skipped.
        /// </summary>
        private void AddPersonToPersonList(IPerson person)
        {
            // Only add new person if not already included in the listView
            if (!_personsInList.Contains(person.ID))
            {
                var listViewItem = new ListViewItem(person.ToString("R")) { Tag = person };

                if (person.Birth != null && person.Birth.Date != null)
                {
                    listViewItem.SubItems.Add(person.Birth.Date.ToString());
                }
                else
                {
                    listViewItem.SubItems.Add(string.Empty);
                }

                _personsInList.Add(person.ID);
                lstPersons.Items.Add(listViewItem);
            }
        }

        /// <summary>
        /// Removes each selected gathered person from both the ID set and the list, so the same
        /// person can be included again later.
        /// </summary>
        private void btn_Exclude_Click(object sender, EventArgs e)
        {
            if (lstPersons.SelectedItems?.Count > 0)
            {
                foreach (ListViewItem listViewItem in lstPersons.SelectedItems)
                {
                    _personsInList.Remove((listViewItem.Tag as IPerson).ID);
                    lstPersons.Items.Remove(listViewItem);
                }
            }

            CheckForBtnOkEnabled();
        }

        /// <summary>
        /// Gathers the selected person and their relatives, then adds each one through
        /// AddPersonToPersonList, which drops anyone already listed.
        /// </summary>
        private void btn_Family_Click(object sender, EventArgs e)
        {
            if (lstPeople.SelectedIndices.Count > 0)
            {
                int index = lstPeople.SelectedIndices[0];
                if (index >= 0 && index < _sortedPeopleList?.Count)
                {
                    var persons = new List<IPerson>();
                    var person = _sortedPeopleList[index];
                    persons.Add(person);

                    if (person.Spouse != null)
                    {
                        persons.Add(person.Spouse);
                    }

                    // parentsRelationship holds the person's preferred relationship, or the first
                    // one if there is no preferred one; its children are added.
                    var parentsRelationship = person.GetPreferredRelationship() ?? person.GetRelationships(false).FirstOrDefault();
                    if (parentsRelationship != null)
                    {
                        foreach (var child in person.GetChildren(parentsRelationship))
                        {
                            persons.Add(child.Person);
                        }
                    }

                    // spousesRelationship holds the person's preferred parents; its Primary and
                    // Secondary are added, then its children as siblings.
                    var spousesRelationship = person.GetPreferredParents();
                    if (spousesRelationship != null)
                    {
                        if (spousesRelationship.Primary != null)
                        {
                            persons.Add(spousesRelationship.Primary);
                        }
                        if (spousesRelationship.Secondary != null)
                        {
                            persons.Add(spousesRelationship.Secondary);
                        }
                        var siblings = spousesRelationship.GetChildren(true);
                        if (siblings != null && siblings.Count > 0)
                        {
                            foreach (var sibling in siblings)
                            {
                                // The person appears among the children of their own parents, so
                                // they are skipped here to avoid adding them twice.
                                if (sibling.Person.ID != person.ID)
                                {
                                    persons.Add(sibling.Person);
                                }
                            }
                        }
                    }

                    foreach (IPerson p in persons)
                    {
                        AddPersonToPersonList(p);
                    }
                }
            }
            CheckForBtnOkEnabled();
        }

        private void lstPersons_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            // Cancels a user drag that would make the name column narrower than 120 or the birth
            // date column narrower than 75; dragging the name column to 100 is refused.
            if (e.ColumnIndex == 0 && e.NewWidth < _minpcolNameWidth ||
                e.ColumnIndex == 1 && e.NewWidth < _minpcolBirthDateWidth)
            {
                e.Cancel = true;
            }
        }

        private void lstPersons_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // Pulls a column that still ended up below its minimum back up to it; for instance, if
            // the resize handler gave the birth date column 60, it is reset to 75.
            var winWidth = e.ColumnIndex == 0 ? _minpcolNameWidth : _minpcolBirthDateWidth;
            if (lstPersons.Columns[e.ColumnIndex].Width < winWidth)
            {
                lstPersons.Columns[e.ColumnIndex].Width = winWidth;
            }
        }
    }
    #endregion Class MediaLinkToPersonPlaceDialog
}
