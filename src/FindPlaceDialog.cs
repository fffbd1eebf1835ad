/*
 * Lets the user pick one place from all places in a virtual list whose rows are built on demand
 * from place IDs. On load the presenter fetches the name-sorted ID list and pushes it back through
 * RefreshPlaceList, which sizes the list, reselects the place given through PlaceSelected and
 * updates the count label. Typing in the find box jumps by binary search to the first name
 * starting with the text, and the arrow buttons search linearly from the current row. Selections
 * from the list, the initial refresh and the find box arrive at SelectListViewItem, which keeps
 * _PlaceSelected, _selectedIndex and the OK button in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.ObjectBuilder;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library.Workspaces;
using FTM.Shared;

namespace FTM.UI.Common {
    [ToolboxItem(false)]
    [SmartPart]
    public partial class FindPlaceDialog : UserControl, IFindPlaceDialog, ISmartPartInfoProvider {

        /// <summary>
        /// Current choice, re-read from the selected row by btnOK_Click and cleared by
        /// btnCancel_Click, so the caller reads null after a cancel.
        /// </summary>
        private IPlace _PlaceSelected = null;
        /// <summary>
        /// Place handed in before showing; selecting that same object again disables OK.
        /// </summary>
        private IPlace _originalSelection = null;
        private string _title = "";
        /// <summary>
        /// True only during construction; SizeChanged ignores events while it is set, because it
        /// reads Parent, which is not assigned yet then.
        /// </summary>
        private bool _initializing = false;
        /// <summary>
        /// Row last passed to SelectListViewItem; RetrieveVirtualItem marks that row selected when
        /// it builds it.
        /// </summary>
        private int _selectedIndex = 0;
        /// <summary>
        /// Place IDs in ascending name order from the presenter; the binary search depends on that
        /// order.
        /// </summary>
        private List<PlaceID> _PlaceList;
        private FindPlaceDialogPresenter _presenter = null;

        public FindPlaceDialog() {
            _initializing = true;
            InitializeComponent();
            tsbFindPrev.Image = GlobalResources.NavStackBackButton;
            tsbFindNext.Image = GlobalResources.NavStackForwardButton;
            helpProvider.HelpNamespace = FTM.Shared.Utils.GetHelpFilePath();
            _initializing = false;
        }

        /// <summary>
        /// F1 opens help even when a child control has focus; base processing runs first, then the
        /// key is reported handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            bool ret = base.ProcessCmdKey(ref msg, keyData);
            if (keyData == Keys.F1) {
                btnHelp_Click(null, null);
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// ObjectBuilder injects a fresh presenter here, and its View must point back at this
        /// dialog before Load calls it.
        /// </summary>
        [CreateNew]
        public FindPlaceDialogPresenter Presenter {
            set {
                _presenter = value;
                _presenter.View = this;
            }
        }

        public IPlace PlaceSelected {
            get {
                return _PlaceSelected;
            }
            set {
                _originalSelection = _PlaceSelected = value;
            }
        }

        public string TitleText {
            get {
                return _title;
            }
            set {
                _title = value;
            }
        }

        #region ISmartPartInfoProvider Members
        /// <summary>
        /// For window info, returns a modal, resizable, centred window sized from the saved
        /// settings, with OK and Cancel as accept and cancel buttons; any other requested type is
        /// created bare. An empty TitleText falls back to the standard dialog title.
        /// </summary>
        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType) {
            ISmartPartInfo info;
            if (smartPartInfoType.IsAssignableFrom(typeof(WindowSmartPartInfo))) {
                WindowSmartPartInfo spi = new WindowSmartPartInfo();
                spi.Modal = true;
                spi.ControlBox = true;
                spi.MinimizeBox = false;
                spi.MaximizeBox = true;
                spi.Width = Properties.Settings.Default.FindPlaceDialogWidth;
                spi.Height = Properties.Settings.Default.FindPlaceDialogHeight;
                spi.Keys["AcceptButton"] = btnOK;
                spi.Keys["CancelButton"] = btnCancel;
                spi.Keys["FormBorderStyle"] = FormBorderStyle.Sizable;
                spi.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
                spi.Keys["ShowInTaskBar"] = false;
                spi.Keys["MinimumSize"] = new Size(450, 300);
                spi.Keys["SizeGripStyle"] = SizeGripStyle.Show;
                spi.Keys["ShowIcon"] = false;
                info = spi;
            } else {
                info = Activator.CreateInstance(smartPartInfoType) as ISmartPartInfo;
            }
            info.Description = "";
            if (_title == "") {
                info.Title = GlobalStrings.FindPlaceDialogTitle;
            } else {
                info.Title = _title;
            }
            return info;
        }

        /// <summary>
        /// The presenter fills the list through RefreshPlaceList before the await returns; with no
        /// places OK is disabled.
        /// </summary>
        private async void FindPlaceDialog_Load(object sender, EventArgs e) {
            Cursor = Cursors.WaitCursor;
            var placeList = await _presenter.GetPlaceList();
            if (placeList.Count == 0) {
                btnOK.Enabled = false;
            }
            Cursor = Cursors.Default;
        }

        private void lstPlace_SelectedIndexChanged(object sender, EventArgs e) {
            if (0 < lstPlace.SelectedIndices.Count) {
                SelectListViewItem(lstPlace.SelectedIndices[0]);
            }
        }

        #endregion ISmartPartInfoProvider Members

        #region IFindPlaceDialog

        void IFindPlaceDialog.RefreshPlaceList(List<PlaceID> PlaceList) {
            // Called by the presenter after its await; if that runs off the UI thread, the update
            // is queued onto it.
            if (InvokeRequired) {
                BeginInvoke(new RefreshPlaceListDelegate(InnerRefreshPlaceList), new object[] { PlaceList });
            } else {
                InnerRefreshPlaceList(PlaceList);
            }
        }

        public delegate void RefreshPlaceListDelegate(List<PlaceID> PlaceList);

        private void InnerRefreshPlaceList(List<PlaceID> PlaceList) {
            _PlaceList = PlaceList;
            try {
                lstPlace.VirtualListSize = (_PlaceList == null ? 0 : _PlaceList.Count);
            } catch (Exception) {
            }

            if (_PlaceList.Count != 0) {
                int index = 0;
                // Reselect the given place. FindPlace returns the list count when it is absent,
                // e.g. 5 for five places, and SelectListViewItem ignores that index, so nothing is
                // selected.
                if (_PlaceSelected != null) {
                    index = FindPlace(_PlaceSelected);
                    SelectListViewItem(index);
                }
            }
            // The label shows the Place string, a colon and the row count.
            lblCount.Text = string.Format(string.Format("{0}: {1}", GlobalStrings.Place, lstPlace.VirtualListSize.ToString()));
        }

        private void lstPlace_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e) {
            // Each row's text comes from the place looked up by its ID; the selected flag follows
            // _selectedIndex so the last chosen row shows as selected.
            IPlace place = _presenter.GetPlace(_PlaceList[e.ItemIndex]);
            e.Item = new ListViewItem(new string[] { place.ToString() });
            e.Item.Selected = e.ItemIndex == _selectedIndex;
        }

        #endregion IFindPlaceDialog

        /// <summary>
        /// Returns the index of the first place that Equals the target, the list count when none
        /// does, or 0 when no list is loaded.
        /// </summary>
        private int FindPlace(IPlace PlaceToFind) {
            int index = 0;
            if (_PlaceList != null) {
                foreach (PlaceID placeID in _PlaceList) {
                    if (_presenter.GetPlace(placeID).Equals(PlaceToFind)) {
                        break;
                    }
                    ++index;
                }
            }
            return index;
        }

        private void txtFind_TextChanged(object sender, EventArgs e) {

            // Selecting the match raises SelectedIndexChanged and so reaches SelectListViewItem;
            // focus then returns to the find box so typing can continue. Empty text or no match
            // leaves the selection alone.
            if (_PlaceList != null && !(_PlaceList.Count == 0 || _PlaceList.Count == 0)) {
                int index = FindPlaceByNameBinary(_PlaceList, txtFind.Text, 0, _PlaceList.Count - 1);
                if (0 <= index && index < _PlaceList.Count) {
                    lstPlace.Items[index].Selected = true;
                    lstPlace.EnsureVisible(index);
                }
            }
            txtFind.Focus();
        }

        private void btnFindPrev_Click(object sender, EventArgs e) {
            // Needs a current selection; the search starts one row above it and walks up, so the
            // current row is not matched again.
            if (_PlaceList != null && !(_PlaceList.Count == 0 || _PlaceList.Count == 0 || lstPlace.SelectedIndices.Count == 0)) {
                int index = lstPlace.SelectedIndices[0];
                index = FindPlaceByNameLinear(_PlaceList, txtFind.Text, index - 1, true);
                if (0 <= index && index < _PlaceList.Count) {
                    lstPlace.Items[index].Selected = true;
                    lstPlace.EnsureVisible(index);
                }
            }
        }

        private void btnFindNext_Click(object sender, EventArgs e) {
            if (_PlaceList != null && !(_PlaceList.Count == 0 || _PlaceList.Count == 0 || lstPlace.SelectedIndices.Count == 0)) {
                int index = lstPlace.SelectedIndices[0];
                // Starts one row below the selection and walks down.
                index = FindPlaceByNameLinear(_PlaceList, txtFind.Text, index + 1, false);
                if (0 <= index && index < _PlaceList.Count) {
                    lstPlace.Items[index].Selected = true;
                    lstPlace.EnsureVisible(index);
                }
            }
        }

        /// <summary>
        /// Case-insensitive prefix match walking from startIndex until a match or the end of the
        /// list; returns -1 for empty text, a start outside the list, or no match.
        /// </summary>
        private int FindPlaceByNameLinear(List<PlaceID> placeList, string nameFind, int startIndex, bool reverseSearch) {
            int place = -1;
            if (!string.IsNullOrEmpty(nameFind)) {
                for (int i = startIndex; 0 <= i && i < placeList.Count; i += reverseSearch ? -1 : 1) {
                    string placeName = _presenter.GetPlace(placeList[i]).Name.ToString();
                    // Only the shorter length is compared, so a name shorter than the text matches
                    // when it is a prefix of it: text Springfield against name Spring compares
                    // SPRING with SPRING.
                    int compLen = Math.Min(placeName.Length, nameFind.Length);
                    string findPrefix = nameFind.Substring(0, compLen).ToUpper();
                    if (placeName.Substring(0, compLen).ToUpper().Equals(findPrefix)) {
                        place = i;
                        break;
                    }
                }
            }
            return place;
        }

        /// <summary>
        /// Recursive search, between topIndex and bottomIndex of the name-sorted list, for the
        /// first place whose upper-cased name starts with the upper-cased text; returns -1 for
        /// empty text, no place at the midpoint, or no match.
        /// </summary>
        private int FindPlaceByNameBinary(List<PlaceID> placeList, string name, int topIndex, int bottomIndex) {
            int place = -1;
            if (!string.IsNullOrEmpty(name)) {
                int midIndex = (topIndex + bottomIndex) / 2;

                if (midIndex >= placeList.Count) {
                    return place;
                }
                var p = _presenter.GetPlace(placeList[midIndex]);
                if (p != null) {
                    string placeName = p.Name.ToString().ToUpper();
                    string nameFind = name.ToUpper();
                    nameFind = name.ToUpper();

                    // Truncating the name to the text's length makes the compare a prefix test:
                    // text SP against SPRING compares SP with SP.
                    if (nameFind.Length < placeName.Length) {
                        placeName = placeName.Substring(0, nameFind.Length);
                    }
                    switch (placeName.CompareTo(nameFind)) {
                        case -1:    //before
                            // Name sorts before the text, so search from mid down to bottom. Once
                            // the range is two adjacent rows, mid equals top and only bottom is
                            // tried; a one-row range that misses returns -1.
                            if (midIndex != topIndex && midIndex != bottomIndex) {
                                place = FindPlaceByNameBinary(placeList, nameFind, midIndex, bottomIndex);
                            } else if (topIndex + 1 == bottomIndex) {
                                place = FindPlaceByNameBinary(placeList, nameFind, bottomIndex, bottomIndex);
                            }
                            break;

                        case 0:     //equal
                            // The match may sit inside a run of equal prefixes, so walk back to
                            // its first row: with rows 3 to 5 starting SP and mid 4, row 3
                            // matches, row 2 does not, and 3 is returned.
                            for (int i = midIndex - 1; 0 <= i; i--) {
                                p = _presenter.GetPlace(placeList[i]);
                                placeName = p.Name.ToString().ToUpper();
                                if (nameFind.Length < placeName.Length) {
                                    placeName = placeName.Substring(0, nameFind.Length);
                                }
                                if (!placeName.Equals(nameFind)) {
                                    midIndex = i + 1;
                                    break;
                                }
                                midIndex = i;
                            }
                            place = midIndex;
                            break;

                        case 1:     //after
                            // Name sorts after the text, so search from top to mid; for two
                            // adjacent rows only top is tried.
                            if (midIndex != topIndex && midIndex != bottomIndex) {
                                place = FindPlaceByNameBinary(placeList, name, topIndex, midIndex);
                            } else if (topIndex == bottomIndex - 1) {
                                place = FindPlaceByNameBinary(placeList, name, topIndex, topIndex);
                            }
                            break;
                    }
                }
            }
            return place;
        }

        /// <summary>
        /// Out-of-range indices, such as FindPlace's not-found result, are ignored.
        /// </summary>
        private void SelectListViewItem(int index) {
            if (0 <= index && index < _PlaceList.Count) {
                // Compares object identity with the place handed in; picking it again would change
                // nothing, so OK is disabled.
                if (_originalSelection != null && _originalSelection == _presenter.GetPlace(_PlaceList[index])) {
                    btnOK.Enabled = false;
                } else {
                    btnOK.Enabled = true;
                }
                _PlaceSelected = _presenter.GetPlace(_PlaceList[index]);
                // On Mono a virtual row raises SelectedIndexChanged each time it is selected, even
                // when it already is, which would come back here.
                if (!lstPlace.SelectedIndices.Contains(index))
                    lstPlace.Items[index].Selected = true;
                lstPlace.FocusedItem = lstPlace.Items[index];
                // With the list unfocused the selection came from code, so it scrolls to leave
                // three rows above the chosen one: index 10 puts row 7 on top. Lists of six rows
                // or fewer, or indices up to 2, scroll to the first row.
                if (!lstPlace.Focused) {
                    if (lstPlace.VirtualListSize > 6 && index > 2) {
                        lstPlace.TopItem = lstPlace.Items[index - 3];
                    } else {
                        lstPlace.TopItem = lstPlace.Items[0];
                    }
                }
                _selectedIndex = index;
            }
        }

        private void lstPlace_DoubleClick(object sender, EventArgs e) {
            // Double-clicking a row accepts it as OK does.
            btnOK_Click(this, null);
        }

        #region DialogEventHandlers

        private void FindPlaceDialog_SizeChanged(object sender, EventArgs e) {
            if (!_initializing) {
                // Keeps the single column filling the list minus the scrollbar and a few pixels,
                // and records the hosting form's size, which GetSmartPartInfo uses for the next
                // window.
                colName.Width = lstPlace.Width - SystemInformation.VerticalScrollBarWidth - 4;
                Properties.Settings.Default.FindPlaceDialogWidth = this.Parent.Width;
                Properties.Settings.Default.FindPlaceDialogHeight = this.Parent.Height;
            }
        }

        private void btnOK_Click(object sender, EventArgs e) {
            if (lstPlace.SelectedIndices.Count != 0) {
                // The choice is re-read from the list; setting the hosting form's DialogResult
                // closes it and is what the controller checks.
                _PlaceSelected = _presenter.GetPlace(_PlaceList[lstPlace.SelectedIndices[0]]);
                ((Form)this.Parent).DialogResult = btnOK.DialogResult;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e) {
            _PlaceSelected = null;
        }

        private void btnHelp_Click(object sender, EventArgs e) {
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));

        }

        /// <summary>
        /// Up and Down (KeyValue 38 and 40) move the selection one row. The search text is cleared
        /// first, so its TextChanged search finds nothing and cannot undo the move.
        /// </summary>
        private void tstFind_KeyDown(object sender, KeyEventArgs e) {
            if (0 < lstPlace.SelectedIndices.Count) {
                int index = lstPlace.SelectedIndices[0];
                if (e.KeyValue == 40 && index < lstPlace.Items.Count - 1) {
                    txtFind.Text = "";
                    lstPlace.Items[index + 1].Selected = true;
                    return;
                }
                if (e.KeyValue == 38 && index > 0) {
                    txtFind.Text = "";
                    lstPlace.Items[index - 1].Selected = true;
                }
            }
        }

        #endregion DialogEventHandlers
    }
}
