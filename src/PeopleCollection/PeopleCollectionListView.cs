/*
 * Shows a person index as a virtual-mode list with a sort selector, an incremental find box, a
 * hosted filter control and stack buttons for index, bookmarks and history. The presenter must be
 * assigned before loading; it supplies counts, person data, colors and searches. For date and
 * sticky-note sorts, group header rows are placed among the person rows, and every conversion
 * between list row and person index accounts for them. Rows are built on demand, cached by row
 * index, pinned while visible and dropped whenever the list size changes. Column widths persist as
 * a comma-separated setting, and enlarged mode snapshots the layout so it can be restored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using FTM.Connectivity;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Services;
using InstallerLib;
using Media = System.Windows.Media;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleCollection
{
	[ToolboxItem(false)]
	[SmartPart]
	public class PeopleCollectionListView : UserControl, IPeopleCollectionListView
	{
		/// <summary>
		/// Widths used when a column is switched on or its saved width is zero; the toggle handlers
		/// also move the splitter by these amounts. ColorCodingColumWidthDefault also serves as the
		/// minimum name column width in ResetColumnWidths.
		/// </summary>
		private const int ColorCodingColumWidthDefault = 50;
		private const int HintsColumnWidthDefault = 54;
		private const int FSIDColumnWidthDefault = 90;
		private const int DateColumnWidthDefault = 85;
		/// <summary>
		/// True for birth, marriage, death and sticky-note sorts, as set in SetSortOrder. While it
		/// is false the header lookups ignore _headers, and every row maps straight to the person
		/// index of the same number.
		/// </summary>
		private bool _bHeadersOn;
		/// <summary>
		/// Debounces list selection. Each selection change restarts its 250 ms countdown and only
		/// the tick tells the presenter, so arrowing quickly through rows selects just the final
		/// person. LstPeople_MouseUp also reads Enabled to decide whether a context menu must wait
		/// for that tick.
		/// </summary>
		private System.Windows.Forms.Timer _delayTimer;
		/// <summary>
		/// Debounces typing in the find box at 500 ms. Each key or paste restarts it, and
		/// delayTimer2_Tick runs the search once typing pauses.
		/// </summary>
		private System.Windows.Forms.Timer _delayTimer2;
		/// <summary>
		/// Tooltip AutoPopDelay in milliseconds: defaultDelay applies to the index and bookmark
		/// stacks, historyDelay to the history stack.
		/// </summary>
		private int defaultDelay = 5000;
		private int historyDelay = 15000;
		/// <summary>
		/// Position in btnStack.Items of the checked stack button. The stack handlers compare
		/// against it to ignore the CheckedChanged events they raise themselves.
		/// </summary>
		private int _currentStack;
		private const int STACKINDEX = 0;
		private const int STACKBOOKMARKS = 1;
		private const int STACKHISTORY = 2;
		/// <summary>
		/// Set during OnLoad so that assigning cbxSort.SelectedIndex there does not re-enter
		/// SetSortOrder through the combo's change handler.
		/// </summary>
		private bool _isLoading;
		/// <summary>
		/// List row, header rows counted, last selected by code or by the debounced tick, or -1. It
		/// is compared with the list's real selection to spot a new choice.
		/// </summary>
		private int _selectedIndex = -1;
		private int MinDateColumnWidth = 85;
		/// <summary>
		/// Remembered year-only setting. None and Lifespan force year-only off and store the prior
		/// value here, so that a later date column can restore it.
		/// </summary>
		private bool _lastYearOnly;
		/// <summary>
		/// User preferences read from settings. A column is shown only when its preference is set
		/// and its toolbar toggle is enabled, as RefreshGroupHeaders computes.
		/// </summary>
		private bool _displayHints;
		private bool _displayFSID;
		private bool _displayColorCoding;
		/// <summary>
		/// Set by a right-button release over a row and consumed once by OnShowPersonMenuIfNeed.
		/// </summary>
		private bool _mouseButtonRight;
		private readonly FiltersControl _filtersControl;
		/// <summary>
		/// Set in the Load handler; ResetColumnWidths does nothing before then.
		/// </summary>
		private bool _isLoaded;
		/// <summary>
		/// Lets lstPeople_ColumnWidthChanged persist widths. It stays off until loading finishes
		/// and is turned off briefly while UpdateListColumns swaps columns.
		/// </summary>
		private bool _isSaveWidthEnabled;
		/// <summary>
		/// Row range of the last CacheVirtualItems pass, -1 until the first pass. The -1 pair is
		/// the first-pass case that ChangeHintPriorityInRange recognises.
		/// </summary>
		private int _previousTopCacheIndex = -1;
		private int _previousBottomCacheIndex = -1;
		private object _blockedCacheLocker = new object();
		/// <summary>
		/// Strong references to the items of the current visible range, with slot 0 holding row
		/// _firstItem. RefreshColorCodingAsync walks a copy of it. Guarded by _blockedCacheLocker.
		/// </summary>
		private ListViewItem[] _blockedCache;
		private object _listViewItemCacheLocker = new object();
		/// <summary>
		/// Generated items keyed by list row index. GetOrGenerateListViewItem treats a missing
		/// entry and a null entry alike and regenerates the item. ClearPeopleCacheData replaces the
		/// whole dictionary. Guarded by _listViewItemCacheLocker.
		/// </summary>
		private WeakRefDictionary<int, ListViewItem> _listViewItemCache = new WeakRefDictionary<int, ListViewItem>();
		/// <summary>
		/// Rows whose hint subitem has already been brought up to date. SetNewVisibleRange removes
		/// rows that leave the visible range and lowers their hint priority.
		/// </summary>
		private readonly HashSet<int> _visible = new HashSet<int>();
		/// <summary>
		/// Scratch list for UpdateListColumns, rebuilt on each call.
		/// </summary>
		private readonly IList<ColumnHeader> _columns = new List<ColumnHeader>();
		private int _firstItem;
		private StickyNoteManager _stickyNoteManager;
		/// <summary>
		/// Layout snapshot taken before enlarging and consumed on restore: top, height, margin and
		/// own font per control. additionalData holds lstPeople's list of (width, header text)
		/// pairs and tableLayoutPanel1's original height.
		/// </summary>
		private Dictionary<Control, (int Top, int Height, Padding? Margin, Font Font, object additionalData)> _ctrlOriginalData;
		private System.Windows.Media.FontFamily _filtersControlFontFamily;
		private double _filtersControlFontSize;
		/// <summary>
		/// Font that CalculateOneRowIncreasingHeight measures against.
		/// _originalTableLayoutPanel1FontCloned records whether it is a clone that this control
		/// owns and therefore disposes on restore.
		/// </summary>
		private Font _originalTableLayoutPanel1Font;
		private bool _originalTableLayoutPanel1FontCloned;
		/// <summary>
		/// Makes the first RefreshGroupHeaders call reset column widths whatever its argument;
		/// later calls honour the argument.
		/// </summary>
		private bool _wasRefreshedOnce;

		public PeopleCollectionListView()
		{
			InitializeComponent();
			// Start the search when text is pasted into the combo box.
			var edit = Win32.FindWindowEx(txtFind.Handle, IntPtr.Zero, "EDIT", null);
			// A paste calls txtFind_KeyDown with Keys.None. That key matches neither arrow case,
			// so the call only restarts the find debounce timer, and the pasted text is searched
			// on the tick.
			var customComboboxEditor = new CustomComboboxEditor(() => { txtFind_KeyDown(this.txtFind, new KeyEventArgs(Keys.None)); });
			customComboboxEditor.AssignHandle(edit);
			this._delayTimer = new System.Windows.Forms.Timer();
			// 250 ms selection debounce; see delayTimer_Tick.
			this._delayTimer.Interval = 250;
			this._delayTimer.Tick += new EventHandler(this.delayTimer_Tick);

			this._delayTimer2 = new System.Windows.Forms.Timer();
			this._delayTimer2.Interval = 500;
			this._delayTimer2.Tick += new EventHandler(this.delayTimer2_Tick);

			// Raises cbxSort_SelectedIndexChanged, which does nothing here because no presenter
			// has been set yet.
			cbxSort.SelectedIndex = 0;

			// graphics
			tsbHome.Image = GlobalResources.Home;
			tsbOptions.Image = GlobalResources.itemOptions;
			tsbColumns.Image = GlobalResources.ShowColumns;

			// buttons' images
			btnFindPrev.Image = GlobalResources.NavStackBackButton;
			btnFindNext.Image = GlobalResources.NavStackForwardButton;


			this.imgPeopleCollectionListView.Images.Add("home", GlobalResources.Home);
			this.imgPeopleCollectionListView.Images.Add("bookmark", GlobalResources.lpane_bookmark_mini);
			this.imgPeopleCollectionListView.Images.Add("history", GlobalResources.lpane_history_mini);

			this.bigImgPeopleCollectionListView.Images.Add("home", GlobalResources.Home_middle);
			this.bigImgPeopleCollectionListView.Images.Add("bookmark", GlobalResources.lpane_bookmark_middle);
			this.bigImgPeopleCollectionListView.Images.Add("history", GlobalResources.lpane_history_middle);

			this.imgFamilySearchStatus.Images.Add("COMPLETED", GlobalResources.FamilySearchComplete_12);
			this.imgFamilySearchStatus.Images.Add("READY", GlobalResources.FamilySearchRequest_12);
			this.imgFamilySearchStatus.Images.Add("INPROGRESS", GlobalResources.FamilySearchInProcess_12);
			this.imgFamilySearchStatus.Images.Add("NEEDSMOREINFO", GlobalResources.FamilySearchNeedInfo_12);
			this.imgFamilySearchStatus.Images.Add("Unknown", GlobalResources.FamilySearchUnknown_12);

			// Sizes toolStrip to items 1 and 2 plus 4 pixels and pins it 2 pixels from
			// panelIndex's right edge and one pixel from the top.
			toolStrip.Width = toolStrip.Items[1].Width + toolStrip.Items[2].Width + 4;
			toolStrip.Location = new Point(panelIndex.Width - toolStrip.Width - 2, 1);
			toolStrip.Renderer = new CaptionToolStripRendererDark();

			colColor.TextAlign = HorizontalAlignment.Left;
			colColor.Text = GlobalStrings.ColorColumnHeader;
			colHints.TextAlign = HorizontalAlignment.Left;
			colHints.Text = GlobalStrings.Hints;
			colFSID.TextAlign = HorizontalAlignment.Left;

			colColor.Tag = ColumnType.Color;
			colName.Tag = ColumnType.Name;
			colDate.Tag = ColumnType.Date;
			colHints.Tag = ColumnType.Hints;
			colFSID.Tag = ColumnType.FSID;
			InitializeToolStripMenu();
			SetDisplayColors();

			// Starter edition hides the stack buttons. Their height moves the filter panel and the
			// bottom border down and is added to the list's height.
			if (RegistryManager.IsStarterEdition)
			{
				panelFilter.Top += btnStack.Height;
				labelListBorderBottom.Top += btnStack.Height;
				lstPeople.Height += btnStack.Height;
				btnStack.Visible = false;
			}

			txtFind.MouseWheel += this.txtFind_MouseWheel;

			// The filter control is a WPF element hosted in filterHost. Its DataContext is the
			// presenter's Filters, which the Presenter setter binds.
			_filtersControl = new FiltersControl();
			filterHost.Child = _filtersControl;
			filterHost.Visible = true;

			lstPeople.MouseUp += this.LstPeople_MouseUp;
			lstPeople.MouseMove += LstPeopleOnMouseMove;

			// Enables panel enlarging. The two handlers first snapshot the layout and then rescale
			// or restore it.
			panelIndex.IsEnlargerEnabled = true;
			panelIndex.BeforeEnlarging += PanelIndex_BeforeEnlarging;
			panelIndex.Enlarged += PanelIndex_Enlarged;
			panelIndex.AddShortcutToolTipTextForEnlarger(Keys.LButton | Keys.ShiftKey | Keys.Space | Keys.Shift | Keys.Control);

			// Removed again in Dispose.
			Settings.Default.PropertyChanged += OnMySettingsPropertyChanged;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Releases what the constructor and the Presenter setter subscribed, cancels any
				// running color refresh and disposes the presenter. lstPeople is nulled so that
				// null-checked callers such as SetHintsIsEnabledOptions skip it later.
				CancelRefreshColorCoding();
				UnsubsribeFromHintService(lstPeople);
				Settings.Default.PropertyChanged -= OnMySettingsPropertyChanged;
				if (_stickyNoteManager != null)
				{
					_stickyNoteManager.PersonStickyNoteCountChanged -= OnPersonStickyNoteCountChanged;
					_stickyNoteManager.StickyNotesUpdated -= OnPersonStickyNotesUpdated;
				}
				if (_presenter != null)
					_presenter.Dispose();

				if (components != null)
					components.Dispose();

				lstPeople?.Dispose();
				lstPeople = null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Fills a row's tooltip the first time the mouse passes over it; header rows get none. The
		/// offset from GetGroupHeader counts the header rows at or above the row. With headers at
		/// rows 0 and 4, row 6 asks the presenter for person 4.
		/// </summary>
		private void LstPeopleOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
		{
			var selectedItem = lstPeople.GetItemAt(mouseEventArgs.X, mouseEventArgs.Y);
			if (selectedItem == null)
				return;
			// Don't show tooltip for group header items
			if (string.IsNullOrEmpty(selectedItem.ToolTipText) && !GetGroupHeader(selectedItem.Index, out int offset, out string _))
				selectedItem.ToolTipText = _presenter.BuildToolTip(selectedItem.Index - offset);
		}

		/// <summary>
		/// A right-button release over a row arms the person menu. If the selection debounce is
		/// still running, delayTimer_Tick shows the menu after the presenter has the new person. If
		/// the row was already selected and no tick is pending, the menu opens at once.
		/// </summary>
		private void LstPeople_MouseUp(object sender, MouseEventArgs e)
		{
			_mouseButtonRight = false;

			if (e.Button != MouseButtons.Right)
				return;

			var selectedItem = (sender as ListView)?.GetItemAt(e.X, e.Y);
			if (selectedItem == null)
				return;

			_mouseButtonRight = true;

			//I don't use RightMouseClick event here, because I need to speak with person selection routine. Because p.selChanged and the right mouse click are invoked same time.
			if (_delayTimer.Enabled == false && selectedItem.Selected)
				OnShowPersonMenuIfNeed();
		}

		/// <summary>
		/// The flag is cleared even when no menu opens, so a later tick cannot show a stale menu.
		/// </summary>
		private void OnShowPersonMenuIfNeed()
		{
			if (_mouseButtonRight)
				contextPersonMenu.Show(Cursor.Position);
			_mouseButtonRight = false;
		}

		/// <summary>
		/// Only the control-panel color bit of the flags triggers a recolor.
		/// </summary>
		void IPeopleCollectionListView.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
		{
			if ((info & ProgramSettingsInfoChanged.SettingsChanged.ControPanelColor) != 0)
				SetDisplayColors();
		}

		private void SetDisplayColors()
		{
			BackColor = Settings.Default.ControlLightColor;
			panelIndex.BackColor = Settings.Default.ControlColor;
			panelIndex.BorderColor = Settings.Default.GrayTextColor;
			panelIndex.CaptionGradientBegin = Settings.Default.ControlDarkColor;
			panelIndex.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;
			panelIndex.CaptionForeColor = Settings.Default.GrayTextColorDark;
			labelListBorderTop.BackColor = Settings.Default.GrayTextColor;
			labelListBorderBottom.BackColor = Settings.Default.GrayTextColor;
		}

		private PeopleCollectionListViewPresenter _presenter;
		[CreateNew]
		public PeopleCollectionListViewPresenter Presenter
		{
			// Runs when the presenter is injected. It moves the filter subscription to the new
			// presenter, gives the presenter this view and binds the filter control. It then
			// re-subscribes the list's hint service from the new WorkItem and hooks the
			// sticky-note manager when the root data service is a DataManager; Dispose removes
			// those subscriptions.
			set
			{
				if (_presenter?.Filters != null)
					_presenter.Filters.SelectedItemChanged -= Filters_SelectedItemChanged;
				_presenter = value;
				_presenter.View = this;
				_filtersControl.DataContext = _presenter.Filters;
				if (_presenter?.Filters != null)
					_presenter.Filters.SelectedItemChanged += Filters_SelectedItemChanged;
				var plv = lstPeople;
				if (plv != null)
				{
					UnsubsribeFromHintService(plv);
					plv.HintService = _presenter.WorkItem.Services.Get<IHintService>(true);
					SubsribeToHintService(plv);
				}
				var dataService = _presenter?.WorkItem?.RootWorkItem?.Services.Get<IDataService>() as FTM.Data.DataManager;
				_stickyNoteManager = dataService?.StickyNoteManager;
				if (_stickyNoteManager!=null)
				{
					_stickyNoteManager.PersonStickyNoteCountChanged += OnPersonStickyNoteCountChanged;
					_stickyNoteManager.StickyNotesUpdated += OnPersonStickyNotesUpdated;
				}
			}
		}

		/// <summary>
		/// Offers to keep the applied filter when the user picks another filter item. Nothing
		/// happens when no filter is applied or the event carries no item.
		/// </summary>
		private void Filters_SelectedItemChanged(EventArgs<FilterItem> obj)
		{
			if (_presenter?.Filter == null || obj?.Data == null)
				return;
			_presenter.SaveUnsavedFilter(GlobalStrings.DoYouWantToKeepCurrentlyAppliedFilterDescription);
		}

		private bool ShowColorCodingColumn { get; set; }
		private bool ShowHintsColumn { get; set; }
		private bool ShowFSIDColumn { get; set; }

		protected override void OnSizeChanged(EventArgs e)
		{
			// Widths are recomputed while keeping the saved name width, and then the filter panel
			// is clamped so it never overhangs panelIndex.
			ResetColumnWidths(false);
			base.OnSizeChanged(e);

			if (panelFilter.Width > panelIndex.Width)
				panelFilter.Width = panelIndex.Width;
		}
		/// <summary>
		/// Sizes the columns from the saved width string. Entry 0 is name, 1 color, 4 FSID, 5 date
		/// and 6 hints; entries 2 and 3 are written as zero. Hidden columns get width 0, and a
		/// saved width of zero falls back to the default. With resetNameWidth the name column takes
		/// the rest of the client width, floored at 50; otherwise it gets its saved width. A parse
		/// or index failure is swallowed, and only the name column is refitted.
		/// </summary>
		public void ResetColumnWidths(bool resetNameWidth = true)
		{
			if (!_isLoaded)
				return;
			bool setWidth = false;
			int vertScrollBarWidth = SystemInformation.VerticalScrollBarWidth;

			try
			{
				string width = Properties.Settings.Default.PeopleCollectionListViewColumnWidths;
				if (!string.IsNullOrEmpty(width))
				{
					int[] prevWidths = width.Split(',').Select(int.Parse).ToArray();

					int colorCodingColWidth = ShowColorCodingColumn ? prevWidths[1] == 0 ? ColorCodingColumWidthDefault : prevWidths[1] : 0;
					// Strings with six or fewer entries have no hints entry, so the hints column
					// takes its default width.
					int hintsColWidth = ShowHintsColumn ? prevWidths.Length <= 6 || prevWidths[6] == 0 ? HintsColumnWidthDefault : prevWidths[6] : 0;
					int fsidColWidth = ShowFSIDColumn ? prevWidths.Length <= 4 || prevWidths[4] == 0 ? FSIDColumnWidthDefault : prevWidths[4] : 0;
					// Read without a length check. A string with five or fewer entries throws
					// here, and the catch leaves setWidth false so the fallback below sizes the
					// name column.
					int dateColWidth = prevWidths[5];

					if (dateColWidth > 0 && lstPeople.DateColumnIndex > -1)
					{
						// A client width of 400 with date 85, color 50, hints 54, FSID 0 and a
						// 17-pixel scroll bar leaves 400 - 85 - 50 - 54 - 0 - 17 - 4 = 190 for the
						// name column.
						int columnWidth = resetNameWidth ? ClientRectangle.Width - dateColWidth - colorCodingColWidth - hintsColWidth - fsidColWidth - vertScrollBarWidth - 4 : prevWidths[0];
						ThemedListView.SetColumnWidth(colName, Math.Max(ColorCodingColumWidthDefault, columnWidth));
						ThemedListView.SetColumnWidth(colDate, dateColWidth);
					}
					else
					{
						// No saved date width: the current date width counts only when the list
						// shows a date column.
						dateColWidth = lstPeople.DateColumnIndex > -1 ? colDate.Width : 0;
						int columnWidth = resetNameWidth ? ClientRectangle.Width - dateColWidth - colorCodingColWidth - hintsColWidth - fsidColWidth - vertScrollBarWidth - 4 : prevWidths[0];
						ThemedListView.SetColumnWidth(colName, Math.Max(ColorCodingColumWidthDefault, columnWidth));
					}

					ThemedListView.SetColumnWidth(colColor, colorCodingColWidth);
					ThemedListView.SetColumnWidth(colHints, hintsColWidth);
					ThemedListView.SetColumnWidth(colFSID, fsidColWidth);
					setWidth = true;
				}
				else
				{
					// No saved string: shown columns get their defaults, and the name column fills
					// what remains.
					ThemedListView.SetColumnWidth(colColor, ShowColorCodingColumn ? ColorCodingColumWidthDefault : 0);
					ThemedListView.SetColumnWidth(colHints, ShowHintsColumn ? HintsColumnWidthDefault : 0);
					ThemedListView.SetColumnWidth(colFSID, ShowFSIDColumn ? FSIDColumnWidthDefault : 0);
					ThemedListView.SetColumnWidth(colName, ClientRectangle.Width - colColor.Width - colHints.Width - colFSID.Width - vertScrollBarWidth - 4);
				}
			}
			catch (Exception)
			{
				// Ignore
			}

			// Runs after the no-saved-string branch and after a swallowed exception. This refit
			// also subtracts the date column's current width.
			if (!setWidth)
				ThemedListView.SetColumnWidth(colName, ClientRectangle.Width - colDate.Width - colColor.Width - colHints.Width - colFSID.Width - vertScrollBarWidth - 4);
		}

		private void UpdateListColumns(string dateText, int dateWidth)
		{
			// Rebuilds the displayed columns in the fixed order name, color, hints, FSID, date.
			// GenerateListViewItemFromPersonInfo adds subitems in the same order. Width saving is
			// paused so the intermediate widths of the swap are not written to settings, and it is
			// restored to its previous value afterwards.
			lstPeople.BeginUpdate();

			bool isSaveWidthEnabled = _isSaveWidthEnabled;
			_isSaveWidthEnabled = false;
			_columns.Clear();

			//Note: order of columns is important!
			_columns.Add(colName);
			if (ShowColorCodingColumn)
				_columns.Add(colColor);
			if (ShowHintsColumn)
				_columns.Add(colHints);
			if (ShowFSIDColumn)
				_columns.Add(colFSID);
			// A zero date width leaves the date column out entirely, which is how the None mode
			// hides it.
			if (dateWidth > 0)
				_columns.Add(colDate);

			lstPeople.ChangeDisplayedColumns(_columns.ToArray());
			ThemedListView.SetColumnText(colDate, dateText);
			ThemedListView.SetColumnWidth(colDate, dateWidth);

			lstPeople.EndUpdate();
			_isSaveWidthEnabled = isSaveWidthEnabled;
		}

		/// <summary>
		/// Persists widths in the seven-entry layout that ResetColumnWidths reads. A column hidden
		/// at width 0 keeps its previously saved width, so switching it back on restores the user's
		/// size. For example, saved 200,50,0,0,90,85,54 with hints now hidden keeps 54. Strings
		/// with six or fewer entries take the hints value from entry 2.
		/// </summary>
		private void lstPeople_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			if (lstPeople.Created && _isSaveWidthEnabled)
			{
				string width = Properties.Settings.Default.PeopleCollectionListViewColumnWidths;
				if (!string.IsNullOrEmpty(width))
				{
					try
					{
						int[] prevWidths = width.Split(',').Select(int.Parse).ToArray();
						int colorCodingColWidth = colColor.Width == 0 ? prevWidths[1] : colColor.Width;
						int hintsColWidth = colHints.Width == 0 ? prevWidths.Length <= 6 ? prevWidths[2] : prevWidths[6] : colHints.Width;
						int fsidColWidth = colFSID.Width == 0 ? prevWidths[4] : colFSID.Width;
						width =
						$"{colName.Width}," +
						$"{colorCodingColWidth}," +
						$"{0},{0}," +
						$"{fsidColWidth}," +
						$"{colDate.Width}," +
						$"{hintsColWidth}";
					}
					catch (Exception)
					{
						// When the saved string cannot be parsed or is too short, the current
						// widths are written as they are, zeros included.
						width =
						$"{colName.Width}," +
						$"{colColor.Width}," +
						$"{0},{0}," +
						$"{colFSID.Width}," +
						$"{colDate.Width}," +
						$"{colHints.Width}";
					}
				}
				else
				{
					// No saved string yet: the current widths are written as they are.
					width =
					$"{colName.Width}," +
					$"{colColor.Width}," +
					$"{0},{0}," +
					$"{colFSID.Width}," +
					$"{colDate.Width}," +
					$"{colHints.Width}";
				}
				Properties.Settings.Default.PeopleCollectionListViewColumnWidths = width;
			}
		}

		void IPeopleCollectionListView.ReceiveFocus()
		{
			lstPeople.Focus();
		}

		/// <summary>
		/// Does nothing once the presenter is gone. Otherwise it rebuilds columns and group headers
		/// and then sizes the list to people plus header rows. The cache-clearing handler is called
		/// directly, so cached rows are dropped even when the count is unchanged.
		/// </summary>
		void IPeopleCollectionListView.Invalidate(bool resetColWidths = false)
		{
			if (_presenter == null || _presenter.IsDisposed)
				return;
			RefreshGroupHeaders(resetColWidths);
			lstPeople.VirtualListSize = _presenter.CountItems + _headers.Count;
			lstPeople_VirtualListSizeChanged(lstPeople, null);
			lstPeople.Invalidate(true);
		}

		void IPeopleCollectionListView.ClearPeopleIndexCache()
		{
			ClearPeopleCacheData();
		}

		/// <summary>
		/// Recomputes which optional columns show, requiring both the preference and an enabled
		/// toggle. It then reapplies the saved date-column mode and rebuilds the headers. The first
		/// call always resets widths because _wasRefreshedOnce is still false.
		/// </summary>
		private void RefreshGroupHeaders(bool resetColWidths = false)
		{
			if (ShowHintsColumn != (_displayHints && tsbHints.Enabled))
				ShowHintsColumn = _displayHints && tsbHints.Enabled;

			if (ShowFSIDColumn != (_displayFSID && tsbFSID.Enabled))
				ShowFSIDColumn = _displayFSID && tsbFSID.Enabled;

			if (ShowColorCodingColumn != (_displayColorCoding && tsbColorCoding.Enabled))
				ShowColorCodingColumn = _displayColorCoding && tsbColorCoding.Enabled;

			SetupIndexColumns((DisplayedIndexData) Properties.Settings.Default.PeopleIndexData, _wasRefreshedOnce ? resetColWidths : true);
			_wasRefreshedOnce = true;
			CreateGroupHeaders();
		}

		public void Refresh(IEnumerable<PersonID> relatedPersons)
		{
			RefreshInternal(relatedPersons);
		}
		/// <summary>
		/// With relatedPersons, only those people's cached rows are rebuilt; without it, the whole
		/// cache is cleared. Either way the list is sized to people plus headers, the caption is
		/// updated, and the presenter's selected person is reselected by adding the header offset
		/// to its index.
		/// </summary>
		private void RefreshInternal(IEnumerable<PersonID> relatedPersons=null)
		{
			if (_presenter?.IsDisposed ?? true)
				return;

			// Re-evaluates the color toggles only when their enabled state no longer matches
			// whether any color group exists.
			if (colorCodingToolStripMenuItem.Enabled != _presenter.IsAnyColorGroup())
				SetColorCodingIsEnabledOptions();

			RefreshGroupHeaders();

			var connectionManager = _presenter?.WorkItem?.RootWorkItem?.Services?.Get<IConnectionManager>();
			// The list's network flag follows the connection manager when one is available.
			if (connectionManager != null)
				lstPeople.IsNetworkOnline = connectionManager.ConnectionState == ConnectionState.Connected;

			lstPeople.VirtualListSize = (_presenter?.CountItems ?? 0) + _headers.Count;

			if (relatedPersons!=null)
			{
				foreach (var relatedPerson in relatedPersons)
				{
					ClearPeopleCacheData(relatedPerson);
				}
			}
			else
			{
				// We can't access the collection while virtual mode is active
				lstPeople_VirtualListSizeChanged(lstPeople, null);
			}
			// A button text of &Index with 1234 people gives a caption like Index: 1,234, with the
			// separator taken from the current culture.
			panelIndex.CaptionText = $"{((ToolStripButton)btnStack.Items[_currentStack]).Text.Replace("&", "")}: {_presenter.CountItems:N0}";

			var idx = _presenter.GetSelectedPersonIndex();
			// -1 clears the selection when the presenter has no selected person.
			SelectListViewItem(idx >= 0 ? idx + GetGroupHeaderOffset(idx) : -1);

			base.Refresh();
		}

		public override void Refresh()
		{
			RefreshInternal();
		}

		/// <summary>
		/// Re-reads colors for the rows pinned in the blocked cache and repaints each row whose
		/// colors changed. All concurrent runs share one token source until
		/// CancelRefreshColorCoding cancels and drops it, so one cancel stops every run in flight.
		/// Does nothing when the color column is absent or hidden, or when nothing is pinned.
		/// </summary>
		public async Task RefreshColorCodingAsync()
		{
			if(colorCodingToolStripMenuItem.Enabled != _presenter.IsAnyColorGroup())
				SetColorCodingIsEnabledOptions();

			if (lstPeople.ColorColumnIndex < 0 || !ShowColorCodingColumn)
				return;

			CancellationToken ct;
			lock (_refreshColorCodingCtsSyncObj)
			{
				_refreshColorCodingCts ??= new CancellationTokenSource();
				ct = _refreshColorCodingCts.Token;
			}
			// A token that is already cancelled makes this throw OperationCanceledException to the
			// caller. A cancellation during the loop either throws the same way or returns after
			// an await.
			ct.ThrowIfCancellationRequested();

			ListViewItem[] blockedCacheCopy;
			lock (_blockedCacheLocker)
			{
				if (_blockedCache == null || _blockedCache.Length < 1)
					return;
				// The copy is taken under the lock so that the awaits below never hold it.
				blockedCacheCopy = new List<ListViewItem>(_blockedCache).ToArray();
			}

			for (var i = 0; i < blockedCacheCopy.Length; ++i)
			{
				ct.ThrowIfCancellationRequested();
				if (blockedCacheCopy[i]?.SubItems?.ContainsKey("PersonColorSubItem") ?? false)
				{
					var subItem = blockedCacheCopy[i].SubItems["PersonColorSubItem"];
					if (subItem is PersonColorSubItem pcsi)
					{
						var colors = await _presenter.GetColorsForPersonAsync(pcsi.PersonID, ct);
						if (ct.IsCancellationRequested)
							return;
						// Colors are compared in order. Only a change stores the new colors and
						// invalidates that row's rectangle; a row with an invalid index or an
						// empty rectangle is not repainted.
						if (pcsi.PersonColors == null || !pcsi.PersonColors.SequenceEqual(colors))
						{
							pcsi.PersonColors = colors.ToList();
							if (lstPeople.IsDisposed)
								return;
							var itemIndex = blockedCacheCopy[i].Index;
							if (itemIndex > -1 && itemIndex < lstPeople.VirtualListSize)
							{
								var itemRect = lstPeople.GetItemRect(itemIndex);
								if (!itemRect.IsEmpty)
									lstPeople.Invalidate(itemRect);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Cancels every refresh sharing the current token and clears it, so the next
		/// RefreshColorCodingAsync starts with a fresh source.
		/// </summary>
		public void CancelRefreshColorCoding()
		{
			lock (_refreshColorCodingCtsSyncObj)
			{
				_refreshColorCodingCts?.Cancel();
				_refreshColorCodingCts = null;
			}
		}

		/// <summary>
		/// While waiting, disables the search and sort inputs, the filter host and the stack
		/// buttons and shows the wait control over the list. Passing true reverses both.
		/// </summary>
		private void ToggleControlStates(bool enabled)
		{
			cbxSort.Enabled = enabled;
			txtFind.Enabled = enabled;
			btnFindPrev.Enabled = enabled;
			btnFindNext.Enabled = enabled;

			if (!enabled)
			{
				// The control is centred on the list and then moved down by its own height. A
				// 300-pixel list and a 40-pixel control give a top of 150 - 20 + 40 = 170.
				var wait_point = new Point(lstPeople.Width / 2 - waitControl.Width / 2, lstPeople.Height / 2 - waitControl.Height / 2);
				wait_point.Y += waitControl.Height;
				waitControl.Location = wait_point;
				waitControl.Visible = true;
				waitControl.BringToFront();
			}
			else
			{
				waitControl.Visible = false;
				waitControl.SendToBack();
			}

			filterHost.Enabled = enabled;
			btnStack.Enabled = enabled;
		}

		/// <summary>
		/// base.OnLoad raises Load, so PeopleCollectionListView_Load runs first and sets up columns
		/// and width saving. The rest restores the presenter's sort order, empties the list, binds
		/// the context-menu items to the work item's commands and chooses the index list. Any
		/// exception is swallowed, while _isLoading is cleared and the Disposed handler is attached
		/// in every case.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{

			try
			{
				_isLoading = true;
				base.OnLoad(e);

				var sortOrder = _presenter.GetSortOrder();
				cbxSort.SelectedIndex = (int)sortOrder;

				txtFind.Text = "";

				// An empty list means no rows are requested before the presenter chooses its list.
				lstPeople.VirtualListSize = 0;
				lstPeople_VirtualListSizeChanged(lstPeople, null);

				((ToolStripButton)btnStack.Items[0]).CheckState = CheckState.Checked;
				((ToolStripButton)btnStack.Items[1]).CheckState = CheckState.Unchecked;
				((ToolStripButton)btnStack.Items[2]).CheckState = CheckState.Unchecked;

				// PeopleCollectionListView_Disposed removes these invokers again; the two lists of
				// command names must stay in step.
				_presenter.WorkItem.Commands["People_ViewPerson"]
					.AddInvoker(viewDetailsToolStripMenuItem, "Click");

				_presenter.WorkItem.Commands["SetAsHomePerson"]
					.AddInvoker(menuSetHomePerson, "Click");

				_presenter.WorkItem.Commands["AddPersonBookmark"]
					.AddInvoker(menuAddBookmark, "Click");

				_presenter.WorkItem.Commands["DeletePersonBookmark"]
					.AddInvoker(menuDeleteBookmark, "Click");

				_presenter.WorkItem.Commands["DeletePerson"]
					.AddInvoker(menuDeletePerson, "Click");

				_presenter.WorkItem.Commands["EditPerson"]
					.AddInvoker(editPersonToolStripMenuItem, "Click");

				_presenter.WorkItem.Commands["ExportBranch"]
					.AddInvoker(exportBranchToolStripMenuItem, "Click");

				_presenter.SetListType(PersonListDisplayType.Index, false);
				SetSortOrder(sortOrder);

				// These click handlers drop the cached rows whose home or bookmark icon changes,
				// so the next retrieval rebuilds them with the new image. Setting a home person
				// also drops the row at the previous home person's index.
				menuAddBookmark.Click += (sender, args) =>
				{
					RemoveListViewItem(_selectedIndex);
				};
				menuDeleteBookmark.Click += (sender, args) =>
				{
					RemoveListViewItem(_selectedIndex);
				};
				menuSetHomePerson.Click += (sender, args) =>
				{
					RemoveListViewItem(_presenter.GetHomePersonIndex());
					RemoveListViewItem(_selectedIndex);
				};
			}
			catch
			{
			}
			finally
			{
				_isLoading = false;
			}
			this.Disposed += PeopleCollectionListView_Disposed;
		}

		/// <summary>
		/// Lets the list release the cached item and then forgets it. The next request for that row
		/// generates a new item.
		/// </summary>
		private void RemoveListViewItem(int selectedIndex)
		{
			lock (_listViewItemCacheLocker)
			{
				if (_listViewItemCache.TryGet(selectedIndex, out var value))
					lstPeople.OnListViewItemRemoved(value);
				_listViewItemCache.Remove(selectedIndex);
			}
		}

		/// <summary>
		/// Disposes both timers and removes every command invoker that OnLoad added.
		/// </summary>
		private void PeopleCollectionListView_Disposed(object sender, EventArgs e)
		{
			if (_delayTimer != null)
			{
				_delayTimer.Dispose();
				_delayTimer = null;
			}
			if (_delayTimer2 != null)
			{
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

		/// <summary>
		/// Converts a person index to its list row by adding the header rows before it, then
		/// selects that row on the UI thread. A negative index clears the selection.
		/// </summary>
		void IPeopleCollectionListView.SelectIndex(int idx)
		{
			if (idx >= 0)
				idx += GetGroupHeaderOffset(idx);
			if (InvokeRequired)
				BeginInvoke(new Action<int>(SelectListViewItem), idx);
			else
				SelectListViewItem(idx);
		}

		/// <summary>
		/// Ignored while loading, once the presenter is disposed, and when the chosen order already
		/// matches the presenter's. The find text is cleared only when no row is selected.
		/// </summary>
		private void cbxSort_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_isLoading)
				return;

			if (_presenter?.IsDisposed ?? false)
				return;

			if (cbxSort.SelectedIndex >= 0)
			{
				if (_presenter != null && cbxSort.SelectedIndex != (int) _presenter.GetSortOrder())
				{
					if (lstPeople?.SelectedIndices.Count == 0)
						txtFind.Text = string.Empty;
					SetSortOrder((PersonSortOrder) cbxSort.SelectedIndex);
				}
			}
		}

		/// <summary>
		/// Swallows wheel input so that scrolling over the combo does not change the sort order.
		/// </summary>
		private void cbxSort_MouseWheel(object sender, MouseEventArgs e)
		{
			((HandledMouseEventArgs)e).Handled = true;
		}

		/// <summary>
		/// Empties the list first so that no rows are requested while the presenter re-sorts. Name
		/// sorts set the matching name heading and turn headers off. Date and sticky-note sorts
		/// turn headers on and label the name column by the presenter's secondary order. Only
		/// _bHeadersOn changes here; CreateGroupHeaders rebuilds the header list during
		/// RefreshGroupHeaders.
		/// </summary>
		private void SetSortOrder(PersonSortOrder sortOrder)
		{
			lstPeople.VirtualListSize = 0;
			lstPeople_VirtualListSizeChanged(lstPeople, null);

			_presenter.SetSortOrder(sortOrder);

			switch (sortOrder)
			{
				case PersonSortOrder.FamilyName:
				{
					ThemedListView.SetColumnText(colName, GlobalStrings.FamilyGiven);
					_bHeadersOn = false;
					break;
				}
				case PersonSortOrder.GivenName:
				{
					ThemedListView.SetColumnText(colName, GlobalStrings.GivenFamily);
					_bHeadersOn = false;
					break;
				}
				case PersonSortOrder.BirthDate:
				case PersonSortOrder.MarrDate:
				case PersonSortOrder.DeathDate:
				case PersonSortOrder.StickyNote:
				{
					var heading = _presenter.GetSecondarySortOrder() == PersonSortOrder.FamilyName ? GlobalStrings.FamilyGiven : GlobalStrings.GivenFamily;
					ThemedListView.SetColumnText(colName, heading);
					_bHeadersOn = true;
					break;
				}
			}
		}

		/// <summary>
		/// Marshals synchronously to the UI thread. Waiting empties the list and its cache and
		/// disables the controls. Finishing only re-enables the controls and leaves sizing the list
		/// to the next refresh.
		/// </summary>
		public void Wait(bool wait)
		{
			if (InvokeRequired)
			{
				Invoke(new Action<bool>(Wait), wait);
				return;
			}

			if (wait)
			{
				lstPeople.VirtualListSize = 0;
				// We can't access the collection while virtual mode is active
				lstPeople_VirtualListSizeChanged(lstPeople, null);
			}

			ToggleControlStates(!wait);
		}

		/// <summary>
		/// Key code 40 moves the selection one row down and 38 one row up, within the list,
		/// clearing the find text and telling the presenter at once. Any other key, and a paste
		/// arriving as Keys.None, restarts the 500 ms find timer instead. With no selection, a move
		/// starts from row 0.
		/// </summary>
		private void txtFind_KeyDown(object sender, KeyEventArgs e)
		{
			if (0 <= lstPeople.SelectedIndices.Count)
			{
				var pos = lstPeople.SelectedIndices.Count == 0 ? 0 : lstPeople.SelectedIndices[0];
				bool isSelChange = false;

				if (e.KeyValue == 40 && lstPeople.VirtualListSize - 1 > pos)
				{
					isSelChange = true;
					pos += 1;
				}
				else if (e.KeyValue == 38 && pos > 0)
				{
					isSelChange = true;
					pos -= 1;
				}

				if (isSelChange)
				{
					txtFind.Text = string.Empty;
					SelectListViewItem(pos);
					// Moving onto a header row selects the next person. With headers at rows 0 and
					// 5, row 5 maps through GetPersonIndex to row 6, which is person 4.
					_presenter.SelectPerson(GetPersonIndex(pos));
				}
				else
				{
					_delayTimer2.Stop();
					_delayTimer2.Start();
				}
			}
		}

		/// <summary>
		/// Picking a recently used person from the drop-down selects that person in the presenter
		/// and then the matching row.
		/// </summary>
		private void txtFind_SelectedIndexChanged(object sender, EventArgs e)
		{
			_presenter.SelectPerson(txtFind.SelectedItem as IPerson);
			SelectListViewItem(_presenter.GetSelectedPersonIndex());
		}

		/// <summary>
		/// Rebuilds the drop-down from the presenter's recently used people, skipping nulls;
		/// txtFind_DrawItem renders each entry.
		/// </summary>
		public void UpdatePersonMru()
		{
			txtFind.Items.Clear();
			foreach (IPerson p in _presenter.PersonMru)
			{
				if (p != null)
					txtFind.Items.Add(p);
			}
		}

		/// <summary>
		/// Runs the find once typing pauses. Previous and next are enabled only when there is text.
		/// A name match selects its row, which is the person index plus the header offset, and
		/// tells the presenter; no match clears the selection. Nothing is searched when the list or
		/// the text is empty.
		/// </summary>
		private void delayTimer2_Tick(object sender, EventArgs e)
		{
			_delayTimer2.Stop();
			if (_presenter?.IsDisposed ?? true)
				return;

			var selPos = txtFind.SelectionStart;
			var selLen = txtFind.SelectionLength;

			if (0 < lstPeople.VirtualListSize)
			{
				btnFindPrev.Enabled = txtFind.Text.Length != 0;
				btnFindNext.Enabled = txtFind.Text.Length != 0;

				if (txtFind.Text.Length > 0)
				{
					var idx = _presenter.FindPersonByContainsName(txtFind.Text);
					if (idx == -1)
					{
						SelectListViewItem(idx);
					}
					else
					{
						SelectListViewItem(idx + GetGroupHeaderOffset(idx));
						_presenter.SelectPerson(idx);
					}
				}
			}

			if (txtFind.Text.Length > 0)
			{
				//this restores the cursor pos if someone fiddles a bit while writing
				txtFind.Focus();
				if (txtFind.SelectionStart != selPos || txtFind.SelectionLength != selLen)
				{
					txtFind.SelectionStart = selPos;
					txtFind.SelectionLength = selLen;
				}
			}
		}

		/// <summary>
		/// Searches backwards starting from the person of the row above the current selection;
		/// nothing happens without a selection.
		/// </summary>
		private void btnFindPrev_Click(object sender, EventArgs e)
		{
			if (_selectedIndex >= 0)
				_presenter.FindByContainsPrev(txtFind.Text, GetPersonIndex(_selectedIndex - 1));
		}

		/// <summary>
		/// Searches forwards starting from the person of the row below the current selection;
		/// nothing happens without a selection.
		/// </summary>
		private void btnFindNext_Click(object sender, EventArgs e)
		{
			if(_selectedIndex >= 0)
				_presenter.FindByContainsNext(txtFind.Text, GetPersonIndex(_selectedIndex + 1));
		}

		/// <summary>
		/// Each new selection restarts the debounce instead of telling the presenter, and refreshes
		/// the hint subitem of the new row at once. Reselecting the known row only stops the timer.
		/// </summary>
		private void lstPeople_SelectedIndexChanged(object sender, EventArgs e)
		{
			_delayTimer.Stop();
			if (lstPeople.SelectedIndices.Count > 0 && _selectedIndex != lstPeople.SelectedIndices[0])
			{
				_delayTimer.Start();
				HintListViewSelectedIndexChanged();
			}
		}

		/// <summary>
		/// Applies the settled selection: scrolls to it, focuses it, records it and selects its
		/// person. It then shows any right-click menu that the mouse release armed. A disposed or
		/// missing presenter ends the tick right after the timer stops.
		/// </summary>
		private void delayTimer_Tick(object sender, EventArgs e)
		{
			_delayTimer.Stop();

			if (_presenter?.IsDisposed ?? true)
				return;

			if (lstPeople.SelectedIndices.Count != 0)
			{
				int pos = lstPeople.SelectedIndices[0];
				if (_selectedIndex != pos)
				{
					lstPeople.EnsureVisible(pos);
					lstPeople.FocusedItem = lstPeople.Items[pos];
					_selectedIndex = pos;
					_presenter.SelectPerson(GetPersonIndex(pos));
				}
			}

			OnShowPersonMenuIfNeed();
		}

		/// <summary>
		/// Maps a list row to a person index. Header rows are first skipped forward, and then the
		/// headers at or above the row are subtracted. With headers at rows 0 and 4, row 4 moves to
		/// row 5 and returns 5 - 2 = 3.
		/// </summary>
		private int GetPersonIndex(int index)
		{
			int offset;
			while (GetGroupHeader(index, out offset)) index++;
			return index - offset;
		}

		/// <summary>
		/// Selects a row in code without raising lstPeople_SelectedIndexChanged, so neither the
		/// debounce timer nor the presenter is triggered again. A row at or beyond the list size
		/// counts as -1, which clears selection and focus. When the list lacks focus, a row past 4
		/// in a list of more than ten rows is scrolled five rows below the top, so row 20 puts row
		/// 15 on top.
		/// </summary>
		private void SelectListViewItem(int index)
		{
			lstPeople.SelectedIndexChanged -= lstPeople_SelectedIndexChanged;

			try
			{
				if (index >= lstPeople.VirtualListSize)
					index = -1;

				if (index < 0)
				{
					if (lstPeople.SelectedIndices.Count > 0)
						lstPeople.SelectedIndices.Clear();

					if (lstPeople.FocusedItem != null)
						lstPeople.FocusedItem.Focused = false;
				}
				else
				{
					lstPeople.SelectedIndices.Clear();
					lstPeople.SelectedIndices.Add(index);
					lstPeople.FocusedItem = lstPeople.Items[index];

					if (lstPeople.Focused == false)
					{
						if (lstPeople.VirtualListSize > 10 && index > 4)
							lstPeople.TopItem = lstPeople.Items[index - 5];
						else
							lstPeople.TopItem = lstPeople.Items[0];
					}
					lstPeople.EnsureVisible(index);
				}

				_selectedIndex = index;
			}
			finally
			{
				// Reattached even when selecting throws.
				lstPeople.SelectedIndexChanged += lstPeople_SelectedIndexChanged;
			}
		}

		/// <summary>
		/// Image 0 marks the home person and image 1 a bookmark, home winning when both apply; -1
		/// shows no image.
		/// </summary>
		private void FillListViewItem(ListViewItem lvi, PersonInfo info)
		{
			if (lvi != null)
			{
				if (info.IsHomePerson)
					lvi.ImageIndex = 0;
				else if (info.IsBookmarked)
					lvi.ImageIndex = 1;
				else
					lvi.ImageIndex = -1;
			}
		}

		/// <summary>
		/// Virtual-mode callback: every row the list draws comes from the cache or is generated
		/// here.
		/// </summary>
		private void lstPeople_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			e.Item = GetOrGenerateListViewItem(e.ItemIndex);
		}

		/// <summary>
		/// Header rows become bold header items. Without a live presenter, or when the person is
		/// missing, a blank row of empty subitems stands in; for a missing person it still gets the
		/// home or bookmark image.
		/// </summary>
		private ListViewItem GenerateListViewItem(int index)
		{
			if (GetGroupHeader(index, out int groupOffset, out string headerText))
			{
				return GenerateGroupHeaderItem(headerText);
			}

			if (_presenter == null || _presenter.IsDisposed) 
				return GenerateStubListViewItem();

			var info = _presenter.GetPersonInfo(index - groupOffset);
			if (info.Person != null)
				return GenerateListViewItemFromPersonInfo(index, info);

			var dummyItem = GenerateStubListViewItem();
			FillListViewItem(dummyItem, info);
			return dummyItem;
		}

		/// <summary>
		/// Builds a person row whose subitems follow the displayed column order: color, hints,
		/// FSID, date. The color subitem is added whenever a color column exists, but colors are
		/// fetched only while the column is shown. An unfinished fetch fills them in later and
		/// repaints the row only if it still lies inside the list.
		/// </summary>
		private ListViewItem GenerateListViewItemFromPersonInfo(int index, PersonInfo info)
		{
			var item = new ListViewItem(info.Person.ToString(info.NameFormat));
			PersonColorSubItem pcsi;
			if (lstPeople.ColorColumnIndex > -1)
			{
				var personId = (int) info.Person.ID;
				if (ShowColorCodingColumn)
				{
					pcsi = new PersonColorSubItem(personId);
					item.SubItems.Add(pcsi);
					var colorTask = _presenter.GetColorsForPersonAsync(personId);
					if (colorTask.IsCompleted == false)
					{
						// OnlyOnRanToCompletion drops the update when the fetch fails or is
						// cancelled, and FromCurrentSynchronizationContext runs it on the UI
						// thread that built the row.
						colorTask.ContinueWith(tsk =>
						{
							if (!lstPeople.IsDisposed && index < lstPeople.VirtualListSize)
							{
								var itemRect = lstPeople.GetItemRect(index);
								if (!itemRect.IsEmpty)
								{
									var clrs = tsk.Result;
									pcsi.PersonColors = clrs.ToList();
									lstPeople.Invalidate(itemRect);
								}
							}
						}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
					}
					else
					{
						var clrs = colorTask.Result;
						pcsi.PersonColors = clrs.ToList();
					}

				}
				else
				{
					item.SubItems.Add(new PersonColorSubItem(personId));
				}
			}

			if (lstPeople.HintColumnIndex > -1)
			{
				item.SubItems.Add(lstPeople.GetHintSubItem(info.Person, index, _selectedIndex == index));
				// Recorded so that GetOrGenerateListViewItem does not update the same hint subitem
				// again.
				_visible.Add(index);
			}

			if (lstPeople.FSIDColumnIndex > -1 && ShowFSIDColumn)
			{
				item.SubItems.Add(GetFSIDSubItem(info.Person));
			}

			if (lstPeople.DateColumnIndex > -1)
				item.SubItems.Add(GetDateSubItem(info.Person));

			FillListViewItem(item, info);

			return item;
		}

		private GroupHeaderItem GenerateGroupHeaderItem(string headerText)
		{
			var item = new GroupHeaderItem(headerText) {BackColor = Settings.Default.ControlColor, ForeColor = Settings.Default.ControlTextColor};
			item.Font = new Font(item.Font, FontStyle.Bold);
			FillSubItemsStubs(item);
			return item;
		}

		private ListViewItem GenerateStubListViewItem()
		{
			var item = new ListViewItem();
			FillSubItemsStubs(item);
			return item;
		}

		/// <summary>
		/// Pads an item with empty subitems up to the column count. A new item already has one
		/// subitem for its text, so with three columns it gains two.
		/// </summary>
		private void FillSubItemsStubs(ListViewItem item)
		{
			for (int i = item.SubItems.Count + 1; i <= lstPeople.Columns.Count; i++)
				item.SubItems.Add(string.Empty);
		}

		/// <summary>
		/// Ignores the range in the event arguments and pins the rows actually visible. A 400-pixel
		/// client area with 20-pixel rows and top row 100 pins rows 100 to 120, capped at the last
		/// row. Rows that leave the range then have their hint priority lowered.
		/// </summary>
		private void LstPeople_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e)
		{
			int topItem = lstPeople.TopItem.Index;
			int listViewItemsCount = lstPeople.ClientSize.Height / lstPeople.GetItemRect(topItem).Height;
			int bottomItem = (topItem + listViewItemsCount >= lstPeople.Items.Count) ?
				lstPeople.Items.Count - 1 :
				topItem + listViewItemsCount;

			_firstItem = topItem;

			// Nested lock order here is blocked cache first, then item cache inside
			// GetOrGenerateListViewItem, the same order ClearPeopleCacheData(PersonID) uses.
			// Taking them in the opposite order elsewhere could deadlock.
			lock (_blockedCacheLocker)
			{
				_blockedCache = new ListViewItem[bottomItem - topItem + 1];
				for (int i = topItem; i <= bottomItem; i++)
				{
					_blockedCache[i - topItem] = GetOrGenerateListViewItem(i);
				}
			}

			SetNewVisibleRange(topItem, bottomItem);

			_previousTopCacheIndex = topItem;
			_previousBottomCacheIndex = bottomItem;
		}

		/// <summary>
		/// Returns the cached item for a row, generating and caching it when the entry is missing
		/// or null. A stale key is removed first so that the list is notified before the item is
		/// replaced. Outside the lock, a non-header row not yet in _visible gets its hint subitem
		/// updated once, marked selected when it is the current selection.
		/// </summary>
		private ListViewItem GetOrGenerateListViewItem(int index)
		{
			ListViewItem foundListViewItem;
			lock (_listViewItemCacheLocker)
			{
				if (!_listViewItemCache.TryGet(index, out foundListViewItem) || foundListViewItem==null)
				{
					foundListViewItem = GenerateListViewItem(index);
					if (_listViewItemCache.ContainsKey(index))
						RemoveListViewItem(index);
					_listViewItemCache.Add(index, foundListViewItem);
				}
			}
			if (lstPeople.HintColumnIndex > -1 && !GetGroupHeader(index, out int groupOffset, out string _) && !_visible.Contains(index))
			{
				var info = _presenter.GetPersonInfo(index - groupOffset);
				var isSelected = lstPeople.SelectedIndices.Count > 0 && lstPeople.SelectedIndices[0] == index;
				lstPeople.UpdateHintSubItem(info.Person, foundListViewItem, isSelected);
				_visible.Add(index);
			}
			return foundListViewItem;
		}
		/// <summary>
		/// Reports which rows changed hint priority between the previous range and the new one.
		/// With no previous range (-1, -1), the whole new range goes high. Otherwise rows that left
		/// go low and rows that entered go high: previous 10 to 30 and new 20 to 40 give low for 10
		/// to 19 and high for 31 to 40.
		/// </summary>
		[Obsolete]
		public static void ChangeHintPriorityInRange(int topIndex, int bottomIndex, int previousTopCacheIndex, int previousBottomCacheIndex, Action<int, int, HintPriority> changeHintPriority)
		{
			if (previousTopCacheIndex == -1 && previousBottomCacheIndex == -1)
			{
				changeHintPriority(topIndex, bottomIndex + 1, HintPriority.High);
				return;
			}
			if (previousTopCacheIndex < topIndex)
				changeHintPriority(previousTopCacheIndex, Math.Min(topIndex - 1, previousBottomCacheIndex), HintPriority.Low);
			if (previousTopCacheIndex > topIndex)
				changeHintPriority(topIndex, Math.Min(previousTopCacheIndex - 1, bottomIndex), HintPriority.High);

			if (previousBottomCacheIndex < bottomIndex)
				changeHintPriority(Math.Max(topIndex, previousBottomCacheIndex + 1), bottomIndex, HintPriority.High);
			if (previousBottomCacheIndex > bottomIndex)
				changeHintPriority(Math.Max(previousTopCacheIndex, bottomIndex + 1), previousBottomCacheIndex, HintPriority.Low);
		}

		/// <summary>
		/// Drops rows outside the new range from _visible and lowers the hint priority of each
		/// person whose row leaves. Header rows are simply removed.
		/// </summary>
		private void SetNewVisibleRange(int topIndex, int bottomIndex)
		{
			foreach (int i in _visible.ToList().Where(i => i < topIndex || i >= bottomIndex))
			{
				if (!GetGroupHeader(i, out int groupOffest, out string _))
				{
					if (_presenter.GetPersonInfo(GetPersonIndex(i - groupOffest)) is PersonInfo {Person: {} person})
					{
						lstPeople.HintSubItemPriorityChange(person, HintPriority.Low);
					}
				}
				_visible.Remove(i);
			}
		}

		/// <summary>
		/// Refreshes the hint subitem of the newly selected row, marking it as selected. Header
		/// rows and an empty selection are skipped.
		/// </summary>
		private void HintListViewSelectedIndexChanged()
		{
			if (lstPeople.SelectedIndices.Count == 0)
				return;
			var index = lstPeople.SelectedIndices[0];
			if (!GetGroupHeader(index, out int offset, out string headerText))
			{
				var idx = index - offset;
				var info = _presenter.GetPersonInfo(idx);
				lstPeople.UpdateHintSubItem(info.Person, index, true);
			}
		}

		/// <summary>
		/// Text for the date column. The checked option picks the birth, marriage or death date,
		/// shown as a year when year-only is set. Lifespan picks no fact, so the person's lifespan
		/// text is used. A missing fact or date gives an empty string.
		/// </summary>
		private string GetDateSubItem(IPerson person)
		{
			IFact fact = null;
			if (birthDateToolStripMenuItem.Checked)
				fact = person.Birth;
			else if (marriageDateToolStripMenuItem.Checked)
				fact = person.Marriage;
			else if (deathDateToolStripMenuItem.Checked)
				fact = person.Death;
			if (fact == null && lifespanToolStripMenuItem.Checked)
				return person.ToString("ls");
			return fact?.Date?.ToString(Properties.Settings.Default.PeopleIndexDataYearOnly ? "yyyy" : null) ?? string.Empty;
		}

		/// <summary>
		/// Returns the text of the person's preferred FSID fact, or empty when the person, the
		/// facts or the fact are missing.
		/// </summary>
		private string GetFSIDSubItem(IPerson person)
		{
			return person?.Facts?.GetPreferred(FactTypeID.Prefef_FSID)?.Text ?? string.Empty;
		}

		private void OnPersonStickyNoteCountChanged(object sender, PersonStickyNoteCountChangedEventArgs e)
		{
			// The redraw is posted to the UI thread with BeginInvoke.
			this.BeginInvoke((Action)(()=>RedrawPerson(e.PersonID)));
		}

		private void OnPersonStickyNotesUpdated(object sender, StickyNotesUpdatedEventArgs e)
		{
			this.BeginInvoke((Action)(() =>
			{
				RedrawPerson(e.PersonID);
				// Under the sticky-note sort, the person's cached row is also rebuilt through
				// Refresh.
				if (_presenter.GetSortOrder() == PersonSortOrder.StickyNote)
				{
					Refresh(new []{e.PersonID});
				}
			}));
		}

		/// <summary>
		/// Maps the person to its row, drops the cached item and redraws only that row. People not
		/// in the list, and rows beyond the virtual size, are left alone.
		/// </summary>
		public void RedrawPerson(PersonID personId)
		{
			var personIndex = _presenter.GetPersonIndex(personId);
			if (personIndex >= 0)
			{
				personIndex += GetGroupHeaderOffset(personIndex);
				RemoveListViewItem(personIndex);
				if (lstPeople.VirtualMode && personIndex >= lstPeople.VirtualListSize)
					return;
				lstPeople.RedrawItems(personIndex, personIndex, false);
			}
		}

		/// <summary>
		/// One group header row. HeaderIndex is its list row, HeaderItems counts the people under
		/// it, and YearStart and YearEnd inclusively bound the years it collects. Because this is a
		/// struct, the header loops write edited copies back into _headers.
		/// </summary>
		public struct GroupHeaderInfo
		{
			public string HeaderText;
			public int HeaderIndex;
			public int HeaderItems;
			public int YearStart;
			public int YearEnd;

			public GroupHeaderInfo(string headerText, int headerIndex, int headerItems, int yearStart, int yearEnd)
			{
				HeaderText = headerText;
				HeaderIndex = headerIndex;
				HeaderItems = headerItems;
				YearStart = yearStart;
				YearEnd = yearEnd;
			}
		}

		/// <summary>
		/// Year bounds for the trailing date headers. After the open-ended header that ends at
		/// undefinedFactYear - 1, one header takes undefinedFactYear + 1 through undefinedDate and
		/// another takes exactly undefinedFactYear.
		/// </summary>
		private static readonly int undefinedDate = 9998;
		private static readonly int undefinedFact = 9999;
		private static readonly int undefinedFactYear = SDNDate.MaxYear;
		/// <summary>
		/// The token source is shared by every running RefreshColorCodingAsync until it is
		/// cancelled; this object serialises creating and cancelling it.
		/// </summary>
		private object _refreshColorCodingCtsSyncObj = new object();
		private CancellationTokenSource _refreshColorCodingCts;
		/// <summary>
		/// Group headers in list-row order; empty unless headers are on. GetGroupHeader and
		/// GetGroupHeaderOffset scan it linearly.
		/// </summary>
		private readonly List<GroupHeaderInfo> _headers = new List<GroupHeaderInfo>();

		/// <summary>
		/// Rebuilds headers for the current sort. The comparisons rely on cbxSort's item order
		/// matching PersonSortOrder: indices past GivenName and below StickyNote are date sorts.
		/// The sticky-note sort gets a single header at row withStickyNoteCount, and only when some
		/// people have no notes.
		/// </summary>
		private void CreateGroupHeaders()
		{
			_headers.Clear();
			if (_bHeadersOn && cbxSort.SelectedIndex > (int) PersonSortOrder.GivenName)
			{
				if (cbxSort.SelectedIndex < (int) PersonSortOrder.StickyNote)
					CreateDateHeaders();
				else if (cbxSort.SelectedIndex == (int)PersonSortOrder.StickyNote)
				{
					var withStickyNoteCount = _presenter.CountPeopleWithStickyNotes();
					if (withStickyNoteCount < _presenter.CountItems)
						_headers.Add(new GroupHeaderInfo(GlobalStrings.NoStickyNotes, withStickyNoteCount, 0, 0, 0));
				}
			}
		}

		/// <summary>
		/// Builds 20-year headers from the sorted years. The first year's decade is rounded down to
		/// an even decade: 1873 gives 187, then 186, then 1860. That yields headers 1860 to 1879,
		/// 1880 to 1899 and so on while the end year is before the current year, then one
		/// open-ended header. Each year is counted into the first header whose range holds it.
		/// </summary>
		private void CreateDateHeaders()
		{
			var first = true;
			foreach (var year in GetSortedYears())
			{
				if (first)
				{
					first = false;
					var yearNeeded = year/10;
					if (yearNeeded%2 == 1) --yearNeeded;
					yearNeeded *= 10;
					// A start of zero gives a first header of 0 to 0, then 1 to 20, then 20-year
					// steps.
					var yearL = yearNeeded == 0 ? 0 : Math.Max(yearNeeded + 19, yearNeeded);
					while (yearL < DateTime.Now.Year)
					{
						var dateStart = Date.CreateInstance(SDNDate.Encode(yearNeeded));
						var dateEnd = Date.CreateInstance(SDNDate.Encode(yearL));
						var headerText = string.Format(GlobalStrings.DateHeaderFormat1, dateStart, dateEnd);
						var info = new GroupHeaderInfo(headerText, 0, 0, yearNeeded, yearL);
						_headers.Add(info);
						yearNeeded = yearL + 1;
						yearL = yearNeeded + 19;
					}
					var date = Date.CreateInstance(SDNDate.Encode(yearNeeded));
					var str = string.Format(GlobalStrings.DateHeaderFormat2, date);
					var header = new GroupHeaderInfo(str, 0, 0, yearNeeded, undefinedFactYear - 1);
					_headers.Add(header);

					str = string.Format(GlobalStrings.DateHeaderFormat3, yearNeeded);
					header = new GroupHeaderInfo(str, 0, 0, undefinedFactYear + 1, undefinedDate);
					_headers.Add(header);

					str = string.Format(GlobalStrings.DateHeaderFormat4, yearNeeded);
					header = new GroupHeaderInfo(str, 0, 0, undefinedFactYear, undefinedFactYear);
					_headers.Add(header);
				}
				// A year outside every header is not counted.
				for (int i = 0; i < _headers.Count; i++)
				{
					var h = _headers[i];
					if (year >= h.YearStart && year <= h.YearEnd)
					{
						h.HeaderItems += 1;
						_headers[i] = h;
						break;
					}
				}
			}
			// Drops empty headers and gives each kept header its row, which is the number of
			// people plus headers before it. Counts 3, 0, 2 give header rows 0 and 4, with people
			// on rows 1 to 3 and 5 to 6.
			int savedOffset = 0;
			int loopOffset = 0;
			for (int i = 0; i < _headers.Count;)
			{
				var h = _headers[i];
				if (h.HeaderItems == 0)
				{
					_headers.RemoveAt(i);
				}
				else
				{
					h.HeaderIndex += savedOffset + loopOffset++;
					_headers[i++] = h;
				}
				// Also runs after a removal, but a removed header adds zero.
				savedOffset += h.HeaderItems;
			}
		}

		/// <summary>
		/// Years for the date sorts, in the presenter's order. Other sorts get an empty list and
		/// therefore no date headers.
		/// </summary>
		private List<int> GetSortedYears()
		{
			switch ((PersonSortOrder)cbxSort.SelectedIndex)
			{
				case PersonSortOrder.BirthDate:
					return _presenter.GetAllSortedBirthDateYears();
				case PersonSortOrder.MarrDate:
					return _presenter.GetAllSortedMarriageDateYears();
				case PersonSortOrder.DeathDate:
					return _presenter.GetAllSortedDeathDateYears();
			}
			return new List<int>();
		}

		private bool GetGroupHeader(int index, out int offset)
		{
			return GetGroupHeader(index, out offset, out _);
		}
		/// <summary>
		/// Tells whether a list row is a header and how many headers sit at or above it. With
		/// headers at rows 0 and 4, row 2 gives false with offset 1, and row 4 gives true with
		/// offset 2 and that header's text.
		/// </summary>
		private bool GetGroupHeader(int index, out int offset, out string headerText)
		{
			offset = 0;
			headerText = "";
			if (_bHeadersOn && _headers != null && _headers.Count > 0)
			{
				for (int i = 0; i < _headers.Count; i++)
				{
					var h = _headers[i];
					if (index >= h.HeaderIndex)
						offset = i + 1;
					if (index == h.HeaderIndex)
					{
						headerText = h.HeaderText;
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// The reverse mapping: how many header rows come before a person's row once headers are
		/// placed in the list. With headers at rows 0 and 4, person 2 gets offset 1 and sits on row
		/// 3, while person 3 gets 2 and sits on row 5.
		/// </summary>
		private int GetGroupHeaderOffset(int index)
		{
			int offset = 0;
			if (_bHeadersOn && _headers != null && _headers.Count > 0)
			{
				for (int i = 0; i < _headers.Count; i++)
				{
					if (index + offset >= _headers[i].HeaderIndex)
						offset++;
					else
						break;
				}
			}
			return offset;
		}
		/// <summary>
		/// Checking the index button raises its handler, but _currentStack already equals
		/// STACKINDEX, so nothing happens before a presenter exists.
		/// </summary>
		private void InitializeToolStripMenu()
		{
			((ToolStripButton)btnStack.Items[0]).CheckedChanged += btnStackIndex_Click;
			((ToolStripButton)btnStack.Items[1]).CheckedChanged += btnStackBookmark_Click;
			((ToolStripButton)btnStack.Items[2]).CheckedChanged += btnStackHistory_Click;
			((ToolStripButton)btnStack.Items[0]).Checked = true;
		}

		/// <summary>
		/// Stack handlers run on CheckedChanged, including when another handler unchecks their
		/// button. _currentStack changes only after the buttons are re-checked, so the handler
		/// raised for the button being unchecked still sees itself as current and does nothing. The
		/// index stack shows the filter host and applies the filter list.
		/// </summary>
		private void btnStackIndex_Click(object sender, EventArgs e)
		{
			lstPeople.BeginUpdate();

			if (_currentStack != STACKINDEX)
			{
				toolTipList.AutoPopDelay = defaultDelay;
				((ToolStripButton)btnStack.Items[STACKINDEX]).Checked = true;
				((ToolStripButton)btnStack.Items[STACKHISTORY]).Checked = false;
				((ToolStripButton)btnStack.Items[STACKBOOKMARKS]).Checked = false;
				filterHost.Visible = true;

				_currentStack = STACKINDEX;

				_presenter.SetFilterListType();
			}

			lstPeople.EndUpdate();
		}

		/// <summary>
		/// Bookmarks hide the filter host and ask the presenter for the bookmark list.
		/// </summary>
		private void btnStackBookmark_Click(object sender, EventArgs e)
		{
			lstPeople.BeginUpdate();

			if (_currentStack != STACKBOOKMARKS)
			{
				toolTipList.AutoPopDelay = defaultDelay;
				((ToolStripButton)btnStack.Items[STACKINDEX]).Checked = false;
				((ToolStripButton)btnStack.Items[STACKHISTORY]).Checked = false;
				((ToolStripButton)btnStack.Items[STACKBOOKMARKS]).Checked = true;
				filterHost.Visible = false;

				_currentStack = STACKBOOKMARKS;
				_presenter.SetListType(PersonListDisplayType.Bookmark, true);
			}

			lstPeople.EndUpdate();
		}

		/// <summary>
		/// History keeps tooltips open longer with historyDelay and hides the filter host.
		/// </summary>
		private void btnStackHistory_Click(object sender, EventArgs e)
		{

			lstPeople.BeginUpdate();

			if (_currentStack != STACKHISTORY)
			{
				toolTipList.AutoPopDelay = historyDelay;
				((ToolStripButton)btnStack.Items[STACKINDEX]).Checked = false;
				((ToolStripButton)btnStack.Items[STACKHISTORY]).Checked = true;
				((ToolStripButton)btnStack.Items[STACKBOOKMARKS]).Checked = false;
				filterHost.Visible = false;

				_currentStack = STACKHISTORY;
				_presenter.SetListType(PersonListDisplayType.History, true);
			}

			lstPeople.EndUpdate();
		}

		/// <summary>
		/// Load handler, raised from base.OnLoad inside OnLoad. Restores the year-only, hints, FSID
		/// and color-coding preferences, marks the control loaded and sets up the date column
		/// without resetting widths. Width saving is enabled only afterwards, so this setup cannot
		/// overwrite the saved widths.
		/// </summary>
		private void PeopleCollectionListView_Load(object sender, EventArgs e)
		{
			_lastYearOnly = Properties.Settings.Default.PeopleIndexDataYearOnly;
			tsbYearOnly.Checked = _lastYearOnly;
			yearOnlyToolStripMenuItem.Checked = _lastYearOnly;
			tsbHints.Visible = true;
			tsbFSID.Visible = true;
			hintsToolStripMenuItem.Visible = true;
			fsidToolStripMenuItem.Visible = true;
			toolStripMenuItem5.Visible = true;
			toolStripMenuItem6.Visible = true;
			_displayHints = Properties.Settings.Default.PeopleIndexHints;
			_displayFSID = Properties.Settings.Default.PeopleIndexFSID;
			_displayColorCoding = Properties.Settings.Default.PeopleIndexColorCoding;
			CheckHintRelatedControls(_displayHints);
			CheckFSIDRelatedControls(_displayFSID);
			SetHintsIsEnabledOptions();
			SetColorCodingIsEnabledOptions();

			_isLoaded = true;
			SetupIndexColumns((DisplayedIndexData) Properties.Settings.Default.PeopleIndexData, false);
			_isSaveWidthEnabled = true;
		}

		private void btnGoHome_Click(object sender, EventArgs e)
		{
			_presenter.GotoHomePerson();
		}

		/// <summary>
		/// A click in the list clears the find text.
		/// </summary>
		private void lstPeople_MouseClick(object sender, MouseEventArgs e)
		{
			txtFind.Text = string.Empty;
		}

		/// <summary>
		/// Applies a date-column mode. The toolbar and context-menu copies of each option are
		/// checked together, the current option is disabled, and year-only is offered only for
		/// birth, marriage and death. The saved mode is overwritten last, so the checks above still
		/// see the previous mode.
		/// </summary>
		private void SetupIndexColumns(DisplayedIndexData displayedIndexData, bool resetColWidths = true)
		{
			ClearPeopleCacheData();
			lstPeople.BeginUpdate();

			tsbShowNone.Checked = noneToolStripMenuItem.Checked = displayedIndexData == DisplayedIndexData.None;

			tsbShowBirth.Checked = birthDateToolStripMenuItem.Checked = displayedIndexData == DisplayedIndexData.Birth;

			tsbShowMarriage.Checked = marriageDateToolStripMenuItem.Checked = displayedIndexData == DisplayedIndexData.Marriage;

			tsbShowDeath.Checked = deathDateToolStripMenuItem.Checked = displayedIndexData == DisplayedIndexData.Death;

			tsbLifespan.Checked = lifespanToolStripMenuItem.Checked = displayedIndexData == DisplayedIndexData.Lifespan;

			tsbShowNone.Enabled = noneToolStripMenuItem.Enabled = displayedIndexData != DisplayedIndexData.None;

			tsbShowBirth.Enabled = birthDateToolStripMenuItem.Enabled = displayedIndexData != DisplayedIndexData.Birth;

			tsbShowMarriage.Enabled = marriageDateToolStripMenuItem.Enabled = displayedIndexData != DisplayedIndexData.Marriage;

			tsbShowDeath.Enabled = deathDateToolStripMenuItem.Enabled = displayedIndexData != DisplayedIndexData.Death;

			tsbLifespan.Enabled = lifespanToolStripMenuItem.Enabled = displayedIndexData != DisplayedIndexData.Lifespan;

			tsbYearOnly.Enabled = yearOnlyToolStripMenuItem.Enabled = displayedIndexData != DisplayedIndexData.None && displayedIndexData != DisplayedIndexData.Lifespan;

			// Leaving Lifespan restores the year-only setting that Lifespan switched off.
			if (Properties.Settings.Default.PeopleIndexData == (int) DisplayedIndexData.Lifespan)
			{
				Properties.Settings.Default.PeopleIndexDataYearOnly = _lastYearOnly;
				tsbYearOnly.Checked = yearOnlyToolStripMenuItem.Checked = _lastYearOnly;
			}
			switch (displayedIndexData)
			{
				// None and Lifespan remember year-only and force it off. With year-only on, going
				// from Birth to Lifespan stores true and clears the setting, and a later switch to
				// Death restores it.
				case DisplayedIndexData.None:
					_lastYearOnly = Properties.Settings.Default.PeopleIndexDataYearOnly;
					UpdateListColumns(DisplayedIndexDataToDataLabel(displayedIndexData), 0);
					tsbYearOnly.Checked = yearOnlyToolStripMenuItem.Checked = false;
					Properties.Settings.Default.PeopleIndexDataYearOnly = false;
					Properties.Settings.Default.PeopleIndexData = (int) displayedIndexData;
					break;
				case DisplayedIndexData.Birth:
				case DisplayedIndexData.Death:
				case DisplayedIndexData.Marriage:
					// Coming from None or Lifespan, the remembered year-only value is put back.
					if (Properties.Settings.Default.PeopleIndexData == (int)DisplayedIndexData.None || Properties.Settings.Default.PeopleIndexData == (int) DisplayedIndexData.Lifespan)
						Properties.Settings.Default.PeopleIndexDataYearOnly = _lastYearOnly;
					UpdateListColumns(DisplayedIndexDataToDataLabel(displayedIndexData), GetDateWidth());
					Properties.Settings.Default.PeopleIndexData = (int) displayedIndexData;
					break;
				case DisplayedIndexData.Lifespan:
					_lastYearOnly = Properties.Settings.Default.PeopleIndexDataYearOnly;
					UpdateListColumns(DisplayedIndexDataToDataLabel(displayedIndexData), GetDateWidth());
					tsbYearOnly.Checked = yearOnlyToolStripMenuItem.Checked = false;
					Properties.Settings.Default.PeopleIndexDataYearOnly = false;
					Properties.Settings.Default.PeopleIndexData = (int) displayedIndexData;
					break;
			}

			if(resetColWidths)
				ResetColumnWidths();

			lstPeople.EndUpdate();
		}

		private void noneToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The panel is resized by the date width before the columns are rebuilt and the list
			// refreshed.
			if (colDate.Width > 0)
				ResizePanel(-colDate.Width);
			SetupIndexColumns(DisplayedIndexData.None);
			Refresh();
		}

		private void birthDateToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (colDate.Width == 0)
				ResizePanel(DateColumnWidthDefault);
			SetupIndexColumns(DisplayedIndexData.Birth);
			Refresh();
		}

		private void marriageDateToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (colDate.Width == 0)
				ResizePanel(DateColumnWidthDefault);
			SetupIndexColumns(DisplayedIndexData.Marriage);
			Refresh();
		}

		private void deathDateToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (colDate.Width == 0)
				ResizePanel(DateColumnWidthDefault);
			SetupIndexColumns(DisplayedIndexData.Death);
			Refresh();
		}

		private void lifespanToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (colDate.Width == 0)
				ResizePanel(DateColumnWidthDefault);
			SetupIndexColumns(DisplayedIndexData.Lifespan);
			Refresh();
		}

		private void yearOnlyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Remembers the old value, flips both year-only items together and saves the new value
			// before refreshing.
			_lastYearOnly = Properties.Settings.Default.PeopleIndexDataYearOnly;
			tsbYearOnly.Checked = yearOnlyToolStripMenuItem.Checked = !yearOnlyToolStripMenuItem.Checked;
			Properties.Settings.Default.PeopleIndexDataYearOnly = yearOnlyToolStripMenuItem.Checked;
			Refresh();
		}

		/// <summary>
		/// Date column header text per mode. None has an empty header, and an unknown value throws.
		/// </summary>
		private static string DisplayedIndexDataToDataLabel(DisplayedIndexData data)
		{
			switch (data)
			{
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
				default:
					throw new ArgumentOutOfRangeException(nameof(data), data, null);
			}
		}

		/// <summary>
		/// Saved date width from entry 5 of the width string. A missing, short or non-positive
		/// entry gives MinDateColumnWidth, and a non-numeric entry makes int.Parse throw.
		/// </summary>
		private int GetDateWidth()
		{
			var stringColumns = Properties.Settings.Default.PeopleCollectionListViewColumnWidths?.Split(',');

			if (stringColumns == null || stringColumns.Length <= 5)
				return MinDateColumnWidth;

			int width = int.Parse(stringColumns[5]);
			if (width <= 0)
				return MinDateColumnWidth;

			return width;
		}

		/// <summary>
		/// Enter opens the selected person's details when the list has focus and is always
		/// consumed. Delete deletes the selected person and still goes on to normal processing.
		/// Ctrl+PageUp and Ctrl+PageDown run the base handling but always report handled.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Return:
					if (lstPeople.ContainsFocus && 0 < lstPeople.SelectedIndices.Count)
						_presenter.InternalViewDetails();
					return true;

				case Keys.Delete:
					if (lstPeople.ContainsFocus  && 0 < lstPeople.SelectedIndices.Count)
						_presenter.DeletePerson();
					break;

				case Keys.Control | Keys.PageUp:
				case Keys.Control | Keys.PageDown:
					base.ProcessCmdKey(ref msg, keyData);
					return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// A double-click selects the person at once instead of waiting for the debounce.
		/// </summary>
		private void lstPeople_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (lstPeople.SelectedIndices.Count == 0)
				return;

			_selectedIndex = lstPeople.SelectedIndices[0];
			_presenter.SelectPerson(GetPersonIndex(_selectedIndex));
		}

		/// <summary>
		/// Owner-draws recently used entries as the name plus the lifespan in brackets when there
		/// is one, using highlight text for the selected entry.
		/// </summary>
		private void txtFind_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (txtFind.Items[e.Index] is IPerson person)
			{
				string text = person.ToString();
				string lifespan = person.ToString("ls");

				if (!string.IsNullOrEmpty(lifespan))
					text += $" ({lifespan})";

				Brush brush = (e.State & DrawItemState.Selected) > 0 ? SystemBrushes.HighlightText : SystemBrushes.ControlText;
				e.DrawBackground();
				e.Graphics.DrawString(text, txtFind.Font, brush, e.Bounds);
			}

			e.DrawFocusRectangle();
		}

		private void tsbOptions_Click(object sender, EventArgs e)
		{
			LaunchOptionsDialog();
		}

		/// <summary>
		/// Seeds the dialog from the name settings. The presenter is told only when the user
		/// confirms and a value changed.
		/// </summary>
		internal void LaunchOptionsDialog()
		{
			using (var opt = new NameOptionsDialog())
			{
				opt.UseAKA = Settings.Default.NameOptionsUseAKA;
				opt.UseAKAAdditionalEntry = Settings.Default.NameOptionsUseAKAAdditionalEntry;
				opt.UseMarriedName = Settings.Default.NameOptionsUseMarriedName;
				opt.UseTitles = Settings.Default.NameOptionsUseTitle;
				opt.InnitializeDialog();

				if (opt.ShowDialog() == DialogResult.OK && opt.ValueChanged)
				{
					_presenter.SetNameOptions(opt.UseAKA, opt.UseAKAAdditionalEntry, opt.UseMarriedName, opt.UseTitles);
				}
			}
		}

		private void txtFind_MouseWheel(object sender, MouseEventArgs e)
		{
			((HandledMouseEventArgs)e).Handled = true;
		}

		/// <summary>
		/// Called directly wherever the list size changes, so cached rows are dropped each time.
		/// </summary>
		private void lstPeople_VirtualListSizeChanged(object sender, EventArgs e)
		{
			ClearPeopleCacheData();
		}

		private void UnsubsribeFromHintService(HintListView hintListView)
		{
			if (hintListView?.HintService != null)
				hintListView.HintService.IsEnabledChanged -= HintService_IsEnabledChanged;
		}
		
		private void SubsribeToHintService(HintListView hintListView)
		{
			if (hintListView?.HintService != null)
				hintListView.HintService.IsEnabledChanged += HintService_IsEnabledChanged;
		}

		/// <summary>
		/// Repaints when ShowStickyNotes changes, but only while the hints option is checked.
		/// Notifications from another thread are marshalled with Invoke.
		/// </summary>
		private void OnMySettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals(nameof(Settings.Default.ShowStickyNotes)))
			{
				var show = Settings.Default.ShowStickyNotes;
				if (InvokeRequired) { Invoke(new Action(() =>
				{
					if (tsbHints.Checked)
						lstPeople.Invalidate();
				})); return; }
				if (tsbHints.Checked) lstPeople.Invalidate();
			}
		}
		/// <summary>
		/// Lets the list release each cached item, replaces the dictionary and unpins the visible
		/// rows; the next draw regenerates everything.
		/// </summary>
		private void ClearPeopleCacheData()
		{
			lock (_listViewItemCacheLocker)
			{
				foreach (var keyValuePair in _listViewItemCache)
				{
					lstPeople.OnListViewItemRemoved(keyValuePair.Value);
				}
				_listViewItemCache = new WeakRefDictionary<int, ListViewItem>();
			}
			lock (_blockedCacheLocker)
			{
				_blockedCache = null;
			}
		}

		/// <summary>
		/// Looks up the person's index and drops the cache entry at that index. When the pinned
		/// array has a slot at that index, the item is regenerated there.
		/// </summary>
		private void ClearPeopleCacheData(PersonID personId)
		{
			var removeIndex = _presenter.GetPersonIndex(personId);
			lock (_listViewItemCacheLocker)
				_listViewItemCache.Remove(removeIndex);
			lock (_blockedCacheLocker)
			{
				if (_blockedCache != null && _blockedCache.Length > removeIndex && removeIndex >= 0)
					_blockedCache[removeIndex] = GetOrGenerateListViewItem(removeIndex);
			}
		}

		/// <summary>
		/// A change in the hint service reapplies the hints option, clears the cache and repaints,
		/// always on the UI thread.
		/// </summary>
		private void HintService_IsEnabledChanged(object sender, HintProvider e)
		{
			if (InvokeRequired) { Invoke(new Action(() =>
			{
				SetHintsIsEnabledOptions();
				ClearPeopleCacheData();
				lstPeople.Invalidate();
			})); return; }
			SetHintsIsEnabledOptions();
			ClearPeopleCacheData();
			lstPeople.Invalidate();
		}

		/// <summary>
		/// Reapplies the hints preference only when the list and its hint service exist.
		/// </summary>
		private void SetHintsIsEnabledOptions()
		{
			var hlv = lstPeople;
			if (hlv != null)
			{
				if (hlv.HintService != null)
					ChangeDisplayHints(_displayHints);
			}
		}

		/// <summary>
		/// Color toggles are enabled only when the presenter has a color group. The column shows
		/// when the preference is on and the toggle is enabled; the preference itself is left
		/// unchanged.
		/// </summary>
		private void SetColorCodingIsEnabledOptions()
		{
			if (_presenter.IsAnyColorGroup())
			{
				tsbColorCoding.Enabled = true;
				colorCodingToolStripMenuItem.Enabled = true;
			}
			else
			{
				tsbColorCoding.Enabled = false;
				colorCodingToolStripMenuItem.Enabled = false;
			}
			ChangeDisplayColorCoding(_displayColorCoding && tsbColorCoding.Enabled);
		}

		/// <summary>
		/// The toolbar and menu items share this handler and are checked together, so the menu
		/// item's state stands for both.
		/// </summary>
		private void tsbHints_Click(object sender, EventArgs e)
		{
			ToggleHints(!hintsToolStripMenuItem.Checked);
		}

		private void tsbFSID_Click(object sender, EventArgs e)
		{
			ToggleFSID(!fsidToolStripMenuItem.Checked);
		}

		private void tsbColorCoding_Click(object sender, EventArgs e)
		{
			ToggleColorCoding(!colorCodingToolStripMenuItem.Checked);
		}

		/// <summary>
		/// Switching a column on widens the panel by the column's default width, and switching it
		/// off narrows the panel by the column's current width. The preference is then saved and
		/// the columns rebuilt.
		/// </summary>
		private void ToggleFSID(bool enable)
		{
			ResizePanel(enable ? FSIDColumnWidthDefault : -colFSID.Width);
			Properties.Settings.Default.PeopleIndexFSID = enable;
			_displayFSID = enable;
			ChangeDisplayFSID(enable);
		}

		private void ToggleHints(bool enable)
		{
			ResizePanel(enable ? HintsColumnWidthDefault : -colHints.Width);
			Properties.Settings.Default.PeopleIndexHints = enable;
			_displayHints = enable;
			ChangeDisplayHints(enable);
		}

		private void ToggleColorCoding(bool enable)
		{
			ResizePanel(enable ? ColorCodingColumWidthDefault : -colColor.Width);
			Properties.Settings.Default.PeopleIndexColorCoding = enable;
			_displayColorCoding = enable;
			ChangeDisplayColorCoding(enable);
		}

		/// <summary>
		/// Moves the splitter of the SplitContainerEx three parents up, never leaving it below 100:
		/// at distance 130, a change of -50 becomes -30. Without that container nothing moves.
		/// </summary>
		private void ResizePanel(int deltaWidth)
		{
			if (Parent?.Parent?.Parent is SplitContainerEx splitContainer)
			{
				if (splitContainer.SplitterDistance + deltaWidth < 100)
					deltaWidth = 100 - splitContainer.SplitterDistance;
				splitContainer.MoveSplitter(deltaWidth);
			}
		}

		/// <summary>
		/// Syncs both checkable items and rebuilds columns and headers with widths reset.
		/// </summary>
		private void ChangeDisplayFSID(bool isEnabled)
		{
			CheckFSIDRelatedControls(isEnabled);
			RefreshGroupHeaders(true);
		}

		private void ChangeDisplayHints(bool isEnabled)
		{
			CheckHintRelatedControls(isEnabled);
			RefreshGroupHeaders(true);
		}

		private void ChangeDisplayColorCoding(bool isEnabled)
		{
			CheckColorCodingRelatedControls(isEnabled);
			RefreshGroupHeaders(true);
		}

		private void CheckColorCodingRelatedControls(bool check)
		{
			tsbColorCoding.Checked = check;
			colorCodingToolStripMenuItem.Checked = check;
		}

		private void CheckHintRelatedControls(bool check)
		{
			tsbHints.Checked = check;
			hintsToolStripMenuItem.Checked = check;
		}

		private void CheckFSIDRelatedControls(bool check)
		{
			tsbFSID.Checked = check;
			fsidToolStripMenuItem.Checked = check;
		}

		/// <summary>
		/// True while the control is not disposed and has a window handle.
		/// </summary>
		public bool IsViewHandleExists => !IsDisposed && IsHandleCreated;

		/// <summary>
		/// Runs an action on the UI thread, synchronously in both cases. Returns false without
		/// running it when there is no live handle.
		/// </summary>
		public bool Invoke(Action action)
		{
			if (!IsViewHandleExists)
				return false;
			if (InvokeRequired)
				base.Invoke(action);
			else
				action.Invoke();
			return true;
		}

		/// <summary>
		/// The event broker delivers this on the UI thread. It reacts only when the flag value
		/// equals HideTagPrivateData, re-reading the file's privatized flag and repainting.
		/// </summary>
		[EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
		public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> e)
		{
			if (e.Data == ProgramSettingsInfoChanged.SettingsChanged.HideTagPrivateData)
			{
				lstPeople.IsPrivatized = IsFilePrivatized();
				lstPeople.Invalidate();
			}
		}

		/// <summary>
		/// False when the data service is not a DataManager or has no settings.
		/// </summary>
		private bool IsFilePrivatized()
		{
			return (_presenter.WorkItem.RootWorkItem.Services.Get<IDataService>() as FTM.Data.DataManager)?.Settings?.FilePrivitized ?? false;
		}
		public bool IsEnlarged
		{
			get => panelIndex.IsEnlarged;
			set => panelIndex.IsEnlarged = value;
		}

		/// <summary>
		/// Before enlarging (e true), snapshots the affected controls' positions, sizes, margins
		/// and own fonts, the list's column widths and header texts, and the table panel's height
		/// and font. The restore in PanelIndex_Enlarged reads this snapshot, so an earlier call
		/// with e true must have taken it. The sort combo and filter panel are undocked so they can
		/// be placed by hand.
		/// </summary>
		private void PanelIndex_BeforeEnlarging(object sender, bool e)
		{
			cbxSort.Dock = DockStyle.None;
			panelFilter.Dock = DockStyle.None;
			if (e)
			{
				if (_ctrlOriginalData == null)
					_ctrlOriginalData = new Dictionary<Control, (int Top, int Height, Padding? Margin, Font Font, object additionalData)>();
				// An own font is cloned here and so is owned; an inherited font is only referenced
				// and never disposed.
				var ownFont = tableLayoutPanel1.GetOwnFont();
				if (ownFont != null)
				{
					_originalTableLayoutPanel1Font = (Font) ownFont.Clone();
					_originalTableLayoutPanel1FontCloned = true;
				}
				else
					_originalTableLayoutPanel1Font = tableLayoutPanel1.Font;
				_ctrlOriginalData[label2] = (label2.Top, label2.Height, label2.Margin, label2.GetOwnFont()?.Clone() as Font, null);
				_ctrlOriginalData[txtFind] = (txtFind.Top, txtFind.Height, txtFind.Margin, txtFind.GetOwnFont()?.Clone() as Font, null);
				_ctrlOriginalData[label1] = (label1.Top, label1.Height, label1.Margin, label1.GetOwnFont()?.Clone() as Font, null);
				_ctrlOriginalData[cbxSort] = (cbxSort.Top, cbxSort.Height, cbxSort.Margin, cbxSort.GetOwnFont()?.Clone() as Font, null);
				_ctrlOriginalData[lstPeople] = (lstPeople.Top, lstPeople.Height, lstPeople.Margin, lstPeople.GetOwnFont()?.Clone() as Font, lstPeople.Columns.Cast<ColumnHeader>().Aggregate(new List<(int, string)>(), (orderedLstWidth, column) => { orderedLstWidth.Add((column.Width, column.Text)); return orderedLstWidth; }));
				_ctrlOriginalData[filterHost] = (filterHost.Top, filterHost.Height, null, filterHost.GetOwnFont()?.Clone() as Font, null);
				_ctrlOriginalData[tableLayoutPanel1] = (tableLayoutPanel1.Top, tableLayoutPanel1.Height, null, tableLayoutPanel1.GetOwnFont()?.Clone() as Font, tableLayoutPanel1.Height);
				_ctrlOriginalData[this] = (Top, Height, label2.Margin, this.GetOwnFont()?.Clone() as Font, null);
				_ctrlOriginalData[panelFilter] = (panelFilter.Top, panelFilter.Height, null, null, null);
				_ctrlOriginalData[btnStack] = (btnStack.Top, btnStack.Height, null, btnStack.GetOwnFont()?.Clone() as Font, null);
				_ctrlOriginalData[btnFindPrev] = (btnFindPrev.Top, btnFindPrev.Height, btnFindPrev.Margin, btnStack.GetOwnFont()?.Clone() as Font, null);
				_ctrlOriginalData[btnFindNext] = (btnFindNext.Top, btnFindNext.Height, btnFindNext.Margin, btnStack.GetOwnFont()?.Clone() as Font, null);
				_ctrlOriginalData[toolStrip] = (toolStrip.Top, toolStrip.Height, toolStrip.Margin, toolStrip.GetOwnFont()?.Clone() as Font, null);
				_ctrlOriginalData[labelListBorderTop] = (labelListBorderTop.Top, labelListBorderTop.Height, null, null, null);
				_ctrlOriginalData[labelListBorderBottom] = (labelListBorderBottom.Top, labelListBorderBottom.Height, null, null, null);

				tsbHome.Image = GlobalResources.Home;
				tsbOptions.Image = GlobalResources.itemOptions;
				tsbColumns.Image = GlobalResources.ShowColumns;
				_filtersControlFontFamily = _filtersControl.FontFamily;
				_filtersControlFontSize = _filtersControl.FontSize;
			}
		}

		/// <summary>
		/// Enlarging rescales the search rows by the growth of one text row, sets the filter
		/// control's scale to 2 and resizes the list to fill the panel below. Restoring puts back
		/// every snapshot value. Layout is suspended throughout, the presenter is told afterwards,
		/// and an enlarged list spreads its columns over the full width.
		/// </summary>
		private void PanelIndex_Enlarged(object sender, bool e)
		{
			SuspendLayout();
			tableLayoutPanel1.Location = new Point(tableLayoutPanel1.Location.X, panelIndex.CaptionHeight + 1);
			lstPeople.IsEnlarged = e;
			if (e)
			{
				Font = panelIndex.Font.Clone() as Font;
				// With original text 15 pixels high and the panel font 30, the increase is 15 and
				// the factor 2, so a margin of 3 becomes 6 and the table grows by 45.
				var (heightIncrease, factor) = CalculateOneRowIncreasingHeight();
				toolStrip.Height = panelIndex.CaptionHeight - 1;
				label1.Font = panelIndex.Font.Clone() as Font;
				label1.Margin = AdjustByFactor(label1.Margin, factor);
				cbxSort.Margin = AdjustByFactor(cbxSort.Margin, factor);
				label2.Font = panelIndex.Font.Clone() as Font;
				label2.Margin = AdjustByFactor(label2.Margin, factor);
				txtFind.Margin = AdjustByFactor(txtFind.Margin, factor);
				btnFindPrev.Width = txtFind.Height;
				btnFindPrev.Height = txtFind.Height;
				btnFindPrev.Margin = AdjustByFactor(btnFindPrev.Margin, factor);
				btnFindNext.Width = txtFind.Height;
				btnFindNext.Height = txtFind.Height;
				btnFindNext.Margin = AdjustByFactor(btnFindNext.Margin, factor);
				btnFindNext.Margin = new Padding(txtFind.Margin.Left, btnFindNext.Margin.Top, txtFind.Margin.Right, btnFindNext.Margin.Bottom);
				tableLayoutPanel1.Height += heightIncrease * 3;
				var font = new Font(btnStack.Font, FontStyle.Bold);
				foreach(var item in btnStack.Items)
					((ToolStripItem)item).Font = font;
				// One and a half row increases, rounded up: 15 gives 23.
				btnStack.Height += (int)Math.Ceiling(heightIncrease*1.5);
				_filtersControl.SetScale(2, 2);
				panelFilter.Height += heightIncrease * 3 + 6;
				filterHost.Height = panelFilter.Height;
				panelFilter.Top -= heightIncrease * 5 - 2;
				// Height left for the list: the panel height minus the caption, table, filter,
				// stack and both borders, plus 4.
				int topCoordinate = tableLayoutPanel1.Height + panelFilter.Height + btnStack.Height + panelIndex.CaptionHeight + labelListBorderTop.Height + labelListBorderBottom.Height - 4;
				var listBoundsCoordinateY = tableLayoutPanel1.Location.Y + tableLayoutPanel1.Size.Height;
				labelListBorderTop.Top = listBoundsCoordinateY;
				listBoundsCoordinateY += labelListBorderTop.Height;
				lstPeople.Bounds = new Rectangle(new Point(lstPeople.Location.X, listBoundsCoordinateY), new Size(lstPeople.Width, panelIndex.Height - topCoordinate));
				labelListBorderBottom.Top = lstPeople.Top + lstPeople.Height;
				tsbOptions.Image = GlobalResources.itemOptions_middle;
				tsbColumns.Image = GlobalResources.ShowColumns_middle;
			}
			else
			{
				tsbOptions.Image = GlobalResources.itemOptions;
				tsbColumns.Image = GlobalResources.ShowColumns;
				// The control was resized while enlarged. The saved list height and the saved tops
				// of the bottom border and filter panel move by the same difference, and the new
				// height becomes the saved one.
				if (Height != _ctrlOriginalData[this].Height)
				{
					int increasedHeight = Height - _ctrlOriginalData[this].Height;
					var tupleOfThis = _ctrlOriginalData[this];
					tupleOfThis.Height = Height;
					_ctrlOriginalData[this] = tupleOfThis;
					var tupleofListPeople = _ctrlOriginalData[lstPeople];
					tupleofListPeople.Height += increasedHeight;
					_ctrlOriginalData[lstPeople] = tupleofListPeople;
					var tupleofLabelListBorderBottom = _ctrlOriginalData[labelListBorderBottom];
					tupleofLabelListBorderBottom.Top += increasedHeight;
					_ctrlOriginalData[labelListBorderBottom] = tupleofLabelListBorderBottom;
					var tupleofPanelFilter = _ctrlOriginalData[panelFilter];
					tupleofPanelFilter.Top += increasedHeight;
					_ctrlOriginalData[panelFilter] = tupleofPanelFilter;
				}
				foreach (var pair in _ctrlOriginalData)
				{
					var control = pair.Key;
					var (top, height, margin, font, _) = pair.Value;
					control.Top = top;
					control.Height = height;
					control.Font = font;
					if (margin != null)
						control.Margin = margin.Value;
				}
				Font = _ctrlOriginalData[this].Font;
				tableLayoutPanel1.Height = (int)_ctrlOriginalData[tableLayoutPanel1].additionalData;
				var boldFont = new Font(btnStack.Font, FontStyle.Bold);
				foreach (var item in btnStack.Items)
					((ToolStripItem)item).Font = boldFont;
				_filtersControl.SetScale(1, 1);
				filterHost.Height = panelFilter.Height;
				RestorePeopleListColumnsWidth();
				_ctrlOriginalData.Clear();
				// Only a cloned font is disposed; an inherited one is not owned here.
				if (_originalTableLayoutPanel1FontCloned)
					_originalTableLayoutPanel1Font?.Dispose();
				_originalTableLayoutPanel1Font = null;
				_originalTableLayoutPanel1FontCloned = false;
			}
			cbxSort.Dock = DockStyle.Fill;
			ResumeLayout();
			_presenter.OnEnlarged(e);
			if (e)
				lstPeople.FillColumnsEntireSpaceProportionally();
		}

		/// <summary>
		/// Restores the saved widths only when the list still shows the same columns in the same
		/// order, compared by header text; otherwise widths are recomputed.
		/// </summary>
		private void RestorePeopleListColumnsWidth()
		{
			var orderLstWidth = _ctrlOriginalData[lstPeople].additionalData as List<(int, string)>;
			if (orderLstWidth.Select(item => item.Item2).SequenceEqual(lstPeople.Columns.Cast<ColumnHeader>().Select(column => column.Text)))
			{
				for (int i = 0; i < orderLstWidth.Count; i++)
				{
					lstPeople.Columns[i].Width = orderLstWidth[i].Item1;
				}
			}
			else
				ResetColumnWidths();
		}

		/// <summary>
		/// Measures the same sample string in the current font and in the snapshot font. The first
		/// value is the pixel height difference and the second the ratio of the two heights.
		/// </summary>
		private (int HeightFactor, double WidthFactor) CalculateOneRowIncreasingHeight()
		{
			var size = TextRenderer.MeasureText("Hello, World g!", FindFont(tableLayoutPanel1));
			var originSize = TextRenderer.MeasureText("Hello, World g!", _originalTableLayoutPanel1Font);
			return ((size.Height - originSize.Height), ((double)size.Height / originSize.Height));
		}

		/// <summary>
		/// Starts from this control's Font and walks up the parents only while no font has been
		/// found.
		/// </summary>
		private Font FindFont(Control ctrl)
		{
			Font font = Font;
			for (Control parent = Parent; parent != null && font == null; parent = parent.Parent)
				font = parent.Font;
			return font;
		}

		/// <summary>
		/// Scales each side by the factor and rounds up: 3 at 1.5 gives 5.
		/// </summary>
		private Padding AdjustByFactor(Padding padding, double factor)
		{
			return new Padding((int)Math.Ceiling(padding.Left * factor), (int)Math.Ceiling(padding.Top * factor), (int)Math.Ceiling(padding.Right * factor), (int)Math.Ceiling(padding.Bottom * factor));
		}

		/// <summary>
		/// While enlarged, puts the pre-enlarge column widths back on the list, or recomputes them
		/// when the columns differ.
		/// </summary>
		public void StoreNonEnlargedState()
		{
			if (IsEnlarged)
			{
				RestorePeopleListColumnsWidth();
			}
		}

		#region Contorls Init

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Virtual-mode person list; the row builders use its column index properties to decide
		/// which subitems to add.
		/// </summary>
		private FTM.UI.Common.PersonListView lstPeople;
		private System.Windows.Forms.ComboBox cbxSort;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.Button btnFindNext;
		private System.Windows.Forms.Button btnFindPrev;
		private System.Windows.Forms.ImageList imgPeopleCollectionListView;
		/// <summary>
		/// Its first three items are the index, bookmark and history buttons, addressed by position
		/// throughout.
		/// </summary>
		private PeopleCollectionStackView btnStack;
		private ContextMenuStrip contextPersonMenu;
		private ToolStripMenuItem menuSetHomePerson;
		private ToolStripMenuItem menuAddBookmark;
		private ToolStripMenuItem menuDeletePerson;
		private ToolStripMenuItem menuDeleteBookmark;
		private ToolStripSeparator toolStripSeparator1;
		public CaptionPanel panelIndex;
		private ToolTip toolTipList;
		private ToolStripMenuItem additionalIndexDataToolStripMenuItem;
		private ToolStripMenuItem noneToolStripMenuItem;
		private ToolStripMenuItem birthDateToolStripMenuItem;
		private ToolStripMenuItem marriageDateToolStripMenuItem;
		private ToolStripMenuItem deathDateToolStripMenuItem;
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
		private WaitControl waitControl;
		/// <summary>
		/// Editable find box whose drop-down holds recently used people.
		/// </summary>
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
		private ToolStripMenuItem exportBranchToolStripMenuItem;
		private ImageList imgFamilySearchStatus;
		private System.Windows.Forms.Integration.ElementHost filterHost;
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
		private ColumnHeader colColor;
		private ImageList bigImgPeopleCollectionListView;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PeopleCollectionListView));
			this.imgPeopleCollectionListView = new System.Windows.Forms.ImageList(this.components);
			this.contextPersonMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.editPersonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewDetailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDeletePerson = new System.Windows.Forms.ToolStripMenuItem();
			this.menuSetHomePerson = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.menuAddBookmark = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDeleteBookmark = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.exportBranchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.additionalIndexDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.noneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.birthDateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.marriageDateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deathDateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lifespanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.colorCodingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.hintsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fsidToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
			this.yearOnlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolTipList = new System.Windows.Forms.ToolTip(this.components);
			this.btnFindPrev = new System.Windows.Forms.Button();
			this.btnFindNext = new System.Windows.Forms.Button();
			this.imgFamilySearchStatus = new System.Windows.Forms.ImageList(this.components);
			this.panelIndex = new FTM.Shared.Controls.CaptionPanel();
			this.panelFilter = new System.Windows.Forms.Panel();
			this.filterHost = new System.Windows.Forms.Integration.ElementHost();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.label2 = new System.Windows.Forms.Label();
			this.txtFind = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbxSort = new System.Windows.Forms.ComboBox();
			this.labelListBorderTop = new System.Windows.Forms.Label();
			this.labelListBorderBottom = new System.Windows.Forms.Label();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.tsbHome = new System.Windows.Forms.ToolStripButton();
			this.tsbOptions = new System.Windows.Forms.ToolStripButton();
			this.tsbColumns = new System.Windows.Forms.ToolStripDropDownButton();
			this.tsbShowNone = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbShowBirth = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbShowMarriage = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbShowDeath = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbLifespan = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbColorCoding = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbHints = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbFSID = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbYearOnly = new System.Windows.Forms.ToolStripMenuItem();
			this.bigImgPeopleCollectionListView = new System.Windows.Forms.ImageList(this.components);
			this.lstPeople = new FTM.UI.Common.PersonListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colColor = new System.Windows.Forms.ColumnHeader();
			this.colHints = new System.Windows.Forms.ColumnHeader();
			this.colFSID = new System.Windows.Forms.ColumnHeader();
			this.colDate = new System.Windows.Forms.ColumnHeader();
			this.waitControl = new FTM.Shared.Controls.WaitControl();
			this.btnStack = new FTM.UI.Common.PeopleCollection.PeopleCollectionStackView();
			this.contextPersonMenu.SuspendLayout();
			this.panelIndex.SuspendLayout();
			this.panelFilter.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// imgPeopleCollectionListView
			// 
			this.imgPeopleCollectionListView.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this.imgPeopleCollectionListView, "imgPeopleCollectionListView");
			this.imgPeopleCollectionListView.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// contextPersonMenu
			// 
			this.contextPersonMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editPersonToolStripMenuItem,
            this.viewDetailsToolStripMenuItem,
            this.menuDeletePerson,
            this.menuSetHomePerson,
            this.toolStripMenuItem2,
            this.menuAddBookmark,
            this.menuDeleteBookmark,
            this.toolStripMenuItem4,
            this.exportBranchToolStripMenuItem,
            this.toolStripSeparator1,
            this.additionalIndexDataToolStripMenuItem});
			this.contextPersonMenu.Name = "contextMenuStrip1";
			resources.ApplyResources(this.contextPersonMenu, "contextPersonMenu");
			// 
			// editPersonToolStripMenuItem
			// 
			this.editPersonToolStripMenuItem.Name = "editPersonToolStripMenuItem";
			resources.ApplyResources(this.editPersonToolStripMenuItem, "editPersonToolStripMenuItem");
			// 
			// viewDetailsToolStripMenuItem
			// 
			this.viewDetailsToolStripMenuItem.Name = "viewDetailsToolStripMenuItem";
			resources.ApplyResources(this.viewDetailsToolStripMenuItem, "viewDetailsToolStripMenuItem");
			// 
			// menuDeletePerson
			// 
			this.menuDeletePerson.Name = "menuDeletePerson";
			resources.ApplyResources(this.menuDeletePerson, "menuDeletePerson");
			// 
			// menuSetHomePerson
			// 
			resources.ApplyResources(this.menuSetHomePerson, "menuSetHomePerson");
			this.menuSetHomePerson.Name = "menuSetHomePerson";
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// menuAddBookmark
			// 
			this.menuAddBookmark.Name = "menuAddBookmark";
			resources.ApplyResources(this.menuAddBookmark, "menuAddBookmark");
			// 
			// menuDeleteBookmark
			// 
			resources.ApplyResources(this.menuDeleteBookmark, "menuDeleteBookmark");
			this.menuDeleteBookmark.Name = "menuDeleteBookmark";
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
			// 
			// exportBranchToolStripMenuItem
			// 
			this.exportBranchToolStripMenuItem.Name = "exportBranchToolStripMenuItem";
			resources.ApplyResources(this.exportBranchToolStripMenuItem, "exportBranchToolStripMenuItem");
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// additionalIndexDataToolStripMenuItem
			// 
			this.additionalIndexDataToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.noneToolStripMenuItem,
            this.birthDateToolStripMenuItem,
            this.marriageDateToolStripMenuItem,
            this.deathDateToolStripMenuItem,
            this.lifespanToolStripMenuItem,
            this.toolStripMenuItem3,
            this.colorCodingToolStripMenuItem,
            this.hintsToolStripMenuItem,
            this.fsidToolStripMenuItem,
            this.toolStripMenuItem6,
            this.yearOnlyToolStripMenuItem});
			this.additionalIndexDataToolStripMenuItem.Name = "additionalIndexDataToolStripMenuItem";
			resources.ApplyResources(this.additionalIndexDataToolStripMenuItem, "additionalIndexDataToolStripMenuItem");
			// 
			// noneToolStripMenuItem
			// 
			this.noneToolStripMenuItem.Checked = true;
			this.noneToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.noneToolStripMenuItem.Name = "noneToolStripMenuItem";
			resources.ApplyResources(this.noneToolStripMenuItem, "noneToolStripMenuItem");
			this.noneToolStripMenuItem.Click += new System.EventHandler(this.noneToolStripMenuItem_Click);
			// 
			// birthDateToolStripMenuItem
			// 
			this.birthDateToolStripMenuItem.Name = "birthDateToolStripMenuItem";
			resources.ApplyResources(this.birthDateToolStripMenuItem, "birthDateToolStripMenuItem");
			this.birthDateToolStripMenuItem.Click += new System.EventHandler(this.birthDateToolStripMenuItem_Click);
			// 
			// marriageDateToolStripMenuItem
			// 
			this.marriageDateToolStripMenuItem.Name = "marriageDateToolStripMenuItem";
			resources.ApplyResources(this.marriageDateToolStripMenuItem, "marriageDateToolStripMenuItem");
			this.marriageDateToolStripMenuItem.Click += new System.EventHandler(this.marriageDateToolStripMenuItem_Click);
			// 
			// deathDateToolStripMenuItem
			// 
			this.deathDateToolStripMenuItem.Name = "deathDateToolStripMenuItem";
			resources.ApplyResources(this.deathDateToolStripMenuItem, "deathDateToolStripMenuItem");
			this.deathDateToolStripMenuItem.Click += new System.EventHandler(this.deathDateToolStripMenuItem_Click);
			// 
			// lifespanToolStripMenuItem
			// 
			this.lifespanToolStripMenuItem.Name = "lifespanToolStripMenuItem";
			resources.ApplyResources(this.lifespanToolStripMenuItem, "lifespanToolStripMenuItem");
			this.lifespanToolStripMenuItem.Click += new System.EventHandler(this.lifespanToolStripMenuItem_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			// 
			// colorCodingToolStripMenuItem
			// 
			this.colorCodingToolStripMenuItem.Name = "colorCodingToolStripMenuItem";
			resources.ApplyResources(this.colorCodingToolStripMenuItem, "colorCodingToolStripMenuItem");
			this.colorCodingToolStripMenuItem.Click += new System.EventHandler(this.tsbColorCoding_Click);
			// 
			// hintsToolStripMenuItem
			// 
			this.hintsToolStripMenuItem.Name = "hintsToolStripMenuItem";
			resources.ApplyResources(this.hintsToolStripMenuItem, "hintsToolStripMenuItem");
			this.hintsToolStripMenuItem.Click += new System.EventHandler(this.tsbHints_Click);
			// 
			// fsidToolStripMenuItem
			// 
			this.fsidToolStripMenuItem.Name = "fsidToolStripMenuItem";
			resources.ApplyResources(this.fsidToolStripMenuItem, "fsidToolStripMenuItem");
			this.fsidToolStripMenuItem.Click += new System.EventHandler(this.tsbFSID_Click);
			// 
			// toolStripMenuItem6
			// 
			this.toolStripMenuItem6.Name = "toolStripMenuItem6";
			resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
			// 
			// yearOnlyToolStripMenuItem
			// 
			this.yearOnlyToolStripMenuItem.Name = "yearOnlyToolStripMenuItem";
			resources.ApplyResources(this.yearOnlyToolStripMenuItem, "yearOnlyToolStripMenuItem");
			this.yearOnlyToolStripMenuItem.Click += new System.EventHandler(this.yearOnlyToolStripMenuItem_Click);
			// 
			// btnFindPrev
			// 
			resources.ApplyResources(this.btnFindPrev, "btnFindPrev");
			this.btnFindPrev.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(157)))), ((int)(((byte)(185)))));
			this.btnFindPrev.Name = "btnFindPrev";
			this.toolTipList.SetToolTip(this.btnFindPrev, resources.GetString("btnFindPrev.ToolTip"));
			this.btnFindPrev.UseVisualStyleBackColor = true;
			this.btnFindPrev.Click += new System.EventHandler(this.btnFindPrev_Click);
			// 
			// btnFindNext
			// 
			resources.ApplyResources(this.btnFindNext, "btnFindNext");
			this.btnFindNext.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(157)))), ((int)(((byte)(185)))));
			this.btnFindNext.Name = "btnFindNext";
			this.toolTipList.SetToolTip(this.btnFindNext, resources.GetString("btnFindNext.ToolTip"));
			this.btnFindNext.UseVisualStyleBackColor = true;
			this.btnFindNext.Click += new System.EventHandler(this.btnFindNext_Click);
			// 
			// imgFamilySearchStatus
			// 
			this.imgFamilySearchStatus.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			resources.ApplyResources(this.imgFamilySearchStatus, "imgFamilySearchStatus");
			this.imgFamilySearchStatus.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panelIndex
			// 
			this.panelIndex.AnimationEnabled = true;
			this.panelIndex.AnimationHeightStep = 30;
			this.panelIndex.AnimationInterval = 10;
			this.panelIndex.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
			this.panelIndex.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
			this.panelIndex.BorderRoundedBottom = false;
			this.panelIndex.BorderRoundedTop = true;
			this.panelIndex.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelIndex.CaptionFont = null;
			this.panelIndex.CaptionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(64)))), ((int)(((byte)(96)))));
			this.panelIndex.CaptionGradientBegin = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
			this.panelIndex.CaptionGradientEnd = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(116)))), ((int)(((byte)(160)))));
			this.panelIndex.CaptionGradientPaint = false;
			this.panelIndex.CaptionHeight = 27;
			resources.ApplyResources(this.panelIndex, "panelIndex");
			this.panelIndex.CaptionTextWidth = -1;
			this.panelIndex.CaptionVisible = true;
			this.panelIndex.Controls.Add(this.panelFilter);
			this.panelIndex.Controls.Add(this.tableLayoutPanel1);
			this.panelIndex.Controls.Add(this.labelListBorderTop);
			this.panelIndex.Controls.Add(this.labelListBorderBottom);
			this.panelIndex.Controls.Add(this.toolStrip);
			this.panelIndex.Controls.Add(this.lstPeople);
			this.panelIndex.Controls.Add(this.waitControl);
			this.panelIndex.Controls.Add(this.btnStack);
			this.panelIndex.Exapandable = false;
			this.panelIndex.ExpanderShiftX = -10;
			this.panelIndex.ExpanderShiftY = 4;
			this.panelIndex.ExpanderVisibility = false;
			this.panelIndex.FixResize = false;
			this.panelIndex.IsEnlarged = false;
			this.panelIndex.IsEnlargerEnabled = false;
			this.panelIndex.IsExpanded = true;
			this.panelIndex.Name = "panelIndex";
			this.panelIndex.PanelGradientPaint = false;
			// 
			// panelFilter
			// 
			resources.ApplyResources(this.panelFilter, "panelFilter");
			this.panelFilter.Controls.Add(this.filterHost);
			this.panelFilter.Name = "panelFilter";
			// 
			// filterHost
			// 
			this.filterHost.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.filterHost, "filterHost");
			this.filterHost.Name = "filterHost";
			this.filterHost.Child = null;
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.txtFind, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.cbxSort, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnFindPrev, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.btnFindNext, 3, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// txtFind
			// 
			resources.ApplyResources(this.txtFind, "txtFind");
			this.txtFind.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.txtFind.DropDownWidth = 300;
			this.txtFind.FormattingEnabled = true;
			this.txtFind.Name = "txtFind";
			this.txtFind.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.txtFind_DrawItem);
			this.txtFind.SelectedIndexChanged += new System.EventHandler(this.txtFind_SelectedIndexChanged);
			this.txtFind.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFind_KeyDown);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cbxSort
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.cbxSort, 3);
			resources.ApplyResources(this.cbxSort, "cbxSort");
			this.cbxSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxSort.FormattingEnabled = true;
			this.cbxSort.Items.AddRange(new object[] {
            resources.GetString("cbxSort.Items"),
            resources.GetString("cbxSort.Items1"),
            resources.GetString("cbxSort.Items2"),
            resources.GetString("cbxSort.Items3"),
            resources.GetString("cbxSort.Items4"),
            resources.GetString("cbxSort.Items5")});
			this.cbxSort.Name = "cbxSort";
			this.cbxSort.SelectedIndexChanged += new System.EventHandler(this.cbxSort_SelectedIndexChanged);
			this.cbxSort.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.cbxSort_MouseWheel);
			// 
			// labelListBorderTop
			// 
			resources.ApplyResources(this.labelListBorderTop, "labelListBorderTop");
			this.labelListBorderTop.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelListBorderTop.Name = "labelListBorderTop";
			// 
			// labelListBorderBottom
			// 
			resources.ApplyResources(this.labelListBorderBottom, "labelListBorderBottom");
			this.labelListBorderBottom.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelListBorderBottom.Name = "labelListBorderBottom";
			// 
			// toolStrip
			// 
			resources.ApplyResources(this.toolStrip, "toolStrip");
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbHome,
            this.tsbOptions,
            this.tsbColumns});
			this.toolStrip.Name = "toolStrip";
			// 
			// tsbHome
			// 
			this.tsbHome.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbHome, "tsbHome");
			this.tsbHome.Name = "tsbHome";
			this.tsbHome.Click += new System.EventHandler(this.btnGoHome_Click);
			// 
			// tsbOptions
			// 
			this.tsbOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbOptions, "tsbOptions");
			this.tsbOptions.Name = "tsbOptions";
			this.tsbOptions.Click += new System.EventHandler(this.tsbOptions_Click);
			// 
			// tsbColumns
			// 
			this.tsbColumns.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbColumns.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbShowNone,
            this.tsbShowBirth,
            this.tsbShowMarriage,
            this.tsbShowDeath,
            this.tsbLifespan,
            this.toolStripMenuItem1,
            this.tsbColorCoding,
            this.tsbHints,
            this.tsbFSID,
            this.toolStripMenuItem5,
            this.tsbYearOnly});
			resources.ApplyResources(this.tsbColumns, "tsbColumns");
			this.tsbColumns.Name = "tsbColumns";
			// 
			// tsbShowNone
			// 
			this.tsbShowNone.Checked = true;
			this.tsbShowNone.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tsbShowNone.Name = "tsbShowNone";
			this.tsbShowNone.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			resources.ApplyResources(this.tsbShowNone, "tsbShowNone");
			this.tsbShowNone.Click += new System.EventHandler(this.noneToolStripMenuItem_Click);
			// 
			// tsbShowBirth
			// 
			this.tsbShowBirth.Name = "tsbShowBirth";
			this.tsbShowBirth.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			resources.ApplyResources(this.tsbShowBirth, "tsbShowBirth");
			this.tsbShowBirth.Click += new System.EventHandler(this.birthDateToolStripMenuItem_Click);
			// 
			// tsbShowMarriage
			// 
			this.tsbShowMarriage.Name = "tsbShowMarriage";
			this.tsbShowMarriage.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			resources.ApplyResources(this.tsbShowMarriage, "tsbShowMarriage");
			this.tsbShowMarriage.Click += new System.EventHandler(this.marriageDateToolStripMenuItem_Click);
			// 
			// tsbShowDeath
			// 
			this.tsbShowDeath.Name = "tsbShowDeath";
			this.tsbShowDeath.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			resources.ApplyResources(this.tsbShowDeath, "tsbShowDeath");
			this.tsbShowDeath.Click += new System.EventHandler(this.deathDateToolStripMenuItem_Click);
			// 
			// tsbLifespan
			// 
			this.tsbLifespan.Name = "tsbLifespan";
			this.tsbLifespan.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			resources.ApplyResources(this.tsbLifespan, "tsbLifespan");
			this.tsbLifespan.Click += new System.EventHandler(this.lifespanToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// tsbColorCoding
			// 
			this.tsbColorCoding.Name = "tsbColorCoding";
			this.tsbColorCoding.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			resources.ApplyResources(this.tsbColorCoding, "tsbColorCoding");
			this.tsbColorCoding.Click += new System.EventHandler(this.tsbColorCoding_Click);
			// 
			// tsbHints
			// 
			this.tsbHints.Name = "tsbHints";
			this.tsbHints.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			resources.ApplyResources(this.tsbHints, "tsbHints");
			this.tsbHints.Click += new System.EventHandler(this.tsbHints_Click);
			// 
			// tsbFSID
			// 
			this.tsbFSID.Name = "tsbFSID";
			this.tsbFSID.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			resources.ApplyResources(this.tsbFSID, "tsbFSID");
			this.tsbFSID.Click += new System.EventHandler(this.tsbFSID_Click);
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
			// 
			// tsbYearOnly
			// 
			this.tsbYearOnly.Name = "tsbYearOnly";
			this.tsbYearOnly.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			resources.ApplyResources(this.tsbYearOnly, "tsbYearOnly");
			this.tsbYearOnly.Click += new System.EventHandler(this.yearOnlyToolStripMenuItem_Click);
			// 
			// bigImgPeopleCollectionListView
			// 
			this.bigImgPeopleCollectionListView.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			resources.ApplyResources(this.bigImgPeopleCollectionListView, "bigImgPeopleCollectionListView");
			this.bigImgPeopleCollectionListView.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lstPeople
			// 
			resources.ApplyResources(this.lstPeople, "lstPeople");
			this.lstPeople.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstPeople.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colColor,
            this.colHints,
            this.colFSID,
            this.colDate});
			this.lstPeople.FullRowSelect = true;
			this.lstPeople.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lstPeople.HideSelection = false;
			this.lstPeople.HintService = null;
			this.lstPeople.IsNetworkOnline = false;
			this.lstPeople.LargeImageList = this.bigImgPeopleCollectionListView;
			this.lstPeople.MultiSelect = false;
			this.lstPeople.Name = "lstPeople";
			this.lstPeople.OwnerDraw = true;
			this.lstPeople.ShowItemToolTips = true;
			this.lstPeople.SmallImageList = this.imgPeopleCollectionListView;
			this.lstPeople.UseCompatibleStateImageBehavior = false;
			this.lstPeople.UseThemedColor = true;
			this.lstPeople.View = System.Windows.Forms.View.Details;
			this.lstPeople.CacheVirtualItems += new System.Windows.Forms.CacheVirtualItemsEventHandler(this.LstPeople_CacheVirtualItems);
			this.lstPeople.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lstPeople_ColumnWidthChanged);
			this.lstPeople.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lstPeople_RetrieveVirtualItem);
			this.lstPeople.SelectedIndexChanged += new System.EventHandler(this.lstPeople_SelectedIndexChanged);
			this.lstPeople.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lstPeople_MouseClick);
			this.lstPeople.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstPeople_MouseDoubleClick);
			// 
			// colName
			// 
			resources.ApplyResources(this.colName, "colName");
			// 
			// colColor
			// 
			resources.ApplyResources(this.colColor, "colColor");
			// 
			// colHints
			// 
			resources.ApplyResources(this.colHints, "colHints");
			// 
			// colFSID
			// 
			resources.ApplyResources(this.colFSID, "colFSID");
			// 
			// colDate
			// 
			resources.ApplyResources(this.colDate, "colDate");
			// 
			// waitControl
			// 
			this.waitControl.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
			this.waitControl.BackColor = System.Drawing.SystemColors.Window;
			this.waitControl.CausesValidation = false;
			resources.ApplyResources(this.waitControl, "waitControl");
			this.waitControl.Name = "waitControl";
			// 
			// btnStack
			// 
			resources.ApplyResources(this.btnStack, "btnStack");
			this.btnStack.Name = "btnStack";
			// 
			// PeopleCollectionListView
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.panelIndex);
			this.Name = "PeopleCollectionListView";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.PeopleCollectionListView_Load);
			this.contextPersonMenu.ResumeLayout(false);
			this.panelIndex.ResumeLayout(false);
			this.panelIndex.PerformLayout();
			this.panelFilter.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Watches the find box's edit window for message 0x0302 and calls the callback from the
		/// constructor when it arrives. The callback runs before base.WndProc processes the
		/// message, so it can only restart the find timer; the text is read on that timer's tick.
		/// </summary>
		internal class CustomComboboxEditor : NativeWindow
		{
			/// <summary>
			/// Callback supplied by the constructor; a null callback is skipped.
			/// </summary>
			private Action _onPasteHandler;
			public CustomComboboxEditor(Action onPasteHandler)
			{
				_onPasteHandler = onPasteHandler;
			}

			protected override void WndProc(ref Message m)
			{
				if (m.Msg == 0x0302)
				{
					_onPasteHandler?.Invoke();
				}
				base.WndProc(ref m);
			}
		}
		#endregion
	}
}
