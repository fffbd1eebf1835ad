/*
 * Drives a person list whose rows are fetched on demand through RetrieveVirtualItem, sized by
 * VirtualListSize, with persons supplied by a presenter by person index. When sorting by a date or
 * by sticky notes, group-header rows are inserted between persons, so row indexes and person
 * indexes differ; GetGroupHeader, GetPersonIndex and GetGroupHeaderOffset convert between them
 * using the _headers list that CreateGroupHeaders rebuilds on each refresh. Generated rows are
 * kept in a weak-reference cache and in an array of the rows on screen, and any change to sort,
 * columns, list size or hint state clears them. Two timers debounce list selection (250 ms) and
 * find-box typing (500 ms) before the presenter is told. Column widths persist as one
 * comma-separated settings string in the order name, color, hints, sticky notes, FSID, date, and
 * the presenter must be injected before OnLoad because loading, refresh and disposal all call into
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Connectivity;
using FTM.Data;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using InstallerLib;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using System.Windows.Forms;
using FTM.Shared.Controls;
using FTM.Shared;
using FTM.UI.Common.Services;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Settings = FTM.Shared.Settings;
using Timer = System.Windows.Forms.Timer;

namespace FTM.UI.Common.PeopleCollection {
    [ToolboxItem(false)]
    [SmartPart]
    public class PeopleCollectionListView : UserControl, IPeopleCollectionListView {
        /// <summary>
        /// Tooltip auto-pop delays in milliseconds: defaultDelay is used for the index and bookmark
        /// lists, historyDelay for the history list, both applied in the btnStack handlers.
        /// </summary>
        private const int defaultDelay = 5000;
        private const int historyDelay = 15000;
        /// <summary>
        /// Default pixel widths for a shown column with no nonzero saved width; ResizePanel also
        /// moves the splitter by these amounts when a column is switched on.
        /// </summary>
        private const int ColorCodingColumWidthDefault = 44;
        private const int HintsColumnWidthDefault = 36;
        private const int StickyNotesColumnWidthDefault = 28;
        private const int FSIDColumnWidthDefault = 90;
        private const int DateColumnWidthDefault = 85;
        private bool _bHeadersOn;
        /// <summary>
        /// _delayTimer debounces list selection (250 ms) and _delayTimer2 debounces typing in the
        /// find box (500 ms); both are created in the constructor and disposed in
        /// PeopleCollectionListView_Disposed.
        /// </summary>
        private Timer _delayTimer = null;
        private Timer _delayTimer2 = null;
        /// <summary>
        /// Which list btnStack shows; it doubles as an index into btnStack.Items when the caption
        /// text is built.
        /// </summary>
        private int _currentStack = 0;
        /// <summary>
        /// Row index (header rows counted) last committed as selected, -1 when none; handlers
        /// compare it with the list's own selection to skip repeated work.
        /// </summary>
        private int _selectedIndex = -1;
        /// <summary>
        /// Positions of the index, bookmarks and history buttons inside btnStack.Items.
        /// </summary>
        private const int STACKINDEX = 0;
        private const int STACKBOOKMARKS = 1;
        private const int STACKHISTORY = 2;
        /// <summary>
        /// Fallback date column width that GetDateWidth returns when no positive width is saved.
        /// </summary>
        private int MinDateColumnWidth = 85;
        /// <summary>
        /// True while OnLoad pushes the presenter's sort into cbxSort, so
        /// cbxSort_SelectedIndexChanged doesn't apply the same sort again.
        /// </summary>
        private bool _isLoading = false;

        /// <summary>
        /// _lastYearOnly remembers the year-only choice while None or Lifespan forces it off; the
        /// four flags below hold the user's wish for each optional column, which
        /// RefreshGroupHeaders combines with the matching button's Enabled state.
        /// </summary>
        private bool _lastYearOnly = false;
        private bool _displayHints;
        private bool _displayFSID;
        private bool _stickyNotes;
        private bool _displayColorCoding;

        public PeopleCollectionListView() {
            // Must run first, because every following line touches designer-created controls.
            InitializeComponent();

            _delayTimer = new Timer();
            _delayTimer.Interval = 250;
            _delayTimer.Tick += new EventHandler(delayTimer_Tick);

            _delayTimer2 = new Timer();
            _delayTimer2.Interval = 500;
            _delayTimer2.Tick += new EventHandler(delayTimer2_Tick);

            // This raises cbxSort_SelectedIndexChanged, which does nothing yet because no
            // presenter is set.
            cbxSort.SelectedIndex = 0;

            tsbHome.Image = GlobalResources.Home;
            tsbOptions.Image = GlobalResources.itemOptions;
            tsbColumns.Image = GlobalResources.ShowColumns;
            btnFindPrev.Image = GlobalResources.NavStackBackButton;
            btnFindNext.Image = GlobalResources.NavStackForwardButton;

            imgPeopleCollectionListView.Images.Add("home", GlobalResources.Home);
            imgPeopleCollectionListView.Images.Add("bookmark", GlobalResources.lpane_bookmark_mini);
            imgPeopleCollectionListView.Images.Add("history", GlobalResources.lpane_history_mini);

            imgFamilySearchStatus.Images.Add("COMPLETED", GlobalResources.FamilySearchComplete_12);
            imgFamilySearchStatus.Images.Add("READY", GlobalResources.FamilySearchRequest_12);
            imgFamilySearchStatus.Images.Add("INPROGRESS", GlobalResources.FamilySearchInProcess_12);
            imgFamilySearchStatus.Images.Add("NEEDSMOREINFO", GlobalResources.FamilySearchNeedInfo_12);
            imgFamilySearchStatus.Images.Add("Unknown", GlobalResources.FamilySearchUnknown_12);

            // The tool strip is sized to its second and third buttons plus 4 px and pinned 2 px
            // from the panel's right edge, 1 px below the top.
            toolStrip.Width = toolStrip.Items[1].Width + toolStrip.Items[2].Width + 4;
            toolStrip.Location = new System.Drawing.Point(panelIndex.Width - toolStrip.Width - 2, 1);
            toolStrip.Renderer = new CaptionToolStripRendererDark();

            colColor.TextAlign = HorizontalAlignment.Left;
            colColor.Text = GlobalStrings.ColorColumnHeader;
            colHints.TextAlign = HorizontalAlignment.Left;
            colHints.Text = GlobalStrings.Hints;
            colStickyNotes.TextAlign = HorizontalAlignment.Left;
            colStickyNotes.Text = GlobalStrings.StickyNotesShortLabel;
            colFSID.TextAlign = HorizontalAlignment.Left;
            // Each column is tagged with its ColumnType; the order in which columns are displayed
            // is set separately by UpdateListColumns.
            colColor.Tag = ColumnType.PersonColor;
            colName.Tag = ColumnType.PersonHint;
            colDate.Tag = ColumnType.PersonFactDate;
            colHints.Tag = ColumnType.Hints;
            colStickyNotes.Tag = ColumnType.StickyNotes;
            colFSID.Tag = ColumnType.FSID;
            InitializeToolStripMenu();
            SetDisplayColors();

            // Starter edition hides the stack buttons and gives their height to the list: the
            // filter panel and the lower border move down by it and the list grows by it.
            if (RegistryManager.IsStarterEdition) {
                panelFilter.Top += btnStack.Height;
                labelListBorderBottom.Top += btnStack.Height;
                lstPeople.Height += btnStack.Height;
                btnStack.Visible = false;
            }
            txtFind.MouseWheel += txtFind_MouseWheel;

            // Build filter host
            _filtersControl = new FiltersControl();

            filterHost.Child = _filtersControl;
            filterHost.Visible = true;

            lstPeople.MouseUp += LstPeople_MouseUp;
            lstPeople.MouseMove += lstPeopleOnMouseMove;

            // Settings.Default is process-wide, so this subscription outlives the control unless
            // Dispose removes it, which it does.
            Settings.Default.PropertyChanged += OnMySettingsPropertyChanged;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Pending color work is cancelled before anything it touches is torn down; the
                // list is disposed last and nulled, which the presenter setter's null check on
                // lstPeople relies on.
                CancelRefreshColorCoding();
                UnsubsribeFromHintService(lstPeople);

                Settings.Default.PropertyChanged -= OnMySettingsPropertyChanged;

                if (_stickyNoteManager != null) {
                    _stickyNoteManager.PersonStickyNoteCountChanged -= OnPersonStickyNoteCountChanged;
                    _stickyNoteManager.StickyNotesUpdated -= OnPersonStickyNotesUpdated;
                }

                _presenter?.Dispose();

                if (components != null) {
                    components.Dispose();
                }

                lstPeople?.Dispose();
                lstPeople = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a row's tooltip lazily the first time the mouse is over it; header rows get none,
        /// and the row index minus the headers before it gives the presenter's person index. Once
        /// set, ToolTipText is kept until the row is regenerated.
        /// </summary>
        private void lstPeopleOnMouseMove(object sender, MouseEventArgs mouseEventArgs) {
            var itemAt = lstPeople.GetItemAt(mouseEventArgs.X, mouseEventArgs.Y);
            if (itemAt == null) {
                return;
            }
            int offset;
            string headerText;
            if (string.IsNullOrEmpty(itemAt.ToolTipText) && !GetGroupHeader(itemAt.Index, out offset, out headerText)) {
                itemAt.ToolTipText = _presenter.BuildToolTip(itemAt.Index - offset);
            }
        }

        private void LstPeople_MouseUp(object sender, MouseEventArgs e) {
            // A right-click on a row sets _mouseButtonRight; if the selection timer is still
            // pending, delayTimer_Tick shows the menu once it has committed the new selection,
            // otherwise the menu appears now but only when the clicked row is already selected.
            _mouseButtonRight = false;

            if (e.Button != MouseButtons.Right)
                return;

            var item = (sender as ListView)?.GetItemAt(e.X, e.Y);
            if (item == null)
                return;
            _mouseButtonRight = true;
            if (_delayTimer.Enabled)
                return;
            if (item.Selected)
                OnShowPersonMenuIfNeed();
        }

        /// <summary>
        /// Shows the person menu at most once per right-click, because the flag is cleared whether
        /// or not the menu was shown.
        /// </summary>
        private void OnShowPersonMenuIfNeed() {
            if (_mouseButtonRight)
                contextPersonMenu.Show(Cursor.Position);
            _mouseButtonRight = false;
        }

        void IPeopleCollectionListView.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info) {
            // info is a flags value; only the LookAndFeel bit triggers a recolor.
            if (((int)info & (int)ProgramSettingsInfoChanged.SettingsChanged.LookAndFeel) != 0) {
                SetDisplayColors();
            }
        }

        private void SetDisplayColors() {
            BackColor = Settings.Default.ControlLightColor;
            panelIndex.BackColor = Settings.Default.ControlColor;
            panelIndex.BorderColor = Settings.Default.GrayTextColor;
            panelIndex.CaptionGradientBegin = Settings.Default.ControlDarkColor;
            panelIndex.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;
            panelIndex.CaptionForeColor = Settings.Default.GrayTextColorDark;

            labelListBorderTop.BackColor = Settings.Default.GrayTextColor;
            labelListBorderBottom.BackColor = Settings.Default.GrayTextColor;
        }

        /// <summary>
        /// Set by the object builder with a newly created presenter. Handlers on the previous
        /// presenter's Filters are removed first, so its filter events stop reaching this view; the
        /// hint service and sticky-note manager are then fetched through the new presenter's
        /// WorkItem.
        /// </summary>
        [CreateNew]
        public PeopleCollectionListViewPresenter Presenter {
            set {
                if (_presenter?.Filters != null) {
                    _presenter.Filters.SelectedItemChanged -= Filters_SelectedItemChanged;
                }

                _presenter = value;
                _presenter.View = this;
                _filtersControl.DataContext = _presenter.Filters;

                if (_presenter?.Filters != null) {
                    _presenter.Filters.SelectedItemChanged += Filters_SelectedItemChanged;
                }

                // The hint service is swapped with unsubscribe-then-subscribe, so IsEnabledChanged
                // stays attached to one service only.
                var hintListView = lstPeople;
                if (hintListView != null) {
                    UnsubsribeFromHintService(hintListView);
                    hintListView.HintService = _presenter.WorkItem.Services.Get<IHintService>(true);
                    SubsribeToHintService(hintListView);
                }

                // The sticky-note manager exists only when the root data service is a DataManager;
                // otherwise no sticky-note change events arrive and rows redraw only on other
                // refreshes.
                var dataManager = _presenter?.WorkItem?.RootWorkItem?.Services.Get<IDataService>() as DataManager;
                _stickyNoteManager = dataManager?.StickyNoteManager;
                if (_stickyNoteManager != null) {
                    _stickyNoteManager.PersonStickyNoteCountChanged += OnPersonStickyNoteCountChanged;
                    _stickyNoteManager.StickyNotesUpdated += OnPersonStickyNotesUpdated;
                }
            }
        }

        private void Filters_SelectedItemChanged(EventArgs<FilterItem> obj) {

            // The save prompt is considered only when a filter is applied and the event carries
            // the picked item.
            if ((_presenter?.Filter == null) || (obj?.Data == null)) {
                return;
            }

            ShowMessageBoxToSaveFilter();
        }

        private void ShowMessageBoxToSaveFilter() {
            // Prompts to save an applied filter that has no saved group (FilterGroupId -1) unless
            // the user turned the prompt off. The dialog returns the index of the pressed button
            // or null when closed without one; Save sits at index 0, so only that result saves.
            if ((_presenter.Filter.FilterGroupId == -1) && Settings.Default.ShowFilterNotSaveDialog) {

                var saveButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.SaveButton, null, MessageBoxService.ButtonInfo.HorizontalAlignment.Right);
                var continueButton = MessageBoxPredefinedButtonInfoFactory.CreateContinue(null, MessageBoxService.ButtonInfo.HorizontalAlignment.Right);

                var buttons = new[] { saveButton, continueButton };

                var index = buttons.FindIndex(x => x == saveButton);

                var viewModel = new FTM.UI.Common.CustomMessageBoxes.DoNotShowAgainViewModel() { Label = GlobalStrings.DontshowSaveFilters };
                var dlg = CustomMessageBoxes.CustomMessageBoxHelper.CreateStandardDialog(
                _presenter.WorkItem.Services.Get<IFTMMessageBoxService>(),
                GlobalStrings.ProductName,
                GlobalStrings.DoYouWantToKeepCurrentlyAppliedFilter,
                GlobalStrings.DoYouWantToKeepCurrentlyAppliedFilterDescription,
                MessageBoxService.Image.Question,
                viewModel,
                buttons,
                saveButton,
                Application.OpenForms[0]?.Handle ?? IntPtr.Zero);

                var result = dlg.ShowDialog();
                if (!result.HasValue) {
                    return;
                }

                // The do-not-show-again choice is stored for any button press, but not when the
                // dialog was closed without a button.
                if (viewModel.IsDoNotShowAgain) {
                    Settings.Default.ShowFilterNotSaveDialog = false;
                    Settings.Default.Save();
                }

                if (result != index) {
                    return;
                }

                _presenter.Filters.SaveCommandExecuteCheckRefresh(false);
            }
        }

        #region Fields

        private PeopleCollectionListViewPresenter _presenter;

        #endregion //Fields

        #region Properties

        /// <summary>
        /// Effective visibility of each optional column, recomputed by RefreshGroupHeaders from the
        /// user's choice and the button's Enabled state; UpdateListColumns, ResetColumnWidths and
        /// row generation all read these.
        /// </summary>
        private bool ShowColorCodingColumn { get; set; }

        private bool ShowHintsColumn { get; set; }

        private bool ShowFSIDColumn { get; set; }

        private bool ShowStickyNotes { get; set; }

        #endregion //Properties

        #region Event overriden

        protected override void OnSizeChanged(EventArgs e)
        {
            // Column widths are refit on every resize before the base handler runs, and the filter
            // panel is then kept no wider than the index panel.
            ResetColumnWidths();
            base.OnSizeChanged(e);

            if (panelFilter.Width > panelIndex.Width)
            {
                panelFilter.Width = panelIndex.Width;
            }
        }
        #endregion //Event overriden

        #region Methods

        /// <summary>
        /// Reset column widths
        /// </summary>
        /// <param name="resetNameWidth">if true, Name column width will be adjusted as the rest of the width is calculated, if false, Name width will use last default known width</param>
        public void ResetColumnWidths(bool resetNameWidth = true) {
            // Does nothing until PeopleCollectionListView_Load sets _isLoaded, since the column
            // choices are not read before then.
            if (!_isLoaded)
                return;
            // isRead stays false when nothing is saved or any step throws; the fallback after the
            // try then fits the name column to whatever width is left.
            var isRead = false;
            var scrollBarWidth = SystemInformation.VerticalScrollBarWidth;
            try {
                var settings = Properties.Settings.Default.PeopleCollectionListViewColumnWidths;
                if (!string.IsNullOrEmpty(settings)) {
                    // Saved format is name,color,hints,stickyNotes,fsid,date. A hidden column gets
                    // 0; a shown one takes its saved width, or its default when that is 0. With
                    // fewer than six entries widths[5] throws, which lands in the catch.
                    var widths = settings.Split(',').Select(int.Parse).ToArray();
                    var colorColumnWidth = ShowColorCodingColumn ? ((widths[1] == 0) ? ColorCodingColumWidthDefault : widths[1]) : 0;
                    var hintsColumnWidth = ShowHintsColumn ? ((widths[2] == 0) ? HintsColumnWidthDefault : widths[2]) : 0;
                    var stickyNotesColumnWidth = ShowStickyNotes ? (widths[3] == 0 ? StickyNotesColumnWidthDefault : widths[3]) : 0;
                    var fsidColumnWidth = ShowFSIDColumn ? (widths.Length > 4 && widths[4] != 0 ? widths[4] : FSIDColumnWidthDefault) : 0;
                    var dateColumnWidth = widths[5];
                    if (dateColumnWidth > 0 && lstPeople.DateColumnIndex > -1) {
                        // Example: saved "200,44,36,28,90,85", all columns shown, client width 500
                        // and a 17 px scroll bar: name = 500-85-44-36-90-28-17-4 = 196. With
                        // resetNameWidth false the saved 200 is used instead; either way the name
                        // column is never set below 50.
                        var fullNameWidth = resetNameWidth ? ClientRectangle.Width - dateColumnWidth - colorColumnWidth - hintsColumnWidth -
                                                             fsidColumnWidth - stickyNotesColumnWidth - scrollBarWidth - 4 :
                                                             widths[0];
                        ThemedListView.SetColumnWidth(colName, Math.Max(50, fullNameWidth));
                        ThemedListView.SetColumnWidth(colDate, dateColumnWidth);
                    }
                    else
                    {
                        // No saved date width or no date column: the date column keeps its current
                        // width (0 when absent) and only the name column is refit around it.
                        dateColumnWidth = lstPeople.DateColumnIndex > -1 ? colDate.Width : 0;
                        var fullNameWidth = resetNameWidth ? ClientRectangle.Width - dateColumnWidth - colorColumnWidth - hintsColumnWidth -
                                                             fsidColumnWidth - stickyNotesColumnWidth - scrollBarWidth - 4 :
                                                             widths[0];
                        ThemedListView.SetColumnWidth(colName, Math.Max(50, fullNameWidth));
                    }
                    ThemedListView.SetColumnWidth(colColor, colorColumnWidth);
                    ThemedListView.SetColumnWidth(colHints, hintsColumnWidth);
                    ThemedListView.SetColumnWidth(colStickyNotes, stickyNotesColumnWidth);
                    ThemedListView.SetColumnWidth(colFSID, fsidColumnWidth);
                    isRead = true;
                } else {
                    // Nothing saved yet: optional columns get their defaults, and the name width
                    // here subtracts color, hints and FSID only, leaving the date column
                    // untouched.
                    ThemedListView.SetColumnWidth(colColor, ShowColorCodingColumn ? ColorCodingColumWidthDefault : 0);
                    ThemedListView.SetColumnWidth(colHints, ShowHintsColumn ? HintsColumnWidthDefault : 0);
                    ThemedListView.SetColumnWidth(colFSID, ShowFSIDColumn ? FSIDColumnWidthDefault : 0);
                    ThemedListView.SetColumnWidth(colStickyNotes, ShowStickyNotes ? StickyNotesColumnWidthDefault : 0);
                    ThemedListView.SetColumnWidth(colName, ClientRectangle.Width - colColor.Width - colHints.Width - colFSID.Width - scrollBarWidth - 4);
                }
            } catch (Exception) {
                /* Do nothing */
            }
            if (!isRead) {
                // Fallback fit: the name column takes the client width minus date, color, hints,
                // FSID, scroll bar and 4 px.
                ThemedListView.SetColumnWidth(colName, ClientRectangle.Width - colDate.Width - colColor.Width - colHints.Width - colFSID.Width - scrollBarWidth - 4);
            }
        }

        private void UpdateListColumns(string dateText, int dateWidth) {
            // Rebuilds the displayed column set in the order name, color, hints, sticky notes,
            // FSID, date, then sets the date header text and width. Width saving is suspended
            // meanwhile so widths changed by the rebuild aren't written to settings, and
            // afterwards restored to its earlier value rather than forced on.
            lstPeople.BeginUpdate();
            var lastSaveWidthSetting = _isSaveWidthEnabled;
            _isSaveWidthEnabled = false;

            _columns.Clear();
            _columns.Add(colName);
            if (ShowColorCodingColumn)
                _columns.Add(colColor);
            if (ShowHintsColumn)
                _columns.Add(colHints);
            if (ShowStickyNotes)
                _columns.Add(colStickyNotes);
            if (ShowFSIDColumn)
                _columns.Add(colFSID);
            // A zero date width, as passed for None, drops the date column altogether.
            if (dateWidth > 0)
                _columns.Add(colDate);

            lstPeople.ChangeDisplayedColumns(_columns.ToArray());
            ThemedListView.SetColumnText(colDate, dateText);
            ThemedListView.SetColumnWidth(colDate, dateWidth);

            lstPeople.EndUpdate();
            _isSaveWidthEnabled = lastSaveWidthSetting;
        }

        private void lstPeople_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e) {
            // Persists widths after any column resize once the list exists and saving is enabled.
            // A column now at width 0 is hidden, so its earlier saved width is kept: with
            // "200,44,36,28,90,85" saved and color hidden, 44 is stored again rather than 0, and
            // showing color later restores 44.
            if (lstPeople.Created && _isSaveWidthEnabled) {
                var settings = Properties.Settings.Default.PeopleCollectionListViewColumnWidths;
                if (!string.IsNullOrEmpty(settings)) {
                    try
                    {
                        var widths = settings.Split(',').Select(int.Parse).ToArray();
                        var colorColumnWidth = (colColor.Width == 0) ? widths[1] : colColor.Width;
                        var hintsColumnWidth = (colHints.Width == 0) ? widths[2] : colHints.Width;
                        var stickyNotesColumnWidth = (colStickyNotes.Width == 0) ? widths[3] : colStickyNotes.Width;
                        var fsidColumnWidth = (colFSID.Width == 0) ? widths[4] : colFSID.Width;
                        settings = $"{colName.Width}," + $"{colorColumnWidth}," + $"{hintsColumnWidth}," + $"{stickyNotesColumnWidth}," + $"{fsidColumnWidth}," + $"{colDate.Width}";
                    }
                    catch (Exception)
                    {
                        // When the saved string can't be parsed or has too few entries, the
                        // current widths are written as they are, zeros included.
                        settings = $"{colName.Width}," + $"{colColor.Width}," + $"{colHints.Width}," + $"{colStickyNotes.Width}," + $"{colFSID.Width}," + $"{colDate.Width}";
                    }
                }
                else
                    settings = $"{colName.Width}," + $"{colColor.Width}," + $"{colHints.Width}," + $"{colStickyNotes.Width}," + $"{colFSID.Width}," + $"{colDate.Width}";
                Properties.Settings.Default.PeopleCollectionListViewColumnWidths = settings;
            }
        }

        #endregion

        #region Event Handlers

        #region IPeopleCollectionListView members

        void IPeopleCollectionListView.ReceiveFocus() {
            lstPeople.Focus();
        }

        void IPeopleCollectionListView.Invalidate(bool resetColWidths) {
            // Rebuilds headers, sets the row count to persons plus header rows (120 persons and 3
            // headers give 123 rows) and clears the row caches. lstPeople_VirtualListSizeChanged
            // isn't attached to the list's event in InitializeComponent, so it is called directly
            // here and elsewhere.
            if (_presenter == null || _presenter.IsDisposed) {
                return;
            }
            RefreshGroupHeaders(resetColWidths);

            lstPeople.VirtualListSize = _presenter.CountItems + _headers.Count;
            lstPeople_VirtualListSizeChanged(lstPeople, null);
            lstPeople.Invalidate(true);
        }

        void IPeopleCollectionListView.ClearPeopleIndexCache() {
            ClearPeopleCacheData();
        }

        private void RefreshGroupHeaders(bool resetColWidths = false) {
            // Recomputes which optional columns show, reapplies the saved date choice to the
            // columns and rebuilds group headers; it must run before VirtualListSize is set,
            // because the row count includes _headers.Count.
            if (ShowHintsColumn != (_displayHints && tsbHints.Enabled))
            {
                ShowHintsColumn = (_displayHints && tsbHints.Enabled);
            }

            if (ShowFSIDColumn != (_displayFSID && tsbFSID.Enabled))
            {
                ShowFSIDColumn = _displayFSID && tsbFSID.Enabled;
            }

            if(ShowStickyNotes != (_stickyNotes && tsbStickyNotes.Enabled && Settings.Default.ShowStickyNotes))
            {
                ShowStickyNotes = _stickyNotes && tsbStickyNotes.Enabled;
            }

            if (ShowColorCodingColumn != (_displayColorCoding && tsbColorCoding.Enabled))
            {
                ShowColorCodingColumn = (_displayColorCoding && tsbColorCoding.Enabled);
            }
            // The first call always resets column widths whatever the argument; later calls follow
            // resetColWidths.
            SetupIndexColumns((DisplayedIndexData)Properties.Settings.Default.PeopleIndexData, (_wasRefreshedOnce) ? resetColWidths : true);
            _wasRefreshedOnce = true;
            CreateGroupHeaders();
        }

        public void Refresh(IEnumerable<PersonID> relatedPersons) {
            RefreshInternal(relatedPersons);
        }

        private void RefreshInternal(IEnumerable<PersonID> relatedPersons = null) {
            // With a list of persons only their cached rows are rebuilt; without one the whole
            // cache is dropped. Either way the row count is reset and the presenter's selected
            // person is reselected at its row.
            if (_presenter?.IsDisposed ?? true) {
                return;
            }

            // The color-coding controls are re-evaluated only when the presence of color groups no
            // longer matches the menu item's Enabled state.
            if (colorCodingToolStripMenuItem.Enabled != _presenter.IsAnyColorGroup()) {
                SetColorCodingIsEnabledOptions();
            }

            RefreshGroupHeaders();

            var connectionService = _presenter?.WorkItem?.RootWorkItem?.Services?.Get<IConnectionManager>();
            if (connectionService != null) {
                lstPeople.IsNetworkOnline = connectionService.ConnectionState == ConnectionState.Connected;
            }
            lstPeople.VirtualListSize = (_presenter?.CountItems ?? 0) + _headers.Count;
            if (relatedPersons != null) {
                foreach (var person in relatedPersons) {
                    ClearPeopleCacheData(person);
                }
            } else {
                lstPeople_VirtualListSizeChanged(lstPeople, null);
            }          

            // Caption is the current stack button's text with its mnemonic & removed plus the
            // person count with thousands separators, e.g. "Index: 1,234".
            panelIndex.CaptionText = string.Format("{0}: {1:N0}",
             ((ToolStripButton)btnStack.Items[_currentStack]).Text.Replace("&", ""),
              _presenter.CountItems);
            var selectedIdx = _presenter.GetSelectedPersonIndex();
            // Person index plus the headers before it gives the row index; -1 clears the
            // selection.
            SelectListViewItem(selectedIdx >= 0 ? selectedIdx + GetGroupHeaderOffset(selectedIdx) : -1);
            base.Refresh();
        }

        public override void Refresh() {
            RefreshInternal();
        }

        /// <summary>
        /// Call async task to resolve color coding
        /// </summary>
        public async Task RefreshColorCodingAsync() {
            // Refresh Color Coding
            if (colorCodingToolStripMenuItem.Enabled != _presenter.IsAnyColorGroup()) {
                SetColorCodingIsEnabledOptions();
            }
            // Recomputes colors for the rows held in _blockedCache. Callers share one
            // CancellationTokenSource, created lazily; cancellation before the loop throws
            // OperationCanceledException out of this method, while cancellation during a person's
            // await ends the loop quietly. Only rows whose color list actually changed are
            // repainted.
            if (lstPeople.ColorColumnIndex > -1 && ShowColorCodingColumn) {
                CancellationToken cancellationToken;
                lock (_refreshColorCodingCtsSyncObj) {
                    if (_refreshColorCodingCts == null) {
                        _refreshColorCodingCts = new CancellationTokenSource();
                    }
                    cancellationToken = _refreshColorCodingCts.Token;
                }
                cancellationToken.ThrowIfCancellationRequested();
                List<ListViewItem> blocked;
                lock (_blockedCacheLocker) {
                    if (_blockedCache == null || _blockedCache.Length < 1)
                        return;
                    // Snapshot under the lock, because LstPeople_CacheVirtualItems can replace
                    // _blockedCache while this loop awaits.
                    blocked = new List<ListViewItem>(_blockedCache);
                }
                foreach (var vi in blocked) {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (!(vi?.SubItems?.ContainsKey("PersonColorSubItem") ?? false)) {
                        continue;
                    }
                    if (!(vi.SubItems["PersonColorSubItem"] is PersonColorSubItem personColorSubItem)) {
                        continue;
                    }
                    var personColors = await _presenter.GetColorsForPersonAsync(personColorSubItem.PersonID, cancellationToken);
                    if (cancellationToken.IsCancellationRequested) {
                        break;
                    }

                    if (personColorSubItem.PersonColors != null && personColorSubItem.PersonColors.SequenceEqual(personColors)) {
                        continue;
                    }

                    personColorSubItem.PersonColors = personColors.ToList();

                    if (lstPeople.IsDisposed) {
                        break;
                    }
                    // vi.Index is rechecked against the current row count, since the list may have
                    // shrunk during the await; an empty rectangle means the row is off screen and
                    // needs no repaint.
                    int itemIndex = vi.Index;
                    if (itemIndex > -1 && itemIndex < lstPeople.VirtualListSize) {
                        var rect = lstPeople.GetItemRect(itemIndex);
                        if (!rect.IsEmpty) {
                            lstPeople.Invalidate(rect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels pending color work and forgets the source, so the next RefreshColorCodingAsync
        /// starts with a fresh token.
        /// </summary>
        public void CancelRefreshColorCoding() {
            lock (_refreshColorCodingCtsSyncObj) {
                _refreshColorCodingCts?.Cancel();
                _refreshColorCodingCts = null;
            }
        }

        /// <summary>
        /// Disables search, sort, filter and stack controls while waiting and shows the wait
        /// control centred on the list, then shifted down by its own height; re-enabling hides it
        /// and sends it behind the list.
        /// </summary>
        private void ToggleControlStates(bool enabled) {
            cbxSort.Enabled = enabled;
            txtFind.Enabled = enabled;
            btnFindPrev.Enabled = enabled;
            btnFindNext.Enabled = enabled;

            if (enabled == false) {
                Point p = new Point(lstPeople.Width / 2 - waitControl.Width / 2, lstPeople.Height / 2 - waitControl.Height / 2);
                p.Y += waitControl.Height;
                waitControl.Location = p;
                waitControl.Visible = enabled == false;
                waitControl.BringToFront();
            } else {
                waitControl.Visible = false;
                waitControl.SendToBack();
            }

            filterHost.Enabled = enabled;
            btnStack.Enabled = enabled;

        }

        #endregion //IPeopleCollectionListView members

        #region Event Handlers

        #region Form

        protected override void OnLoad(EventArgs e) {
            // base.OnLoad raises Load, so PeopleCollectionListView_Load (column setup, _isLoaded)
            // runs before the sort order is applied here. Exceptions in this body are swallowed
            // and _isLoading is still cleared.
            try {
                _isLoading = true;
                base.OnLoad(e);

                PersonSortOrder sortOrder = _presenter.GetSortOrder();
                // cbxSort's item order has to follow PersonSortOrder's values, because the index
                // and the enum are cast to each other here and in the sort handlers.
                cbxSort.SelectedIndex = (int)sortOrder;

                txtFind.Text = "";

                // this can be reset to 0 if we try to access physical records that haven't been loaded yet
                lstPeople.VirtualListSize = 0;
                lstPeople_VirtualListSizeChanged(lstPeople, null);

                ((ToolStripButton)btnStack.Items[0]).CheckState = CheckState.Checked;
                ((ToolStripButton)btnStack.Items[1]).CheckState = CheckState.Unchecked;
                ((ToolStripButton)btnStack.Items[2]).CheckState = CheckState.Unchecked;

                // Each menu item's Click invokes the named WorkItem command;
                // PeopleCollectionListView_Disposed removes the same invokers.
                _presenter.WorkItem.Commands["People_ViewPerson"].AddInvoker(viewDetailsToolStripMenuItem, "Click");
                _presenter.WorkItem.Commands["SetAsHomePerson"].AddInvoker(menuSetHomePerson, "Click");
                _presenter.WorkItem.Commands["AddPersonBookmark"].AddInvoker(menuAddBookmark, "Click");
                _presenter.WorkItem.Commands["DeletePersonBookmark"].AddInvoker(menuDeleteBookmark, "Click");
                _presenter.WorkItem.Commands["DeletePerson"].AddInvoker(menuDeletePerson, "Click");
                _presenter.WorkItem.Commands["EditPerson"].AddInvoker(editPersonToolStripMenuItem, "Click");
                _presenter.WorkItem.Commands["ExportBranch"].AddInvoker(exportBranchToolStripMenuItem, "Click");

                _presenter.SetListType(PersonListDisplayType.Index, true);
                SetSortOrder(sortOrder);

                // After bookmark or home-person commands the affected cached rows are evicted so
                // their icons are regenerated; for the home person, both the index
                // GetHomePersonIndex reports and the selected row are dropped.
                menuAddBookmark.Click += delegate {
                    RemoveListViewItem(_selectedIndex);
                };
                menuDeleteBookmark.Click += delegate {
                    RemoveListViewItem(_selectedIndex);
                };
                menuSetHomePerson.Click += delegate {
                    RemoveListViewItem(_presenter.GetHomePersonIndex());
                    RemoveListViewItem(_selectedIndex);
                };
            }
            catch { }
            finally {
                _isLoading = false;
            }
            // Disposed is hooked only after a load, so the invoker removal runs only for a control
            // that was loaded.
            Disposed += PeopleCollectionListView_Disposed;
        }

        private void RemoveListViewItem(int selectedIndex)
        {
            // Drops one cached row by row index, telling lstPeople about the item first when the
            // weak entry still holds it.
            lock (_listViewItemCacheLocker) {
                if (_listViewItemCache.TryGet(selectedIndex, out var lvtag)) {
                    lstPeople.OnListViewItemRemoved(lvtag);
                }
                _listViewItemCache.Remove(selectedIndex);
            }
        }

        private void PeopleCollectionListView_Disposed(object sender, EventArgs e) {
            // Disposes both timers and detaches the command invokers added in OnLoad; this needs
            // _presenter and its WorkItem to still be reachable at disposal.
            if (_delayTimer != null) {
                _delayTimer.Dispose();
                _delayTimer = null;
            }
            if (_delayTimer2 != null) {
                _delayTimer2.Dispose();
                _delayTimer2 = null;
            }

            _presenter.WorkItem.Commands["People_ViewPerson"].RemoveInvoker(viewDetailsToolStripMenuItem, "Click");
            _presenter.WorkItem.Commands["SetAsHomePerson"].RemoveInvoker(menuSetHomePerson, "Click");
            _presenter.WorkItem.Commands["AddPersonBookmark"].RemoveInvoker(menuAddBookmark, "Click");
            _presenter.WorkItem.Commands["DeletePersonBookmark"].RemoveInvoker(menuDeleteBookmark, "Click");
            _presenter.WorkItem.Commands["DeletePerson"].RemoveInvoker(menuDeletePerson, "Click");
            _presenter.WorkItem.Commands["EditPerson"].RemoveInvoker(editPersonToolStripMenuItem, "Click");
            _presenter.WorkItem.Commands["ExportBranch"].RemoveInvoker(exportBranchToolStripMenuItem, "Click");
        }

        #endregion //Form

        #region IPeopleCollectionListView impl

        void IPeopleCollectionListView.SelectIndex(int idx) {
            // Takes a person index and turns it into a row index (negative values pass through as
            // no selection), then applies it on the UI thread, posting asynchronously when called
            // from another thread.
            if (idx >= 0)
                idx += GetGroupHeaderOffset(idx);
            if (InvokeRequired) {
                BeginInvoke((Action<int>)SelectListViewItem, idx);
                return;
            }
            SelectListViewItem(idx);
        }

        #endregion //IPeopleCollectionListView impl

        #region UpperStack Control

        private void cbxSort_SelectedIndexChanged(object sender, EventArgs e) {
            // Applies a sort picked by the user only when it differs from the presenter's; the
            // find text is cleared first when no row is selected.
            if (_isLoading)
            {
                return;
            }

            if (_presenter?.IsDisposed ?? false) {
                return;
            }
            if (cbxSort.SelectedIndex >= 0 && _presenter != null && cbxSort.SelectedIndex != (int)_presenter.GetSortOrder()) {
                if (lstPeople?.SelectedIndices.Count == 0) {
                    txtFind.Text = string.Empty;
                }
                SetSortOrder((PersonSortOrder)cbxSort.SelectedIndex);
            }
        }

        private void cbxSort_MouseWheel(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs)e).Handled = true;
        }

        private void SetSortOrder(PersonSortOrder sortOrder) {
            // Empties the list before changing the sort so no rows are fetched in the old order.
            // Date and sticky-note sorts turn headers on and label the name column from the
            // secondary sort; the two name sorts turn them off.
            lstPeople.VirtualListSize = 0;
            lstPeople_VirtualListSizeChanged(lstPeople, null);

            _presenter.SetSortOrder(sortOrder);

            switch (sortOrder) {
                case PersonSortOrder.FamilyName:
                    ThemedListView.SetColumnText(colName, GlobalStrings.FamilyGiven);
                    _bHeadersOn = false;
                    break;
                case PersonSortOrder.GivenName:
                    ThemedListView.SetColumnText(colName, GlobalStrings.GivenFamily);
                    _bHeadersOn = false;
                    break;
                case PersonSortOrder.BirthDate:
                case PersonSortOrder.MarrDate:
                case PersonSortOrder.DeathDate:
                case PersonSortOrder.StickyNote:
                    var secondary = _presenter.GetSecondarySortOrder();
                    var colNameHeaderText = (secondary == PersonSortOrder.FamilyName ) ? GlobalStrings.FamilyGiven : GlobalStrings.GivenFamily;
                    ThemedListView.SetColumnText(colName, colNameHeaderText);
                    _bHeadersOn = true;
                    break;
            }
        }

        public void Wait(bool wait) {
            // Marshals synchronously to the UI thread. Entering wait empties the list and its
            // caches before disabling controls; leaving wait only re-enables controls and doesn't
            // restore the row count.
            if (this.InvokeRequired) {
                this.Invoke(new Action<bool>(Wait), new object[] { wait });
            }
            else {
                if (wait) {
                    // this can be reset to 0 if we try to access physical records that haven't been loaded yet
                    lstPeople.VirtualListSize = 0;
                    lstPeople_VirtualListSizeChanged(lstPeople, null);
                }
                ToggleControlStates(!wait);
            }
        }

        #endregion //UpperStack Control

        #region LowerStack Control

        private void txtFind_KeyDown(object sender, KeyEventArgs e) {
            // Up and Down in the find box move the list selection by one row, clear the search
            // text and select at once without the timer; any other key restarts the 500 ms timer,
            // so the search runs once typing pauses.
            if (0 <= lstPeople.SelectedIndices.Count) {
                var index = (lstPeople.SelectedIndices.Count == 0) ? 0 : lstPeople.SelectedIndices[0];

                var pressArrowKey = false;
                // Here index is a row index that can land on a header row. SelectPerson
                // receives the person index for that row.
                if (e.KeyValue == (int)Keys.Down && index < lstPeople.VirtualListSize - 1) {
                    pressArrowKey = true;
                    index++;
                } else if (e.KeyValue == (int)Keys.Up && index > 0) {
                    pressArrowKey = true;
                    index--;
                }

                if (pressArrowKey) {
                    txtFind.Text = string.Empty;
                    SelectListViewItem(index);
                    _presenter.SelectPerson(GetPersonIndex(index));
                }
                else {
                    _delayTimer2.Stop();
                    _delayTimer2.Start();
                }
            }
        }

        private void txtFind_SelectedIndexChanged(object sender, EventArgs e) {
            // Picking a recent person from the drop-down selects it in the presenter first, then
            // selects the presenter's chosen index in the list.
            _presenter.SelectPerson(txtFind.SelectedItem as IPerson);
            SelectListViewItem(_presenter.GetSelectedPersonIndex());
        }

        public void UpdatePersonMru() {
            // Refills the drop-down from the presenter's most-recently-used list, skipping null
            // entries.
            txtFind.Items.Clear();

            foreach (var person in _presenter.PersonMru) {
                if (person != null) {
                    txtFind.Items.Add(person);
                }
            }
        }

        private void delayTimer2_Tick(object sender, EventArgs e) {
            // Runs the contains-name search after typing pauses. Find buttons are enabled only
            // while there is text; a miss (-1) clears the list selection, a hit selects its row
            // and tells the presenter. The caret saved before the search is put back so typing
            // continues where it was.
            _delayTimer2.Stop();

            if (_presenter?.IsDisposed ?? true) {
                return;
            }

            var start = txtFind.SelectionStart;
            var length = txtFind.SelectionLength;
            if (0 < lstPeople.VirtualListSize) {
                btnFindPrev.Enabled = txtFind.Text.Length != 0;
                btnFindNext.Enabled = txtFind.Text.Length != 0;
                if (txtFind.Text.Length > 0) {
                    var item = _presenter.FindPersonByContainsName(txtFind.Text);

                    if (item == -1)
                        SelectListViewItem(item);
                    else {
                        SelectListViewItem(item + GetGroupHeaderOffset(item));
                        _presenter.SelectPerson(item);
                    }
                }
            }

            if (txtFind.Text.Length > 0) {
                txtFind.Focus();
                if (txtFind.SelectionStart != start || txtFind.SelectionLength != length) {
                    txtFind.SelectionStart = start;
                    txtFind.SelectionLength = length;
                }
            }
        }

        private void btnFindPrev_Click(object sender, EventArgs e) {
            // Searches backwards starting from the person of the row above the committed one;
            // nothing happens when no row is committed.
            if (_selectedIndex >= 0) {
                _presenter.FindByContainsPrev(txtFind.Text, GetPersonIndex(_selectedIndex - 1));
            }
        }

        private void btnFindNext_Click(object sender, EventArgs e) {
            // Searches forwards starting from the person of the row below the committed one.
            if (_selectedIndex >= 0) {
                _presenter.FindByContainsNext(txtFind.Text, GetPersonIndex(_selectedIndex + 1));
            }
        }

        #endregion //LowerStack Control

        #region ListView member

        private void lstPeople_SelectedIndexChanged(object sender, EventArgs e) {
            // Each selection change restarts the 250 ms timer, so fast arrowing only commits the
            // last row reached; the hint sub-item of the new row is updated at once.
            _delayTimer.Stop();
            if (0 < lstPeople.SelectedIndices.Count && _selectedIndex != lstPeople.SelectedIndices[0]) {
                _delayTimer.Start();
                HintListViewSelectedIndexChanged();
                // With the delayTimer link, the 'PersonHighlighted' Event
                // will udate the PanelA (with its current history)
            }
        }

        private void delayTimer_Tick(object sender, EventArgs e) {
            // Commits the selection: scrolls to and focuses the row, records it in _selectedIndex
            // and hands its person index to the presenter; a pending right-click menu is shown
            // afterwards.
            _delayTimer.Stop();

            if (_presenter?.IsDisposed ?? true) {
                return;
            }

            if (lstPeople.SelectedIndices.Count != 0) {
                int i = lstPeople.SelectedIndices[0];
                if (_selectedIndex != i) {
                    lstPeople.EnsureVisible(i);
                    lstPeople.FocusedItem = lstPeople.Items[i];
                    _selectedIndex = i;

                    _presenter.SelectPerson(GetPersonIndex(i));
                }
            }

            OnShowPersonMenuIfNeed();
        }

        /// <summary>
        /// Row index to person index. A header row is first moved forward to the next row, so it
        /// maps to the first person under it. Example, headers at rows 0 and 4: row 5 has 2 headers
        /// at or before it and maps to person 3; row 4 steps to 5 and also maps to person 3.
        /// </summary>
        private int GetPersonIndex(int index) {
            int i;
            while (GetGroupHeader(index, out i)) {
                index++;
            }

            return index - i;
        }

        private void SelectListViewItem(int index) {
            // Selects by row index with lstPeople_SelectedIndexChanged detached and reattached in
            // finally, so programmatic selection doesn't restart the timer or call back into the
            // presenter. A negative or past-the-end index clears selection and focus.
            lstPeople.SelectedIndexChanged -= lstPeople_SelectedIndexChanged;
            try {
                if (index >= lstPeople.VirtualListSize)
                    index = -1;
                if (index < 0) {
                    if (lstPeople.SelectedIndices.Count > 0)
                        lstPeople.SelectedIndices.Clear();
                    if (lstPeople.FocusedItem != null)
                        lstPeople.FocusedItem.Focused = false;
                } else {
                    lstPeople.SelectedIndices.Clear();
                    lstPeople.SelectedIndices.Add(index);
                    lstPeople.FocusedItem = lstPeople.Items[index];
                    // When the list isn't focused the row is placed five rows below the top where
                    // possible: index 20 in a list of 100 sets TopItem to row 15.
                    if (!lstPeople.Focused) {
                        if (lstPeople.VirtualListSize > 10 && index > 4)
                            lstPeople.TopItem = lstPeople.Items[index - 5];
                        else
                            lstPeople.TopItem = lstPeople.Items[0];
                    }
                    lstPeople.EnsureVisible(index);
                }

                _selectedIndex = index;
            }
            finally {
                lstPeople.SelectedIndexChanged += lstPeople_SelectedIndexChanged;
            }
        }

        private void FillListViewItem(ListViewItem lvi, PersonInfo info) {
            // The home person icon takes precedence over the bookmark icon; neither gives no
            // image.
            if (lvi != null) {
                if (info.IsHomePerson) {
                    lvi.ImageIndex = (int)(PeopleCollectionListItemIndexType.HomePersonIcon);
                } else if (info.IsBookmarked) {
                    lvi.ImageIndex = (int)(PeopleCollectionListItemIndexType.BookmarkIcon);
                } else {
                    lvi.ImageIndex = -1;
                }
            }
        }

        private void lstPeople_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // Every row the list asks for goes through the cache, which builds it on a miss.
            e.Item = GetOrGenerateListViewItem(e.ItemIndex);
        }

        private ListViewItem GenerateListViewItem(int index)
        {
            // Header rows become header items; person rows ask the presenter for row index minus
            // headers before it. A missing presenter or a PersonInfo without a Person yields an
            // empty stub padded to the column count.
            if (GetGroupHeader(index, out var offset, out var headerText)) {
                return GenerateGroupHeaderItem(headerText);
            }

            if (_presenter == null || _presenter.IsDisposed) {
                return GenerateStubListViewItem();
            }

            var info = _presenter.GetPersonInfo(index - offset);
            if (info.Person != null) {
                return GenerateListViewItemFromPersonInfo(index, info);
            }
            else {
                var lvi = GenerateStubListViewItem();
                FillListViewItem(lvi, info);
                return lvi;
            }
        }

        private ListViewItem GenerateListViewItemFromPersonInfo(int index, PersonInfo info)
        {
            // Init fixed SubItem
            var item = new ListViewItem((info.Person).ToString(info.NameFormat));
            if (lstPeople.ColorColumnIndex > -1) {
                var personId = (int)info.Person.ID;

                if (ShowColorCodingColumn) {
                    var personColorSubItem = new PersonColorSubItem(personId);
                    item.SubItems.Add(personColorSubItem);
                    var personTask = _presenter.GetColorsForPersonAsync(personId);
                    if (!personTask.IsCompleted) {
                        personTask.ContinueWith((tsk) =>
                        {
                            if (!lstPeople.IsDisposed && index < lstPeople.VirtualListSize) {
                                var rect = lstPeople.GetItemRect(index);
                                if (!rect.IsEmpty) {
                                    var colors = tsk.Result;
                                    personColorSubItem.PersonColors = colors.ToList();
                                    lstPeople.Invalidate(rect);
                                }
                            }
                        }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    else {
                        var colors = personTask.Result;
                        personColorSubItem.PersonColors = colors.ToList();
                    }
                } else {
                    // Color column present but hidden: an empty color sub-item still fills the
                    // slot so later sub-items keep their positions.
                    item.SubItems.Add(new PersonColorSubItem(personId));
                }
            }

            if (lstPeople.HintColumnIndex > -1) {
                item.SubItems.Add(lstPeople.GetHintSubItem(info.Person, index, _selectedIndex == index));
                // Rows whose hint sub-item is created here are marked visible, so
                // GetOrGenerateListViewItem doesn't update them again.
                _visible.Add(index);
            }

            if (lstPeople.StickyNoteIndex > -1) {
                item.SubItems.Add(GetStickyNoteSubItem(info.Person));
            }

            if (lstPeople.FSIDColumnIndex > -1 && ShowFSIDColumn) {
                item.SubItems.Add(GetFSIDSubItem(info.Person));
            }

            if (lstPeople.DateColumnIndex > -1) {
                item.SubItems.Add(GetDateSubItem(info.Person));
            }

            FillListViewItem(item, info);
            return item;
        }

        private GroupHeaderItem GenerateGroupHeaderItem(string headerText) {
            // Header rows use the control colors and a bold font, padded with empty sub-items like
            // a stub.
            var headerItem = new GroupHeaderItem(headerText){BackColor = Settings.Default.ControlColor, ForeColor = Settings.Default.ControlTextColor};
            headerItem.Font = new Font(headerItem.Font, FontStyle.Bold);
            FillSubItemsStubs(headerItem);
            return headerItem;
        }

        private ListViewItem GenerateStubListViewItem() {
            var stub = new ListViewItem();
            FillSubItemsStubs(stub);

            return stub;
        }

        private void FillSubItemsStubs(ListViewItem item) {
            // A new ListViewItem already has one sub-item for its text, so padding starts at
            // Count+1; with six columns a bare item receives five empty sub-items.
            for (var i = item.SubItems.Count + 1; i <= lstPeople.Columns.Count; i++) {
                item.SubItems.Add(string.Empty);
            }
        }

        #endregion ListView member

        #region Cache VirtualItems

        /// <summary>
        /// Array of the rows currently on screen, rebuilt by LstPeople_CacheVirtualItems and read
        /// by RefreshColorCodingAsync and ClearPeopleCacheData; always accessed under
        /// _blockedCacheLocker.
        /// </summary>
        private ListViewItem[] _blockedCache;
        private object _blockedCacheLocker = new object();

        /// <summary>
        /// _firstItem and the two previous-range fields record the top row and the range of the
        /// last cache pass; _emptyPerson is reset by ClearPeopleCacheData.
        /// </summary>
        private int _firstItem = 0;
        private WeakReference<ListViewItem> _emptyPerson = null;

        private int _previousTopCacheIndex = -1;
        private int _previousBottomCacheIndex = -1;

        /// <summary>
        /// Row index to generated item, held weakly so rows can be collected; ClearPeopleCacheData
        /// replaces it wholesale, and every access takes _listViewItemCacheLocker.
        /// </summary>
        private WeakRefDictionary<int, ListViewItem> _listViewItemCache = new WeakRefDictionary<int, ListViewItem>();
        private object _listViewItemCacheLocker = new object();

        /// <summary>
        /// _visible holds row indexes whose hint sub-item is current; _columns is the scratch list
        /// UpdateListColumns fills.
        /// </summary>
        private readonly HashSet<int> _visible = new HashSet<int>();
        private readonly IList<ColumnHeader> _columns = new List<ColumnHeader>();

        private void LstPeople_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e) {
            // Uses TopItem and row height rather than the range the event proposes: client height
            // 400 and 20 px rows give 20 rows per page, so top 10 caches rows 10 to 30 (21 items),
            // capped at the last item. Hint priority is then lowered for rows that left this
            // range.
            int topItem = lstPeople.TopItem.Index;
            int amountOfTopItemsPerPage = lstPeople.ClientSize.Height / lstPeople.GetItemRect(topItem).Height;
            int bottomItem = topItem + amountOfTopItemsPerPage >= lstPeople.Items.Count
                ? lstPeople.Items.Count - 1
                : topItem + amountOfTopItemsPerPage;

            _firstItem = topItem;

            lock (_blockedCacheLocker) {
                _blockedCache = new ListViewItem[bottomItem - topItem + 1];
                for (int i = topItem; i <= bottomItem; i++) {
                    _blockedCache[i - topItem] = GetOrGenerateListViewItem(i);
                }
            }
            SetNewVisibleRange(topItem, bottomItem);
            _previousTopCacheIndex = topItem;
            _previousBottomCacheIndex = bottomItem;
        }

        private ListViewItem GetOrGenerateListViewItem(int index) {
            // Returns the cached row or builds it. A weak entry whose item was collected counts as
            // missing; its key is removed through RemoveListViewItem, which re-enters the same
            // lock on this thread, before the new item is added.
            ListViewItem item;
            lock (_listViewItemCacheLocker) {
                if (!_listViewItemCache.TryGet(index, out item) || item == null) {
                    item = GenerateListViewItem(index);
                    if (_listViewItemCache.ContainsKey(index)) {
                        RemoveListViewItem(index);
                    }
                    _listViewItemCache.Add(index, item);
                }
            }
            // The first time a person row is served while outside _visible, its hint sub-item is
            // refreshed with the current selection state.
            if (lstPeople.HintColumnIndex > -1) {
                if (!GetGroupHeader(index, out var offset) &&  !_visible.Contains(index)) {
                    var personInfo = _presenter.GetPersonInfo(index - offset);
                    var selected = lstPeople.SelectedIndices.Count > 0 && lstPeople.SelectedIndices[0] == index;
                    lstPeople.UpdateHintSubItem(personInfo.Person, item, selected);
                    _visible.Add(index);
                }
            }

            return item;
        }

        /// <summary>
        /// Splits the move from the previous cache range to the new one into sub-ranges: rows
        /// leaving get Low priority and rows entering get High. Example: previous 10-30, new 15-35
        /// gives Low for 10-14 and High for 31-35. With no previous range (-1, -1) the whole new
        /// range is High, passed with an end of bottomIndex+1.
        /// </summary>
        [Obsolete]
        public static void ChangeHintPriorityInRange(int topIndex, int bottomIndex, int previousTopCacheIndex, int previousBottomCacheIndex,
                                                            Action<int, int, HintPriority> changeHintPriority)
        {
            if (previousTopCacheIndex == -1 && previousBottomCacheIndex == -1) {
                changeHintPriority(topIndex, bottomIndex + 1, HintPriority.High);
                return;
            }

            if (previousTopCacheIndex < topIndex) {
                changeHintPriority.Invoke(previousTopCacheIndex, Math.Min(topIndex - 1, previousBottomCacheIndex),
                                                HintPriority.Low);
            }

            if (previousTopCacheIndex > topIndex) {
                changeHintPriority.Invoke(topIndex, Math.Min(previousTopCacheIndex - 1, bottomIndex),
                                                HintPriority.High);
            }

            if (previousBottomCacheIndex < bottomIndex) {
                changeHintPriority.Invoke(Math.Max(topIndex, previousBottomCacheIndex + 1), bottomIndex,
                                                HintPriority.High);
            }

            if (previousBottomCacheIndex > bottomIndex) {
                changeHintPriority.Invoke(Math.Max(previousTopCacheIndex, bottomIndex + 1), previousBottomCacheIndex,
                                                HintPriority.Low);
            }
        }

        private void SetNewVisibleRange(int topIndex, int bottomIndex) {
            // Rows below topIndex or at or after bottomIndex leave _visible; for person rows their
            // hint priority is set to Low, header rows are just removed.
            foreach (var idx in _visible.ToList().Where(i => i < topIndex || i >= bottomIndex)) {
                if (!GetGroupHeader(idx, out var offset)) {
                    var personInfo = _presenter.GetPersonInfo(GetPersonIndex(idx - offset));
                    lstPeople.HintSubItemPriorityChange(personInfo.Person, HintPriority.Low);
                }
                _visible.Remove(idx);
            }
        }

        private void HintListViewSelectedIndexChanged() {
            // Marks the newly selected person's hint sub-item as selected; selecting a header row
            // changes nothing.
            if (lstPeople.SelectedIndices.Count == 0) {
                return;
            }
            var selectedIndex = lstPeople.SelectedIndices[0];
            if (!GetGroupHeader(selectedIndex, out var offset))
            {

                var personIndex = selectedIndex - offset;
                var personInfo = _presenter.GetPersonInfo(personIndex);
                lstPeople.UpdateHintSubItem(personInfo.Person, selectedIndex, true);
            }
        }

        #endregion //Cache VirtualItems

        private string GetDateSubItem(IPerson person) {
            // The fact follows the checked date menu item; Lifespan is used only when no fact was
            // picked and returns the person formatted with "ls". A date is formatted "yyyy" when
            // year-only is set, else with its default format; a missing fact or date gives an
            // empty string.
            IFact fact = null;
            if (birthDateToolStripMenuItem.Checked) {
                fact = person.Birth;
            } else if (marriageDateToolStripMenuItem.Checked) {
                fact = person.Marriage;
            } else if (deathDateToolStripMenuItem.Checked) {
                fact = person.Death;
            }         
            if (fact == null && lifespanToolStripMenuItem.Checked) {
                return person.ToString("ls");
            }
            return fact?.Date?.ToString(Properties.Settings.Default.PeopleIndexDataYearOnly ? "yyyy" : null) ?? string.Empty;
        }

        private string GetFSIDSubItem(IPerson person) {
            // Text of the person's preferred SSID fact, or empty when any link in the chain is
            // null.
            return person?.Facts?.GetPreferred(FactTypeID.SSID)?.Text ?? string.Empty;
        }

        private ListViewItem.ListViewSubItem GetStickyNoteSubItem(IPerson person) {
            // The sticky-note cell carries (hasNotes, hasUnread) in its Tag; unread notes are
            // counted only when notes exist, and persons that aren't IStickyNoteContainer get
            // (false, false).
            var hasNotes = false;
            var hasUnread = false;
            if (person is IStickyNoteContainer stickyNoteContainer) {
                hasNotes = stickyNoteContainer.GetStickyNoteCount() > 0;
                if(hasNotes) {
                    hasUnread = stickyNoteContainer.GetUnreadStickyNoteCount() > 0;
                }
            }
            return new ListViewItem.ListViewSubItem { Tag = ValueTuple.Create(hasNotes, hasUnread) };
        }

        private void OnPersonStickyNoteCountChanged(object sender, PersonStickyNoteCountChangedEventArgs e) {
                // The event may come from another thread, so the redraw is posted with
                // BeginInvoke; the sticky-notes controls are re-enabled when both the global
                // setting and the presenter allow them.
                this.BeginInvoke((Action)(() =>
                {
                    RedrawPerson(e.PersonID);
                }));
                if (!stickyNotesToolStripMenuItem.Enabled || !tsbStickyNotes.Enabled) {
                    stickyNotesToolStripMenuItem.Enabled = tsbStickyNotes.Enabled = Settings.Default.ShowStickyNotes && _presenter.StickyNotesEnabled;
                }
        }

        private void OnPersonStickyNotesUpdated(object sender, StickyNotesUpdatedEventArgs e) {
                this.BeginInvoke((Action)(() =>
                {
                    RedrawPerson(e.PersonID);
                }));

        }

        public void RedrawPerson(PersonID personId) {
            // Person index to row index, then the cached row is dropped and that single row
            // repainted so RetrieveVirtualItem builds it afresh; a row past the virtual size is
            // only evicted.
            var itemIndex = _presenter.GetPersonIndex(personId);
            if (itemIndex >= 0) {
                itemIndex += GetGroupHeaderOffset(itemIndex);
                RemoveListViewItem(itemIndex);
                if (lstPeople.VirtualMode && itemIndex >= lstPeople.VirtualListSize) {
                    return;
                }
                lstPeople.RedrawItems(itemIndex, itemIndex, false);
            }
        }

        #region GroupHeaders
        /// <summary>
        /// A header occupies row HeaderIndex and counts HeaderItems persons whose years fall in
        /// YearStart..YearEnd. It is a mutable struct kept in a List, so code edits a copy and
        /// writes it back by index.
        /// </summary>
        public struct GroupHeaderInfo {
            public string HeaderText;
            public int HeaderIndex;
            public int HeaderItems;
            public int YearStart;
            public int YearEnd;
            public GroupHeaderInfo(string headerText, int headerIndex, int headerItems, int yearStart, int yearEnd) {
                HeaderText = headerText; HeaderIndex = headerIndex; HeaderItems = headerItems; YearStart = yearStart; YearEnd = yearEnd;
            }
        }

        /// <summary>
        /// Year bounds used for the last two date headers; undefinedFactYear is SDNDate.MaxYear.
        /// </summary>
        private static readonly int undefinedDate = 9998;
        private static readonly int undefinedFact = 9999;
        private static readonly int undefinedFactYear = MyFamily.Shared.SDNDate.MaxYear;
        /// <summary>
        /// Header rows in row order; the row count is persons plus this list's count.
        /// </summary>
        private readonly List<GroupHeaderInfo> _headers = new List<GroupHeaderInfo>();

        private void CreateGroupHeaders() {
            // Headers exist only when SetSortOrder turned them on and the sort is past the first
            // two choices. Date sorts get year-range headers; the sticky-note sort gets one header
            // at the row equal to the count of people with notes, only when some people have none:
            // 10 persons with 4 having notes puts it at row 4.
            _headers.Clear();
            if (_bHeadersOn && cbxSort.SelectedIndex > 1) {
                if (cbxSort.SelectedIndex < (int)PersonSortOrder.StickyNote) { //i.e. it's anywhere from birthdate - deathdate
                    CreateDateHeaders();
                }
                else if (cbxSort.SelectedIndex == (int) PersonSortOrder.StickyNote) {
                    var count = _presenter.CountPeopleWithStickyNotes();
                    if (count < _presenter.CountItems) {
                        _headers.Add(new GroupHeaderInfo(GlobalStrings.NoStickyNotes, count, 0, 0, 0));

                    }
                }
            }
        }

        private void CreateDateHeaders() {
            // The first year in the sorted list anchors twenty-year ranges on an even decade: 1853
            // gives 185, odd so 184, so 1840; ranges 1840-1859, 1860-1879 and so on are added
            // while the range end is before the current year. Then come a range up to MaxYear-1,
            // one from MaxYear+1 to undefinedDate, and one for exactly MaxYear.
            var first = true;
            foreach(var year in GetSortedYears()) {
                if (first) {
                    first = false;
                    var yearRangeStart = year / 10;
                    if (yearRangeStart % 2 == 1)
                        yearRangeStart--;
                    yearRangeStart *= 10;
                    // A first year below 10 gives start 0, whose range is just 0..0, and the next
                    // range then starts at 1.
                    var yearRangeEnd = (yearRangeStart != 0) ? Math.Max(yearRangeStart + 19, yearRangeStart) : 0;
                    GroupHeaderInfo header;
                    while (yearRangeEnd < DateTime.Now.Year) {
                        var dtStart =
                            Date.CreateInstance(SDNDate.Encode(yearRangeStart, null, null));
                        var dtEnd = Date.CreateInstance(SDNDate.Encode(yearRangeEnd, null, null));
                        var strHeader = String.Format(GlobalStrings.DateHeaderFormat1, dtStart, dtEnd);
                        header = new GroupHeaderInfo(strHeader, 0, 0, yearRangeStart, yearRangeEnd);
                        _headers.Add(header);
                        yearRangeStart = yearRangeEnd + 1;
                        yearRangeEnd = yearRangeStart + 19;
                    }
                    var dtUntilNow = Date.CreateInstance(SDNDate.Encode(yearRangeStart, null, null));
                    var strHeaderUntilNow = String.Format(GlobalStrings.DateHeaderFormat2, dtUntilNow);
                    header = new GroupHeaderInfo(strHeaderUntilNow, 0, 0, yearRangeStart, undefinedFactYear - 1);
                    _headers.Add(header);
                    var strHeaderUndefined = String.Format(GlobalStrings.DateHeaderFormat3, yearRangeStart);
                    header = new GroupHeaderInfo(strHeaderUndefined, 0, 0, undefinedFactYear + 1, undefinedDate);
                    _headers.Add(header);
                    var strHeaderUndefinedYear = String.Format(GlobalStrings.DateHeaderFormat4, yearRangeStart);
                    header = new GroupHeaderInfo(strHeaderUndefinedYear, 0, 0, undefinedFactYear, undefinedFactYear);
                    _headers.Add(header);
                }

                // Each year counts toward the first header whose range contains it.
                for (var i = 0; i < _headers.Count; i++) {
                    var h = _headers[i];
                    if (year >= h.YearStart && year <= h.YearEnd) {
                        h.HeaderItems++;
                        _headers[i] = h;
                        break;
                    }
                }
            }
            // Empty headers are dropped and each kept header's row becomes persons before it plus
            // headers before it. Counts 3, 0, 2 give a header at row 0, the second removed, and
            // the third at 3 + 1 = row 4: rows 1-3 and 5-6 are persons.
            var headersItems = 0;
            var idxDiff = 0;
            for (var i = 0; i < _headers.Count;) {
                var header = _headers[i];
                if (header.HeaderItems == 0) {
                    _headers.RemoveAt(i);
                }
                else {
                    header.HeaderIndex += idxDiff + headersItems;
                    _headers[i++] = header;
                    headersItems++;
                }
                idxDiff += header.HeaderItems;
            }
        }

        private List<int> GetSortedYears() {
            // Years in sort order for the current date sort; other sorts return an empty list, so
            // no date headers are made.
            switch ((PersonSortOrder)cbxSort.SelectedIndex) {
                case PersonSortOrder.BirthDate: return _presenter.GetAllSortedBirthDateYears();
                case PersonSortOrder.MarrDate: return _presenter.GetAllSortedMarriageDateYears();
                case PersonSortOrder.DeathDate: return _presenter.GetAllSortedDeathDateYears();
                // not supported date sorting
                case PersonSortOrder.FamilyName:
                default: return new List<int>();
            }

        }

        private bool GetGroupHeader(int index, out int offset) {
            // Same lookup, discarding the header text.
            return GetGroupHeader(index, out offset, out var _);
        }

        private bool GetGroupHeader(int index, out int offset, out string headerText) {
            // offset counts headers at or before the row; the result is true with the header text
            // when the row is itself a header. Headers at rows 0 and 4: row 5 gives offset 2 and
            // false, row 4 gives offset 2 and true. With headers off everything is offset 0 and
            // false.
            offset = 0;
            headerText = "";
            if (_bHeadersOn && _headers != null && _headers.Count > 0) {
                for (var i = 0; i < _headers.Count; i++) {
                    var header = _headers[i];
                    if (index >= header.HeaderIndex) {
                        offset = i + 1;
                    }
                    if (index == header.HeaderIndex) {
                        headerText = header.HeaderText;
                        return true;
                    }
                }
            }
            return false;
        }

        private int GetGroupHeaderOffset(int index) {
            // Person index to the number of header rows before that person. Headers at rows 0 and
            // 4: person 2 gives 1 (row 3), person 3 gives 2 (row 5).
            var offset = 0;
            if (_bHeadersOn && _headers != null && _headers.Count > 0) {
                for (var i = 0; i < _headers.Count; i++, offset++) {
                    if (index + offset < _headers[i].HeaderIndex)
                        break;
                }
            }
            return offset;
        }
        #endregion

        #endregion

        #region ToolStrip

        /// <summary>
        /// Stack switching runs off each button's CheckedChanged; checking the index button here
        /// only sets its state, since _currentStack already equals STACKINDEX and the handler makes
        /// no change.
        /// </summary>
        private void InitializeToolStripMenu() {
            ((ToolStripButton)btnStack.Items[STACKINDEX]).CheckedChanged += new EventHandler(btnStackIndex_Click);
            ((ToolStripButton)btnStack.Items[STACKBOOKMARKS]).CheckedChanged += new EventHandler(btnStackBookmark_Click);
            ((ToolStripButton)btnStack.Items[STACKHISTORY]).CheckedChanged += new EventHandler(btnStackHistory_Click);
            ((ToolStripButton)btnStack.Items[0]).Checked = true;
        }

        private void btnStackIndex_Click(object sender, EventArgs e) {
            // CheckedChanged also fires on unchecking. Each handler acts only when its stack isn't
            // current, and _currentStack is assigned after the other buttons are toggled, so the
            // handler of the button being unchecked still sees its own stack as current and does
            // nothing.
            lstPeople.BeginUpdate();

            if (_currentStack != STACKINDEX) {
                toolTipList.AutoPopDelay = defaultDelay;
                ((ToolStripButton)btnStack.Items[0]).Checked = true;
                ((ToolStripButton)btnStack.Items[2]).Checked = false;
                ((ToolStripButton)btnStack.Items[1]).Checked = false;
                // Only the index list shows the filter, and returning to it restores the filtered
                // list type.
                filterHost.Visible = true;
                _currentStack = STACKINDEX;
                _presenter.SetFilterListType();
            }

            lstPeople.EndUpdate();
        }

        private void btnStackBookmark_Click(object sender, EventArgs e) {
            lstPeople.BeginUpdate();

            if (_currentStack != STACKBOOKMARKS) {
                toolTipList.AutoPopDelay = defaultDelay;
                ((ToolStripButton)btnStack.Items[0]).Checked = false;
                ((ToolStripButton)btnStack.Items[2]).Checked = false;
                ((ToolStripButton)btnStack.Items[1]).Checked = true;
                // Bookmarks and history hide the filter host and load their own list type.
                filterHost.Visible = false;
                _currentStack = STACKBOOKMARKS;
                _presenter.SetListType(PersonListDisplayType.Bookmark, true);
            }

            lstPeople.EndUpdate();
        }

        private void btnStackHistory_Click(object sender, EventArgs e) {
            lstPeople.BeginUpdate();

            if (_currentStack != STACKHISTORY) {
                // History keeps tooltips up for 15 seconds instead of 5.
                toolTipList.AutoPopDelay = historyDelay;
                ((ToolStripButton)btnStack.Items[0]).Checked = false;
                ((ToolStripButton)btnStack.Items[2]).Checked = true;
                ((ToolStripButton)btnStack.Items[1]).Checked = false;
                filterHost.Visible = false;
                _currentStack = STACKHISTORY;
                _presenter.SetListType(PersonListDisplayType.History, true);
            }
            lstPeople.EndUpdate();
        }


        private void PeopleCollectionListView_Load(object sender, EventArgs e)
        {
            // Reads saved column choices and forces the column-choice items visible. _isLoaded is
            // set before SetupIndexColumns so ResetColumnWidths runs; width saving is enabled only
            // afterwards, so the initial layout isn't written back.
            _lastYearOnly = Properties.Settings.Default.PeopleIndexDataYearOnly;
            tsbYearOnly.Checked = _lastYearOnly;
            yearOnlyToolStripMenuItem.Checked = _lastYearOnly;
            //display always visible some time it's not or random
            tsbHints.Visible = true;
            tsbFSID.Visible = true;
            tsbColorCoding.Visible = true;
            hintsToolStripMenuItem.Visible = true;
            fsidToolStripMenuItem.Visible = true;
            colorCodingToolStripMenuItem.Visible = true;
            toolStripMenuItem5.Visible = true;
            toolStripMenuItem6.Visible = true;

            _displayColorCoding = Properties.Settings.Default.PeopleIndexColorCoding;
            _displayHints = Properties.Settings.Default.PeopleIndexHints;
            _displayFSID = Properties.Settings.Default.PeopleIndexFSID;
            _stickyNotes = Properties.Settings.Default.PeopleIndexStickyNotes;

            CheckColorCodingRelatedControls(_displayColorCoding);
            CheckHintRelatedControls(_displayHints);
            CheckFSIDRelatedControls(_displayFSID);
            // Sticky notes are also gated by the button's Enabled state here, unlike the other
            // three columns.
            CheckStickyNotesRealtedControls(_stickyNotes && tsbStickyNotes.Enabled);

            SetHintsIsEnabledOptions();
            _isLoaded = true;
            SetupIndexColumns((DisplayedIndexData)Properties.Settings.Default.PeopleIndexData, true);
            _isSaveWidthEnabled = true;
        }

        private void btnGoHome_Click(object sender, EventArgs e) {
            _presenter.GotoHomePerson();
        }

        #endregion //ToolStrip

        #region Columns Options

        private void lstPeople_MouseClick(object sender, MouseEventArgs e) {
            // Any click in the list clears the find text.
            txtFind.Text = string.Empty;
        }

        private void SetupIndexColumns(DisplayedIndexData displayedIndexData, bool resetColWidths = true) {
            // Applies one additional-data choice: its menu and tool-strip items are checked and
            // disabled while the rest are enabled, the date column is added or removed, and the
            // choice is saved. Caches are cleared first because the row layout changes.
            ClearPeopleCacheData();
            lstPeople.BeginUpdate();
                        // Check options in the tool strip menu
            tsbShowNone.Checked = noneToolStripMenuItem.Checked = (displayedIndexData == DisplayedIndexData.None);
            tsbShowBirth.Checked = birthDateToolStripMenuItem.Checked = (displayedIndexData == DisplayedIndexData.Birth);
            tsbShowMarriage.Checked = marriageDateToolStripMenuItem.Checked = (displayedIndexData == DisplayedIndexData.Marriage);
            tsbShowDeath.Checked = deathDateToolStripMenuItem.Checked = (displayedIndexData == DisplayedIndexData.Death);
            tsbLifespan.Checked = lifespanToolStripMenuItem.Checked = (displayedIndexData == DisplayedIndexData.Lifespan);

            // Check item options in the tool strip menu
            tsbShowNone.Enabled = noneToolStripMenuItem.Enabled = displayedIndexData != DisplayedIndexData.None;
            tsbShowBirth.Enabled = birthDateToolStripMenuItem.Enabled = displayedIndexData != DisplayedIndexData.Birth;
            tsbShowMarriage.Enabled = marriageDateToolStripMenuItem.Enabled = displayedIndexData != DisplayedIndexData.Marriage;
            tsbShowDeath.Enabled = deathDateToolStripMenuItem.Enabled = displayedIndexData != DisplayedIndexData.Death;
            tsbLifespan.Enabled = lifespanToolStripMenuItem.Enabled = displayedIndexData != DisplayedIndexData.Lifespan;
            tsbYearOnly.Enabled = yearOnlyToolStripMenuItem.Enabled =
                displayedIndexData != DisplayedIndexData.None && displayedIndexData != DisplayedIndexData.Lifespan;
            // This reads the previous choice, because PeopleIndexData is only updated inside the
            // switch below.
            if (Properties.Settings.Default.PeopleIndexData == (int)DisplayedIndexData.Lifespan) {
                Properties.Settings.Default.PeopleIndexDataYearOnly = _lastYearOnly;
                tsbYearOnly.Checked = yearOnlyToolStripMenuItem.Checked = _lastYearOnly;
            }
            // Adds each selected column
            switch (displayedIndexData) {
                case DisplayedIndexData.None:
                    // None and Lifespan remember the year-only flag in _lastYearOnly and switch it
                    // off; returning to Birth, Marriage or Death restores it. Example: year-only
                    // on, Birth to Lifespan stores true and clears the setting; Lifespan to Death
                    // sets it back to true.
                    _lastYearOnly = Properties.Settings.Default.PeopleIndexDataYearOnly;
                    // No columns selected so far, need to set dateColWidth = 0
                    UpdateListColumns(DisplayedIndexDataToDataLabel(displayedIndexData), 0);
                    tsbYearOnly.Checked = yearOnlyToolStripMenuItem.Checked = false;
                    Properties.Settings.Default.PeopleIndexDataYearOnly = false;
                    Properties.Settings.Default.PeopleIndexData = (int)displayedIndexData;
                    break;
                case DisplayedIndexData.Birth:
                case DisplayedIndexData.Death:
                case DisplayedIndexData.Marriage:
                    if (Properties.Settings.Default.PeopleIndexData == (int)DisplayedIndexData.None || Properties.Settings.Default.PeopleIndexData == (int)DisplayedIndexData.Lifespan) {
                        Properties.Settings.Default.PeopleIndexDataYearOnly = _lastYearOnly;
                    }

                    UpdateListColumns(DisplayedIndexDataToDataLabel(displayedIndexData), GetDateWidth());
                    Properties.Settings.Default.PeopleIndexData = (int)displayedIndexData;
                    break;

                case DisplayedIndexData.Lifespan:
                    _lastYearOnly = Properties.Settings.Default.PeopleIndexDataYearOnly;
                    UpdateListColumns(DisplayedIndexDataToDataLabel(displayedIndexData), GetDateWidth());
                    tsbYearOnly.Checked = yearOnlyToolStripMenuItem.Checked = false;
                    Properties.Settings.Default.PeopleIndexDataYearOnly = false;
                    Properties.Settings.Default.PeopleIndexData = (int)displayedIndexData;
                    break;
            }
            if (resetColWidths) {
                ResetColumnWidths();
            }
            lstPeople.EndUpdate();
        }

        private void noneToolStripMenuItem_Click(object sender, EventArgs e) {

            // The panel is moved by the date column's width before the choice is applied: hiding
            // shrinks it by the current width, showing grows it by 85 px only when no date column
            // is showing.
            if (colDate.Width > 0) {
                ResizePanel(-colDate.Width);
            }
            SetupIndexColumns(DisplayedIndexData.None);
            Refresh();
        }

        private void birthDateToolStripMenuItem_Click(object sender, EventArgs e) {
            if (colDate.Width == 0) {
                ResizePanel(DateColumnWidthDefault);
            }
            SetupIndexColumns(DisplayedIndexData.Birth);
            Refresh();
        }

        private void marriageDateToolStripMenuItem_Click(object sender, EventArgs e) {
            if (colDate.Width == 0) {
                ResizePanel(DateColumnWidthDefault);
            }
            SetupIndexColumns(DisplayedIndexData.Marriage);
            Refresh();
        }

        private void deathDateToolStripMenuItem_Click(object sender, EventArgs e) {
            if (colDate.Width == 0) {
                ResizePanel(DateColumnWidthDefault);
            }
            SetupIndexColumns(DisplayedIndexData.Death);
            Refresh();
        }

        private void lifespanToolStripMenuItem_Click(object sender, EventArgs e) {
            if (colDate.Width == 0) {
                ResizePanel(DateColumnWidthDefault);
            }
            SetupIndexColumns(DisplayedIndexData.Lifespan);
            Refresh();
        }

        private void yearOnlyToolStripMenuItem_Click(object sender, EventArgs e) {
            // _lastYearOnly takes the value from before the toggle; the tool-strip and menu items
            // are kept in step.
            _lastYearOnly = Properties.Settings.Default.PeopleIndexDataYearOnly;
            tsbYearOnly.Checked = yearOnlyToolStripMenuItem.Checked = !yearOnlyToolStripMenuItem.Checked;
            Properties.Settings.Default.PeopleIndexDataYearOnly = yearOnlyToolStripMenuItem.Checked;
            Refresh();
        }

        private static string DisplayedIndexDataToDataLabel(DisplayedIndexData data) {
            switch (data) {
                case DisplayedIndexData.None:
                    return string.Empty;
                case DisplayedIndexData.Birth:
                    return GlobalStrings.Birth;
                case DisplayedIndexData.Death:
                    return GlobalStrings.Death;
                case DisplayedIndexData.Marriage:
                    return GlobalStrings.Marriage;
                case DisplayedIndexData.Lifespan:
                    return GlobalStrings.LifespanColHeader;
            }
            // Any value outside the five known choices throws.
            throw new ArgumentOutOfRangeException("data", data, null);
        }

        private int GetDateWidth()
        {
            // The date width is the last entry of the saved width string; with fewer than two
            // entries or a non-positive value MinDateColumnWidth (85) is used, and a non-numeric
            // last entry throws from int.Parse.
            var option = Properties.Settings.Default.PeopleCollectionListViewColumnWidths;
            var widths = option?.Split(',');
            if (widths == null || widths.Length <= 1)
                return MinDateColumnWidth;
            var result = int.Parse(widths.Last());
            if (result <= 0)
                return MinDateColumnWidth;
            return result;
        }

        #endregion ToolStrip Columns Options

        #region KeyPress: Override

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            // Enter opens the selected person's details and is consumed even outside the list;
            // Delete asks the presenter to delete and still passes on; Ctrl+PageUp and
            // Ctrl+PageDown are processed by the base and then reported as handled whatever it
            // returned.
            switch (keyData) {
                case Keys.Enter:
                    if (lstPeople.ContainsFocus && 0 < lstPeople.SelectedIndices.Count) {
                        _presenter.InternalViewDetails();
                    }
                    return true;
                case Keys.Delete:
                    if (lstPeople.ContainsFocus && 0 < lstPeople.SelectedIndices.Count) {
                        _presenter.DeletePerson();
                    }
                    break;
                case Keys.PageUp | Keys.Control:
                case Keys.PageDown | Keys.Control:
                    base.ProcessCmdKey(ref msg, keyData);
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion //KeyPress: Override

        #region Item Click

        private void lstPeople_MouseDoubleClick(object sender, MouseEventArgs e) {
            // Double-click commits the selected row at once, bypassing the selection timer.
            if (lstPeople.SelectedIndices.Count == 0) {
                return;
            }
            _selectedIndex = lstPeople.SelectedIndices[0];
            _presenter.SelectPerson(GetPersonIndex(_selectedIndex));
        }

        #endregion //Item Click

        #endregion //Event Handlers

        #region TxtFind

        /// <summary>
        /// Show normal font of nickname
        /// </summary>
        private void txtFind_DrawItem(object sender, DrawItemEventArgs e) {
            // Each recent entry shows the person followed by the "ls" text in parentheses when
            // that text isn't empty; a selected entry uses the highlight text brush.
            var person = txtFind.Items[e.Index] as IPerson;
            if (person != null) {
                var name = person.ToString();
                var nickname = person.ToString("ls");

                if (!string.IsNullOrEmpty(nickname))
                    name += " (" + nickname + ")";

                var foreBrush = (e.State & DrawItemState.Selected) > 0 ? SystemBrushes.HighlightText : SystemBrushes.ControlText;
                e.DrawBackground();

                e.Graphics.DrawString(name, txtFind.Font, foreBrush, e.Bounds);
            }

            e.DrawFocusRectangle();
        }

        #endregion //TxtFind

        #region LauchOptionsDialog

        private void tsbOptions_Click(object sender, EventArgs e) {
            LaunchOptionsDialog();
        }

        internal void LaunchOptionsDialog() {
            // Seeds the dialog from settings; the presenter is told only when the dialog closed
            // with OK and a value changed.
            using (var dlg = new NameOptionsDialog()) {
                {
                    dlg.UseAKA = Settings.Default.NameOptionsUseAKA;
                    dlg.UseAKAAdditionalEntry = Settings.Default.NameOptionsUseAKAAdditionalEntry;
                    dlg.UseMarriedName = Settings.Default.NameOptionsUseMarriedName;
                    dlg.UseTitles = Settings.Default.NameOptionsUseTitle;
                    dlg.InnitializeDialog();

                    if (dlg.ShowDialog() == DialogResult.OK) {
                        if (dlg.ValueChanged)
                            _presenter.SetNameOptions(dlg.UseAKA, dlg.UseAKAAdditionalEntry, dlg.UseMarriedName, dlg.UseTitles);
                    }
                }
            }
        }

        private void txtFind_MouseWheel(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs)e).Handled = true;
        }

        #endregion //LauchOptionsDialog

        #region VirtualList Events

        private void lstPeople_VirtualListSizeChanged(object sender, System.EventArgs e) {
            // Any row count change invalidates every cached row, because row indexes shift.
            ClearPeopleCacheData();
        }

        #endregion //VirtualList Event

        private void UnsubsribeFromHintService(HintListView hintListView) {
            if (hintListView?.HintService != null) {
                hintListView.HintService.IsEnabledChanged -= HintService_IsEnabledChanged;
            }
        }

        private void SubsribeToHintService(HintListView hintListView) {
            if (hintListView?.HintService != null) {
                hintListView.HintService.IsEnabledChanged += HintService_IsEnabledChanged;
            }
        }

        private void OnMySettingsPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // When the global sticky-note setting changes, the controls follow it; switching it
            // off unchecks the column and shrinks the panel by its width. After columns are
            // rebuilt, a column the user chose that is visible again is rechecked and the panel
            // widened by 28 px.
            if (e.PropertyName.Equals("ShowStickyNotes")) {
                var notesEnabled = Settings.Default.ShowStickyNotes;
                tsbStickyNotes.Enabled = notesEnabled;
                stickyNotesToolStripMenuItem.Enabled = notesEnabled;
                if (!notesEnabled && tsbStickyNotes.Checked) {
                    tsbStickyNotes.Checked = stickyNotesToolStripMenuItem.Checked = false;
                    ResizePanel(-colStickyNotes.Width);
                }
                RefreshGroupHeaders(true);
                if (ShowStickyNotes && _stickyNotes && !tsbStickyNotes.Checked)
                {
                    tsbStickyNotes.Checked = stickyNotesToolStripMenuItem.Checked = true;
                    ResizePanel(StickyNotesColumnWidthDefault);
                }
            }
        }

        private void ClearPeopleCacheData() {
            // Tells lstPeople about every cached item before replacing the dictionary, then drops
            // the on-screen array; rows are rebuilt on their next fetch.
            lock (_listViewItemCacheLocker) {
                foreach (var item in _listViewItemCache) {
                    lstPeople.OnListViewItemRemoved(item.Value);        
                }
                _listViewItemCache = new WeakRefDictionary<int, ListViewItem>();
            }
            lock (_blockedCacheLocker) {
                _blockedCache = null;
            }
            _emptyPerson = null;
        }

        private void ClearPeopleCacheData(PersonID personId) {
            // Evicts the person's row at the index the presenter reports and rebuilds that slot of
            // _blockedCache when the index lies inside it.
            var idx = _presenter.GetPersonIndex(personId);
            lock (_listViewItemCacheLocker) {
                _listViewItemCache.Remove(idx);
            }
            lock (_blockedCacheLocker) {
                if (_blockedCache != null && _blockedCache.Length > idx && idx >= 0)
                    _blockedCache[idx] = GetOrGenerateListViewItem(idx);
            }
        }

        private void HintService_IsEnabledChanged(object sender, HintProvider e) {
            // Hint providers changed: hint availability is re-evaluated, cached rows dropped and
            // the list repainted on the UI thread; a caller on another thread waits for that to
            // finish.
            if (InvokeRequired) {
                Invoke(new System.Action(() =>
                {
                    SetHintsIsEnabledOptions();
                    ClearPeopleCacheData();
                    lstPeople.Invalidate();
                }));
            }
            else {
                SetHintsIsEnabledOptions();
                ClearPeopleCacheData();
                lstPeople.Invalidate();
            }
        }

        private void SetHintsIsEnabledOptions() {

            var hintListView = lstPeople;
            // Hint controls are enabled only when some provider is enabled and the file isn't
            // privatized, and the hints column then follows the user's choice and that Enabled
            // state.
            if (hintListView?.HintService != null) {

                if (hintListView.HintService.EnabledHintProviders.Any()
                    && IsFilePrivatized() == false) {
                    EnableHintRelatedControls(true);
                }
                else {
                    EnableHintRelatedControls(false);
                }
                
                ChangeDisplayHints(_displayHints && tsbHints.Enabled);
            }
        }

        private void SetColorCodingIsEnabledOptions() {
            // Color coding is available only while the presenter reports any color group.
            if (_presenter.IsAnyColorGroup()) {
                tsbColorCoding.Enabled = true;
                colorCodingToolStripMenuItem.Enabled = true;
            } else {
                tsbColorCoding.Enabled = false;
                colorCodingToolStripMenuItem.Enabled = false;
            }

            ChangeDisplayColorCoding(_displayColorCoding && tsbColorCoding.Enabled);
        }

        private void tsbHints_Click(object sender, EventArgs e) {
            // Tool-strip and menu clicks toggle from one shared check state, so both controls stay
            // in step.
            ToggleHints(!hintsToolStripMenuItem.Checked);
        }

        private void tsStickyNotes_Click(object sender, EventArgs e) {
            ToggleStickyNotes(!tsbStickyNotes.Checked && Settings.Default.ShowStickyNotes);
        }

        private void tsbFSID_Click(object sender, EventArgs e) {
            ToggleFSID(!fsidToolStripMenuItem.Checked);
        }

        private void tsbColorCoding_Click(object sender, EventArgs e) {
            ToggleColorCoding(!colorCodingToolStripMenuItem.Checked);
        }

        private void ToggleFSID(bool enable) {
            // Each toggle moves the splitter first, stores the choice, then rebuilds columns
            // through RefreshGroupHeaders(true); hiding shrinks by the column's current width,
            // showing grows by its default.
            ResizePanel(enable ? FSIDColumnWidthDefault : -colFSID.Width);
            Properties.Settings.Default.PeopleIndexFSID = enable;
            _displayFSID = enable;
            ChangeDisplayFSID(enable);
        }

        private void ToggleHints(bool enable) {
            ResizePanel(enable ? HintsColumnWidthDefault : -colHints.Width);
            Properties.Settings.Default.PeopleIndexHints = enable;
            _displayHints = enable;
            ChangeDisplayHints(enable);
        }

        private void ToggleStickyNotes(bool isEnabled) {
            ResizePanel(isEnabled ? StickyNotesColumnWidthDefault : -colStickyNotes.Width);
            // Unlike the other toggles, the sticky-notes choice is stored only in the field, not
            // in the application settings.
            _stickyNotes = isEnabled;
            CheckStickyNotesRealtedControls(isEnabled);
            RefreshGroupHeaders(true);
        }

        private void ToggleColorCoding(bool enable) {
            ResizePanel(enable ? ColorCodingColumWidthDefault : -colColor.Width);
            Properties.Settings.Default.PeopleIndexColorCoding = enable;
            _displayColorCoding = enable;
            ChangeDisplayColorCoding(enable);
        }

        private void ResizePanel(int deltaWidth) {
            // Moves the splitter of the SplitContainerEx three parents up, posted to run later,
            // and never below a split distance of 100: distance 120 with delta -44 would give 76,
            // so delta becomes -20. Other parents are left alone.
            var p = Parent?.Parent?.Parent;
            if (p is SplitContainerEx splitContainer) {
                if (splitContainer.SplitterDistance + deltaWidth < 100) {
                    deltaWidth = 100 - splitContainer.SplitterDistance;
                }
                BeginInvoke((Action)(() => splitContainer.MoveSplitter(deltaWidth)));
            }
        }

        private void ChangeDisplayFSID(bool isEnabled) {
            CheckFSIDRelatedControls(isEnabled);
            RefreshGroupHeaders(true);
        }

        private void ChangeDisplayHints(bool isEnabled) {
            CheckHintRelatedControls(isEnabled);
            RefreshGroupHeaders(true);
        }

        private void ChangeDisplayColorCoding(bool isEnabled) {
            CheckColorCodingRelatedControls(isEnabled);
            RefreshGroupHeaders(true);
        }

        private void CheckColorCodingRelatedControls(bool check) {
            tsbColorCoding.Checked = check;
            colorCodingToolStripMenuItem.Checked = check;
        }

        private void CheckHintRelatedControls(bool check) {
            // Hints show as checked only while logged in to either service, whatever the requested
            // state.
            var isNetworkOnline = WebServiceProxies.FTMSecurity.IsLoggedIn
                                  || WebServiceProxies.FamilySearch.FamilySearchSecurity.IsLoggedIn;
            tsbHints.Checked = (check && isNetworkOnline);
            hintsToolStripMenuItem.Checked = (check && isNetworkOnline);
        }

        private void CheckFSIDRelatedControls(bool check) {
            tsbFSID.Checked = check;
            fsidToolStripMenuItem.Checked = check;
        }

        private void CheckStickyNotesRealtedControls(bool check)
        {
            tsbStickyNotes.Checked = check;
            stickyNotesToolStripMenuItem.Checked = check;
        }

        /// <summary>
        /// True only while the control is undisposed and has a window handle.
        /// </summary>
        public bool IsViewHandleExists => !IsDisposed && IsHandleCreated;

        /// <summary>
        /// Runs action on the UI thread, blocking the caller until done; returns false without
        /// running it when the control is disposed or has no handle.
        /// </summary>
        public bool Invoke(Action action) {
            if (!IsViewHandleExists) {
                return false;
            }
            if (InvokeRequired) {
                base.Invoke(action);
            } else {
                action();
            }
            return true;
        }

        /// <summary>
        /// Delivered on the UI thread by the event broker. For a privatized file hints are switched
        /// off, shrinking the panel, and disabled, while the earlier check state is kept in
        /// _isChecked and shown again; otherwise that state is restored and, if it shows checked,
        /// hints are turned back on.
        /// </summary>
        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender,
            EventArgs<ProgramSettingsInfoChanged.SettingsChanged> e) {
            if (IsFilePrivatized()) {
                _isChecked = tsbHints.Checked;
                ToggleHints(false);
                EnableHintRelatedControls(false);
                CheckHintRelatedControls(_isChecked);
            }
            else {
                CheckHintRelatedControls(_isChecked);
                if (tsbHints.Checked) {
                    ToggleHints(true);
                }
                EnableHintRelatedControls(true);
            }
        }

        private void EnableHintRelatedControls(bool enable) {
            // Enabled additionally requires a login to either service.
            var isNetworkOnline = WebServiceProxies.FTMSecurity.IsLoggedIn
                                  || WebServiceProxies.FamilySearch.FamilySearchSecurity.IsLoggedIn;
            tsbHints.Enabled = (enable && isNetworkOnline);
            hintsToolStripMenuItem.Enabled = (enable && isNetworkOnline);
        }

        private bool IsFilePrivatized()
        {
            // Counts as privatized only when the data service is a DataManager whose settings say
            // so.
            var def = _presenter.WorkItem.RootWorkItem.Services.Get<IDataService>() as DataManager;
            if (def == null) {
                return false;
            }
            return def.Settings?.FilePrivitized == true;
        }

        #region Form Designer

        /// <summary>
        /// Designer layout and event wiring. lstPeople's columns are created in the order name,
        /// color, hints, sticky notes, FSID, date, matching the saved width string; the list is
        /// owner-drawn in details view with headers hidden and single selection.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(PeopleCollectionListView));
            imgPeopleCollectionListView = new ImageList(components);
            contextPersonMenu = new ContextMenuStrip(components);
            editPersonToolStripMenuItem = new ToolStripMenuItem();
            viewDetailsToolStripMenuItem = new ToolStripMenuItem();
            menuDeletePerson = new ToolStripMenuItem();
            menuSetHomePerson = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripSeparator();
            menuAddBookmark = new ToolStripMenuItem();
            menuDeleteBookmark = new ToolStripMenuItem();
            toolStripMenuItem4 = new ToolStripSeparator();
            exportBranchToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            additionalIndexDataToolStripMenuItem = new ToolStripMenuItem();
            noneToolStripMenuItem = new ToolStripMenuItem();
            birthDateToolStripMenuItem = new ToolStripMenuItem();
            marriageDateToolStripMenuItem = new ToolStripMenuItem();
            deathDateToolStripMenuItem = new ToolStripMenuItem();
            lifespanToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem3 = new ToolStripSeparator();
            colorCodingToolStripMenuItem = new ToolStripMenuItem();
            hintsToolStripMenuItem = new ToolStripMenuItem();
            stickyNotesToolStripMenuItem = new ToolStripMenuItem();
            fsidToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem6 = new ToolStripSeparator();
            yearOnlyToolStripMenuItem = new ToolStripMenuItem();
            toolTipList = new ToolTip(components);
            btnFindPrev = new Button();
            btnFindNext = new Button();
            imgFamilySearchStatus = new ImageList(components);
            panelIndex = new CaptionPanel();
            panelFilter = new Panel();
            filterHost = new System.Windows.Forms.Integration.ElementHost();
            tableLayoutPanel1 = new TableLayoutPanel();
            label2 = new Label();
            txtFind = new ComboBox();
            label1 = new Label();
            cbxSort = new ComboBox();
            labelListBorderTop = new Label();
            labelListBorderBottom = new Label();
            toolStrip = new ToolStrip();
            tsbHome = new ToolStripButton();
            tsbOptions = new ToolStripButton();
            tsbColumns = new ToolStripDropDownButton();
            tsbShowNone = new ToolStripMenuItem();
            tsbShowBirth = new ToolStripMenuItem();
            tsbShowMarriage = new ToolStripMenuItem();
            tsbShowDeath = new ToolStripMenuItem();
            tsbLifespan = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            tsbColorCoding = new ToolStripMenuItem();
            tsbHints = new ToolStripMenuItem();
            tsbStickyNotes = new ToolStripMenuItem();
            tsbFSID = new ToolStripMenuItem();
            toolStripMenuItem5 = new ToolStripSeparator();
            tsbYearOnly = new ToolStripMenuItem();
            lstPeople = new PersonListView();
            colName = new ColumnHeader();
            colColor = new ColumnHeader();
            colHints = new ColumnHeader();
            colStickyNotes = new ColumnHeader();
            colFSID = new ColumnHeader();
            colDate = new ColumnHeader();
            waitControl = new FTM.Shared.Controls.WaitControl();
            btnStack = new PeopleCollectionStackView();
            contextPersonMenu.SuspendLayout();
            ((Control) panelIndex).SuspendLayout();
            panelFilter.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            toolStrip.SuspendLayout();
            SuspendLayout();
            // 
            // imgPeopleCollectionListView
            // 
            imgPeopleCollectionListView.ColorDepth = ColorDepth.Depth8Bit;
            resources.ApplyResources(imgPeopleCollectionListView, "imgPeopleCollectionListView");
            imgPeopleCollectionListView.TransparentColor = Color.Transparent;
            // 
            // contextPersonMenu
            // 
            contextPersonMenu.Items.AddRange(new ToolStripItem[] {
            editPersonToolStripMenuItem,
            viewDetailsToolStripMenuItem,
            menuDeletePerson,
            menuSetHomePerson,
            toolStripMenuItem2,
            menuAddBookmark,
            menuDeleteBookmark,
            toolStripMenuItem4,
            exportBranchToolStripMenuItem,
            toolStripSeparator1,
            additionalIndexDataToolStripMenuItem});
            contextPersonMenu.Name = "contextMenuStrip1";
            resources.ApplyResources(contextPersonMenu, "contextPersonMenu");
            // 
            // editPersonToolStripMenuItem
            // 
            editPersonToolStripMenuItem.Name = "editPersonToolStripMenuItem";
            resources.ApplyResources(editPersonToolStripMenuItem, "editPersonToolStripMenuItem");
            // 
            // viewDetailsToolStripMenuItem
            // 
            viewDetailsToolStripMenuItem.Name = "viewDetailsToolStripMenuItem";
            resources.ApplyResources(viewDetailsToolStripMenuItem, "viewDetailsToolStripMenuItem");
            // 
            // menuDeletePerson
            // 
            menuDeletePerson.Name = "menuDeletePerson";
            resources.ApplyResources(menuDeletePerson, "menuDeletePerson");
            // 
            // menuSetHomePerson
            // 
            resources.ApplyResources(menuSetHomePerson, "menuSetHomePerson");
            menuSetHomePerson.Name = "menuSetHomePerson";
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // menuAddBookmark
            // 
            menuAddBookmark.Name = "menuAddBookmark";
            resources.ApplyResources(menuAddBookmark, "menuAddBookmark");
            // 
            // menuDeleteBookmark
            // 
            resources.ApplyResources(menuDeleteBookmark, "menuDeleteBookmark");
            menuDeleteBookmark.Name = "menuDeleteBookmark";
            // 
            // toolStripMenuItem4
            // 
            toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // exportBranchToolStripMenuItem
            // 
            exportBranchToolStripMenuItem.Name = "exportBranchToolStripMenuItem";
            resources.ApplyResources(exportBranchToolStripMenuItem, "exportBranchToolStripMenuItem");
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // additionalIndexDataToolStripMenuItem
            // 
            additionalIndexDataToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            noneToolStripMenuItem,
            birthDateToolStripMenuItem,
            marriageDateToolStripMenuItem,
            deathDateToolStripMenuItem,
            lifespanToolStripMenuItem,
            toolStripMenuItem3,
            colorCodingToolStripMenuItem,
            hintsToolStripMenuItem,
            stickyNotesToolStripMenuItem,
            fsidToolStripMenuItem,
            toolStripMenuItem6,
            yearOnlyToolStripMenuItem});
            additionalIndexDataToolStripMenuItem.Name = "additionalIndexDataToolStripMenuItem";
            resources.ApplyResources(additionalIndexDataToolStripMenuItem, "additionalIndexDataToolStripMenuItem");
            // 
            // noneToolStripMenuItem
            // 
            noneToolStripMenuItem.Checked = true;
            noneToolStripMenuItem.CheckState = CheckState.Checked;
            noneToolStripMenuItem.Name = "noneToolStripMenuItem";
            resources.ApplyResources(noneToolStripMenuItem, "noneToolStripMenuItem");
            noneToolStripMenuItem.Click += noneToolStripMenuItem_Click;
            // 
            // birthDateToolStripMenuItem
            // 
            birthDateToolStripMenuItem.Name = "birthDateToolStripMenuItem";
            resources.ApplyResources(birthDateToolStripMenuItem, "birthDateToolStripMenuItem");
            birthDateToolStripMenuItem.Click += birthDateToolStripMenuItem_Click;
            // 
            // marriageDateToolStripMenuItem
            // 
            marriageDateToolStripMenuItem.Name = "marriageDateToolStripMenuItem";
            resources.ApplyResources(marriageDateToolStripMenuItem, "marriageDateToolStripMenuItem");
            marriageDateToolStripMenuItem.Click += marriageDateToolStripMenuItem_Click;
            // 
            // deathDateToolStripMenuItem
            // 
            deathDateToolStripMenuItem.Name = "deathDateToolStripMenuItem";
            resources.ApplyResources(deathDateToolStripMenuItem, "deathDateToolStripMenuItem");
            deathDateToolStripMenuItem.Click += deathDateToolStripMenuItem_Click;
            // 
            // lifespanToolStripMenuItem
            // 
            lifespanToolStripMenuItem.Name = "lifespanToolStripMenuItem";
            resources.ApplyResources(lifespanToolStripMenuItem, "lifespanToolStripMenuItem");
            lifespanToolStripMenuItem.Click += lifespanToolStripMenuItem_Click;
            // 
            // toolStripMenuItem3
            // 
            toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // colorCodingToolStripMenuItem
            // 
            colorCodingToolStripMenuItem.Name = "colorCodingToolStripMenuItem";
            resources.ApplyResources(colorCodingToolStripMenuItem, "colorCodingToolStripMenuItem");
            colorCodingToolStripMenuItem.Click += tsbColorCoding_Click;
            // 
            // hintsToolStripMenuItem
            // 
            hintsToolStripMenuItem.Name = "hintsToolStripMenuItem";
            resources.ApplyResources(hintsToolStripMenuItem, "hintsToolStripMenuItem");
            hintsToolStripMenuItem.Click += tsbHints_Click;
            // 
            // stickyNotesToolStripMenuItem
            // 
            stickyNotesToolStripMenuItem.CheckOnClick = true;
            stickyNotesToolStripMenuItem.Name = "stickyNotesToolStripMenuItem";
            resources.ApplyResources(stickyNotesToolStripMenuItem, "stickyNotesToolStripMenuItem");
            stickyNotesToolStripMenuItem.Click += tsStickyNotes_Click;
            // 
            // fsidToolStripMenuItem
            // 
            fsidToolStripMenuItem.Name = "fsidToolStripMenuItem";
            resources.ApplyResources(fsidToolStripMenuItem, "fsidToolStripMenuItem");
            fsidToolStripMenuItem.Click += tsbFSID_Click;
            // 
            // toolStripMenuItem6
            // 
            toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(toolStripMenuItem6, "toolStripMenuItem6");
            // 
            // yearOnlyToolStripMenuItem
            // 
            yearOnlyToolStripMenuItem.Name = "yearOnlyToolStripMenuItem";
            resources.ApplyResources(yearOnlyToolStripMenuItem, "yearOnlyToolStripMenuItem");
            yearOnlyToolStripMenuItem.Click += yearOnlyToolStripMenuItem_Click;
            // 
            // btnFindPrev
            // 
            resources.ApplyResources(btnFindPrev, "btnFindPrev");
            btnFindPrev.FlatAppearance.BorderColor = Color.FromArgb(127, 157, 185);
            btnFindPrev.Name = "btnFindPrev";
            toolTipList.SetToolTip(btnFindPrev, resources.GetString("btnFindPrev.ToolTip"));
            btnFindPrev.UseVisualStyleBackColor = true;
            btnFindPrev.Click += btnFindPrev_Click;
            // 
            // btnFindNext
            // 
            resources.ApplyResources(btnFindNext, "btnFindNext");
            btnFindNext.FlatAppearance.BorderColor = Color.FromArgb(127, 157, 185);
            btnFindNext.Name = "btnFindNext";
            toolTipList.SetToolTip(btnFindNext, resources.GetString("btnFindNext.ToolTip"));
            btnFindNext.UseVisualStyleBackColor = true;
            btnFindNext.Click += btnFindNext_Click;
            // 
            // imgFamilySearchStatus
            // 
            imgFamilySearchStatus.ColorDepth = ColorDepth.Depth32Bit;
            resources.ApplyResources(imgFamilySearchStatus, "imgFamilySearchStatus");
            imgFamilySearchStatus.TransparentColor = Color.Transparent;
            // 
            // panelIndex
            // 
            panelIndex.AnimationEnabled = true;
            panelIndex.AnimationHeightStep = 30;
            panelIndex.AnimationInterval = 10;
            ((Control) panelIndex).BackColor = Color.FromArgb(242, 245, 249);
            panelIndex.BorderColor = Color.FromArgb(158, 178, 201);
            panelIndex.BorderRoundedBottom = false;
            panelIndex.BorderRoundedTop = true;
            panelIndex.BorderStyle = BorderStyle.FixedSingle;
            panelIndex.CaptionFont = null;
            panelIndex.CaptionForeColor = Color.FromArgb(32, 64, 96);
            panelIndex.CaptionGradientBegin = Color.FromArgb(158, 178, 201);
            panelIndex.CaptionGradientEnd = Color.FromArgb(96, 116, 160);
            panelIndex.CaptionGradientPaint = false;
            panelIndex.CaptionHeight = 27;
            resources.ApplyResources(panelIndex, "panelIndex");
            panelIndex.CaptionTextWidth = -1;
            panelIndex.CaptionVisible = true;
            ((Control) panelIndex).Controls.Add(panelFilter);
            ((Control) panelIndex).Controls.Add(tableLayoutPanel1);
            ((Control) panelIndex).Controls.Add(labelListBorderTop);
            ((Control) panelIndex).Controls.Add(labelListBorderBottom);
            ((Control) panelIndex).Controls.Add(toolStrip);
            ((Control) panelIndex).Controls.Add(lstPeople);
            ((Control) panelIndex).Controls.Add(waitControl);
            ((Control) panelIndex).Controls.Add(btnStack);
            panelIndex.Exapandable = false;
            panelIndex.ExpanderShiftX = -10;
            panelIndex.ExpanderShiftY = 4;
            panelIndex.ExpanderVisibility = false;
            panelIndex.FixResize = false;
            panelIndex.IsExpanded = true;
            ((Control) panelIndex).Name = "panelIndex";
            panelIndex.PanelGradientPaint = false;
            // 
            // panelFilter
            // 
            resources.ApplyResources(panelFilter, "panelFilter");
            panelFilter.Controls.Add(filterHost);
            panelFilter.Name = "panelFilter";
            // 
            // filterHost
            // 
            filterHost.BackColor = Color.Transparent;
            resources.ApplyResources(filterHost, "filterHost");
            filterHost.Name = "filterHost";
            filterHost.Child = null;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(label2, 0, 0);
            tableLayoutPanel1.Controls.Add(txtFind, 1, 1);
            tableLayoutPanel1.Controls.Add(label1, 0, 1);
            tableLayoutPanel1.Controls.Add(cbxSort, 1, 0);
            tableLayoutPanel1.Controls.Add(btnFindPrev, 2, 1);
            tableLayoutPanel1.Controls.Add(btnFindNext, 3, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // txtFind
            // 
            resources.ApplyResources(txtFind, "txtFind");
            txtFind.DrawMode = DrawMode.OwnerDrawFixed;
            txtFind.DropDownWidth = 300;
            txtFind.FormattingEnabled = true;
            txtFind.Name = "txtFind";
            txtFind.DrawItem += txtFind_DrawItem;
            txtFind.SelectedIndexChanged += txtFind_SelectedIndexChanged;
            txtFind.KeyDown += txtFind_KeyDown;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // cbxSort
            // 
            tableLayoutPanel1.SetColumnSpan(cbxSort, 3);
            resources.ApplyResources(cbxSort, "cbxSort");
            cbxSort.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxSort.FormattingEnabled = true;
            cbxSort.Items.AddRange(new object[] {
            resources.GetString("cbxSort.Items"),
            resources.GetString("cbxSort.Items1"),
            resources.GetString("cbxSort.Items2"),
            resources.GetString("cbxSort.Items3"),
            resources.GetString("cbxSort.Items4"),
            resources.GetString("cbxSort.Items5")});
            cbxSort.Name = "cbxSort";
            cbxSort.SelectedIndexChanged += cbxSort_SelectedIndexChanged;
            cbxSort.MouseWheel += cbxSort_MouseWheel;
            // 
            // labelListBorderTop
            // 
            resources.ApplyResources(labelListBorderTop, "labelListBorderTop");
            labelListBorderTop.BackColor = SystemColors.ControlDarkDark;
            labelListBorderTop.Name = "labelListBorderTop";
            // 
            // labelListBorderBottom
            // 
            resources.ApplyResources(labelListBorderBottom, "labelListBorderBottom");
            labelListBorderBottom.BackColor = SystemColors.ControlDarkDark;
            labelListBorderBottom.Name = "labelListBorderBottom";
            // 
            // toolStrip
            // 
            resources.ApplyResources(toolStrip, "toolStrip");
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip.Items.AddRange(new ToolStripItem[] {
            tsbHome,
            tsbOptions,
            tsbColumns});
            toolStrip.Name = "toolStrip";
            // 
            // tsbHome
            // 
            tsbHome.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(tsbHome, "tsbHome");
            tsbHome.Name = "tsbHome";
            tsbHome.Click += btnGoHome_Click;
            // 
            // tsbOptions
            // 
            tsbOptions.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(tsbOptions, "tsbOptions");
            tsbOptions.Name = "tsbOptions";
            tsbOptions.Click += tsbOptions_Click;
            // 
            // tsbColumns
            // 
            tsbColumns.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbColumns.DropDownItems.AddRange(new ToolStripItem[] {
            tsbShowNone,
            tsbShowBirth,
            tsbShowMarriage,
            tsbShowDeath,
            tsbLifespan,
            toolStripMenuItem1,
            tsbColorCoding,
            tsbHints,
            tsbStickyNotes,
            tsbFSID,
            toolStripMenuItem5,
            tsbYearOnly});
            resources.ApplyResources(tsbColumns, "tsbColumns");
            tsbColumns.Name = "tsbColumns";
            // 
            // tsbShowNone
            // 
            tsbShowNone.Checked = true;
            tsbShowNone.CheckState = CheckState.Checked;
            tsbShowNone.Name = "tsbShowNone";
            resources.ApplyResources(tsbShowNone, "tsbShowNone");
            tsbShowNone.Click += noneToolStripMenuItem_Click;
            // 
            // tsbShowBirth
            // 
            tsbShowBirth.Name = "tsbShowBirth";
            resources.ApplyResources(tsbShowBirth, "tsbShowBirth");
            tsbShowBirth.Click += birthDateToolStripMenuItem_Click;
            // 
            // tsbShowMarriage
            // 
            tsbShowMarriage.Name = "tsbShowMarriage";
            resources.ApplyResources(tsbShowMarriage, "tsbShowMarriage");
            tsbShowMarriage.Click += marriageDateToolStripMenuItem_Click;
            // 
            // tsbShowDeath
            // 
            tsbShowDeath.Name = "tsbShowDeath";
            resources.ApplyResources(tsbShowDeath, "tsbShowDeath");
            tsbShowDeath.Click += deathDateToolStripMenuItem_Click;
            // 
            // tsbLifespan
            // 
            tsbLifespan.Name = "tsbLifespan";
            resources.ApplyResources(tsbLifespan, "tsbLifespan");
            tsbLifespan.Click += lifespanToolStripMenuItem_Click;
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // tsbColorCoding
            // 
            tsbColorCoding.Name = "tsbColorCoding";
            resources.ApplyResources(tsbColorCoding, "tsbColorCoding");
            tsbColorCoding.Click += tsbColorCoding_Click;
            // 
            // tsbHints
            // 
            tsbHints.Name = "tsbHints";
            resources.ApplyResources(tsbHints, "tsbHints");
            tsbHints.Click += tsbHints_Click;
            // 
            // tsbStickyNotes
            // 
            tsbStickyNotes.Name = "tsbStickyNotes";
            resources.ApplyResources(tsbStickyNotes, "tsbStickyNotes");
            tsbStickyNotes.Click += tsStickyNotes_Click;
            // 
            // tsbFSID
            // 
            tsbFSID.Name = "tsbFSID";
            resources.ApplyResources(tsbFSID, "tsbFSID");
            tsbFSID.Click += tsbFSID_Click;
            // 
            // toolStripMenuItem5
            // 
            toolStripMenuItem5.Name = "toolStripMenuItem5";
            resources.ApplyResources(toolStripMenuItem5, "toolStripMenuItem5");
            // 
            // tsbYearOnly
            // 
            tsbYearOnly.Name = "tsbYearOnly";
            resources.ApplyResources(tsbYearOnly, "tsbYearOnly");
            tsbYearOnly.Click += yearOnlyToolStripMenuItem_Click;
            // 
            // lstPeople
            // 
            resources.ApplyResources(lstPeople, "lstPeople");
            lstPeople.BorderStyle = BorderStyle.None;
            lstPeople.Columns.AddRange(new ColumnHeader[] {
            colName,
            colColor,
            colHints,
            colStickyNotes,
            colFSID,
            colDate});
            lstPeople.FullRowSelect = true;
            lstPeople.HeaderStyle = ColumnHeaderStyle.None;
            lstPeople.HideSelection = false;
            lstPeople.HintService = null;
            lstPeople.IsNetworkOnline = false;
            lstPeople.MultiSelect = false;
            lstPeople.Name = "lstPeople";
            lstPeople.OwnerDraw = true;
            lstPeople.ShowItemToolTips = true;
            lstPeople.SmallImageList = imgPeopleCollectionListView;
            lstPeople.UseCompatibleStateImageBehavior = false;
            lstPeople.UseThemedColor = true;
            lstPeople.View = View.Details;
            lstPeople.CacheVirtualItems += LstPeople_CacheVirtualItems;
            lstPeople.ColumnWidthChanged += lstPeople_ColumnWidthChanged;
            lstPeople.RetrieveVirtualItem += lstPeople_RetrieveVirtualItem;
            lstPeople.SelectedIndexChanged += lstPeople_SelectedIndexChanged;
            lstPeople.MouseClick += lstPeople_MouseClick;
            lstPeople.MouseDoubleClick += lstPeople_MouseDoubleClick;
            // 
            // colName
            // 
            resources.ApplyResources(colName, "colName");
            // 
            // colColor
            // 
            resources.ApplyResources(colColor, "colColor");
            // 
            // colHints
            // 
            resources.ApplyResources(colHints, "colHints");
            // 
            // colStickyNotes
            // 
            resources.ApplyResources(colStickyNotes, "colStickyNotes");
            // 
            // colFSID
            // 
            resources.ApplyResources(colFSID, "colFSID");
            // 
            // colDate
            // 
            resources.ApplyResources(colDate, "colDate");
            // 
            // waitControl
            // 
            ((ContainerControl) waitControl).AutoValidate = AutoValidate.Disable;
            ((Control) waitControl).BackColor = SystemColors.Window;
            ((Control) waitControl).CausesValidation = false;
            resources.ApplyResources(waitControl, "waitControl");
            ((Control) waitControl).Name = "waitControl";
            // 
            // btnStack
            // 
            resources.ApplyResources(btnStack, "btnStack");
            btnStack.Name = "btnStack";
            // 
            // PeopleCollectionListView
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(panelIndex);
            Name = "PeopleCollectionListView";
            resources.ApplyResources(this, "$this");
            Load += PeopleCollectionListView_Load;
            contextPersonMenu.ResumeLayout(false);
            ((Control) panelIndex).ResumeLayout(false);
            ((Control) panelIndex).PerformLayout();
            panelFilter.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            toolStrip.ResumeLayout(false);
            toolStrip.PerformLayout();
            ResumeLayout(false);

        }

        private IContainer components;
        private Label label1;
        private Label label2;
        private PersonListView lstPeople;
        private ComboBox cbxSort;
        private ColumnHeader colName;
        private ColumnHeader colColor;
        private Button btnFindNext;
        private Button btnFindPrev;
        private ImageList imgPeopleCollectionListView;
        private PeopleCollectionStackView btnStack;
        private ContextMenuStrip contextPersonMenu;
        private ToolStripMenuItem menuSetHomePerson;
        private ToolStripMenuItem menuAddBookmark;
        private ToolStripMenuItem menuDeletePerson;
        private ToolStripMenuItem menuDeleteBookmark;
        private ToolStripSeparator toolStripSeparator1;

        public CaptionPanel panelIndex;

        private ToolTip toolTipList;


        #region Additional Data context menu: Members & Methods

        private ToolStripMenuItem additionalIndexDataToolStripMenuItem;
        private ToolStripMenuItem noneToolStripMenuItem;
        private ToolStripMenuItem birthDateToolStripMenuItem;
        private ToolStripMenuItem marriageDateToolStripMenuItem;
        private ToolStripMenuItem deathDateToolStripMenuItem;

        #endregion

        private ColumnHeader colDate;

        private ToolStrip toolStrip;
        private ToolStripButton tsbHome;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripDropDownButton tsbColumns;
        private ToolStripMenuItem tsbShowNone;
        private ToolStripMenuItem tsbShowBirth;
        private ToolStripMenuItem tsbShowMarriage;
        private ToolStripMenuItem tsbShowDeath;

        private Label labelListBorderTop;
        private Label labelListBorderBottom;

        private ToolStripMenuItem viewDetailsToolStripMenuItem;
        private ToolStripMenuItem editPersonToolStripMenuItem;

        private FTM.Shared.Controls.WaitControl waitControl;

        private ComboBox txtFind;

        private ToolStripMenuItem lifespanToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem yearOnlyToolStripMenuItem;
        private ToolStripMenuItem tsbLifespan;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem tsbYearOnly;
        private ToolStripButton tsbOptions;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panelFilter;
        private ToolStripSeparator toolStripMenuItem4;

        #region Filters

        /// <summary>
        /// Hosted in filterHost and bound to the presenter's Filters when the presenter is set.
        /// </summary>
        private readonly FiltersControl _filtersControl;
        private ToolStripMenuItem exportBranchToolStripMenuItem;
        private ImageList imgFamilySearchStatus;
        private System.Windows.Forms.Integration.ElementHost filterHost;
        /// <summary>
        /// _isLoaded gates ResetColumnWidths; _isSaveWidthEnabled gates saving column widths;
        /// _mouseButtonRight marks a right-click whose menu is still to be shown.
        /// </summary>
        private bool _isLoaded;
        private bool _isSaveWidthEnabled;
        private bool _mouseButtonRight;

        #endregion //Filters

        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem tsbHints;
        private ToolStripMenuItem tsbFSID;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem hintsToolStripMenuItem;
        private ToolStripMenuItem fsidToolStripMenuItem;
        private ColumnHeader colHints;
        private ColumnHeader colFSID;

        private ToolStripMenuItem tsbColorCoding;
        private ToolStripMenuItem colorCodingToolStripMenuItem;

        private ToolStripMenuItem tsbStickyNotes;
        private ColumnHeader colStickyNotes;
        private ToolStripMenuItem stickyNotesToolStripMenuItem;
        /// <summary>
        /// Keeps the hints check state across privatized-file changes in OnProgramSettingsChanged.
        /// </summary>
        private bool _isChecked;
        /// <summary>
        /// Shared source for color-coding cancellation, created on demand and replaced after each
        /// cancel; _refreshColorCodingCtsSyncObj guards both.
        /// </summary>
        private CancellationTokenSource _refreshColorCodingCts;
        private object _refreshColorCodingCtsSyncObj = new object();

        /// <summary>
        /// Subscribed in the presenter setter and unsubscribed in Dispose.
        /// </summary>
        private MyFamily.Shared.StickyNoteManager _stickyNoteManager;

        /// <summary>
        /// Makes the first RefreshGroupHeaders call reset column widths regardless of its argument.
        /// </summary>
        private bool _wasRefreshedOnce;
        #endregion

    }
}
