/*
 * Shows, in a two-column owner-drawn list, the web links whose Owner equals the presenter's
 * SelectedPerson, and sends add, edit, delete and go-to requests from the toolbar, context menu,
 * mouse and keyboard to a WebLinksTabViewPresenter. The presenter arrives through the Presenter
 * setter, which registers this control as its view and applies its read-only state. RefreshLinks
 * rebuilds the rows from the presenter's WebLinks, and each row's Tag carries its IWebLink for
 * every handler to read back. The sort column is kept in Settings.Default.LinksSortColumn. Enlarge
 * and Reduce swap fonts, images and sizes, keeping the original control states in dictionaries
 * that Reduce restores.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;
using FTM.UI.Common.Properties;
using FTM.Shared.Controls;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using MyFamily.Shared.Interfaces;
using static FTM.Shared.Controls.EoteUtils;
using Misc = FTM.Shared;
using Settings = FTM.UI.Common.Properties.Settings;

namespace FTM.UI.Common {
	[SmartPart]
	[ToolboxItem(false)]
	public class WebLinksTabView : UserControl, IWebLinksTabView {

		/// <summary>
		/// Owns the link data and carries out all edits; it is set only through Presenter and is
		/// disposed along with this control.
		/// </summary>
		private WebLinksTabViewPresenter viewPresenter;
		/// <summary>
		/// Comparer used by every Sort call; its Column is saved to settings whenever a different
		/// column is clicked.
		/// </summary>
		private WebLinksListViewColumnSorter columnSorter;
		private Point lastLocation;
		/// <summary>
		/// Row whose icon MouseMove last switched to the hover image, so it can be put back to
		/// image 0 once the pointer leaves it.
		/// </summary>
		private ListViewItem lviLast;

		/// <summary>
		/// ObjectBuilder injects a new presenter instance here; the setter links the presenter back
		/// to this view and disables the toolbar and list when it is read-only.
		/// </summary>
		[CreateNew]
		public WebLinksTabViewPresenter Presenter {
			set {
				this.viewPresenter = value;
				this.viewPresenter.View = this;

				this.toolStrip.Enabled = !this.viewPresenter.IsReadOnly;
				this.lstLinks.Enabled = !this.viewPresenter.IsReadOnly;
			}
		}

		public WebLinksTabView() {
			this.InitializeComponent();

			var renderer = new ToolStripProfessionalRenderer(new BottomViewProfessionalColorTable()) {
				RoundedEdges = false
			};
			this.toolStrip.Renderer = renderer;

			// Images
			this.imageList.Images.Add(GlobalResources.rpane_weblinks);
			this.imageList.Images.Add(GlobalResources.rpane_weblinks_button);

			this.tsbAdd.Image = GlobalResources.weblink_new;
			this.tsbEdit.Image = GlobalResources.EditFactPencilIcon;
			this.tsbDelete.Image = GlobalResources.tb_delete;
			this.tsbGoto.Image = GlobalResources.rpane_weblinks;

			// Sorting
			this.columnSorter = new WebLinksListViewColumnSorter();
			// Only the column is persisted, so the order always starts ascending after
			// construction.
			this.columnSorter.Column = Settings.Default.LinksSortColumn;
			this.columnSorter.Order = SortOrder.Ascending;
			this.lstLinks.ListViewItemSorter = this.columnSorter;

			this.SetDisplayColors();
		} 

		/// <summary>
		/// Hands the container to the presenter, then splits the column widths to fit the list.
		/// </summary>
		public void DisplayLinks(IWebLinkContainer container) {
			this.viewPresenter.UpdateWebLinks(container);
			SetColumnWidths();
		}

		public void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info) {
			// Colors are reapplied only for a color-scheme change, but the read-only state is
			// applied again on every settings change.
			if((info & ProgramSettingsInfoChanged.SettingsChanged.ColorScheme) != 0) {
				this.SetDisplayColors();
			}

			// Set the ability to edit based on the presenter.
			this.toolStrip.Enabled = !this.viewPresenter.IsReadOnly;
			this.lstLinks.Enabled = !this.viewPresenter.IsReadOnly;
		}

		#region IWebLinksTabView Members

		/// <summary>
		/// Clears and refills the list, skipping null links and links owned by anyone other than
		/// SelectedPerson.
		/// </summary>
		public void RefreshLinks() {
			this.lstLinks.BeginUpdate();
			this.lstLinks.Items.Clear();

			if (this.viewPresenter.HasWebLinks) {
				foreach (var weblink in this.viewPresenter.WebLinks) {
					if (weblink != null && Equals(weblink.Owner, this.viewPresenter.SelectedPerson)) {
						var lvi = new ListViewItem(new string[] { weblink.Name, weblink.URL }) {
							ImageIndex = 0,
							Tag = weblink,
						};
						this.lstLinks.Items.Add(lvi);
					}
				}

				// Sorting before choosing a selection makes the fallback item the first one in the
				// current sort order.
				this.lstLinks.Sort();

				// Reselects the row whose ID matches CurrentWebLink, falling back to the first row
				// when there is no current link or it is not listed; an empty list leaves nothing
				// selected.
				if (0 < this.lstLinks.Items.Count) {
					ListViewItem lviSelect = this.lstLinks.Items[0];
					if (this.viewPresenter.CurrentWebLink != null) {
						lviSelect = FindLinksInList(this.viewPresenter.CurrentWebLink);
						if (lviSelect == null) {
							lviSelect = this.lstLinks.Items[0];
						}
					}

					SelectListItem(lviSelect);
				}
			}

			// After fitting columns to their content, the name column is widened by the icon width
			// plus 4 px, the space DrawListSubItem uses before the text; a 16-px image list adds
			// 20 px.
			this.lstLinks.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
			this.colLinkName.Width += this.imageList.ImageSize.Width + 4;
			this.lstLinks.EndUpdate();

			// Runs even when no links were added, so the empty-list placeholder panel is shown.
			this.lstLinks.Focus();
			EnableLinksControls();
		}

		#endregion

		/// <summary>
		/// Sets the button states before the Load event is raised.
		/// </summary>
		protected override void OnLoad(EventArgs args) {
			EnableLinksControls();
			base.OnLoad(args);
		}

		protected override void OnSizeChanged(EventArgs args) {
			base.OnSizeChanged(args);
			LoadColumnWidths();
		}

		/// <summary>
		/// Disposes the presenter as well, since this control holds the only reference to it here.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (this.viewPresenter != null) {
					this.viewPresenter.Dispose();
					this.viewPresenter = null;
				}
				if(components != null) {
					components.Dispose();
					components = null;
				}
			}
			base.Dispose(disposing);
		}

		#region Helpers
		/// <summary>
		/// Matches by ID rather than by reference, so a link object fetched again still finds its
		/// row; returns null when no row matches. Every row's Tag is an IWebLink set by
		/// RefreshLinks.
		/// </summary>
		private ListViewItem FindLinksInList(IWebLink webLink) {
			foreach (ListViewItem item in this.lstLinks.Items) {
				var currentWebLink = item.Tag as IWebLink;
				if (currentWebLink.ID == webLink.ID) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Ignores null. Because MultiSelect is false, selecting this row replaces any earlier
		/// selection, and EnsureVisible scrolls it into view.
		/// </summary>
		private void SelectListItem(ListViewItem lvi) {
			if (lvi != null) {
				lvi.Selected = true;
				lvi.Focused = true;
				lvi.EnsureVisible();
			}
		}

		/// <summary>
		/// Edit, delete and go-to require a selected row; the placeholder panel is visible only
		/// when the list has no rows. The add button is not changed here.
		/// </summary>
		private void EnableLinksControls() {
			bool bHaveItems = 0 < this.lstLinks.Items.Count;
			bool bHaveSelection = 0 < this.lstLinks.SelectedItems.Count;

			this.menuEditLink.Enabled = this.tsbEdit.Enabled = bHaveSelection;
			this.menuDeleteLink.Enabled = this.tsbDelete.Enabled = bHaveSelection;
			this.menuGotoLink.Enabled = this.tsbGoto.Enabled = bHaveSelection;
			this.panelWhatToDo.Visible = !bHaveItems;
		}

		private void SetDisplayColors() {
			// List
			this.lstLinks.BackColor = SystemColors.Window;

			// Placeholder
			panelWhatToDo.BackColor = Misc.Settings.Default.ControlLightColor;
			lblAddLinksTitle.ForeColor = Misc.Settings.Default.ControlTextSoft;
			lblAddTask.ForeColor = Misc.Settings.Default.ControlTextSoft;

			// Toolstrip
			toolStrip.Invalidate();
		}

		private void SaveColumnWidths() {
		}

		private void LoadColumnWidths() {
		}
		#endregion

		#region Toolstrip handlers
		/// <summary>
		/// The add, edit and delete handlers check IsReadOnly themselves, because context-menu
		/// items, double-click and keys reach them as well as the toolbar.
		/// </summary>
		private void tsbAdd_Click(object sender, EventArgs e) {
			if (!this.viewPresenter.IsReadOnly) {
				this.viewPresenter.CreateWebLink();
			}
		}

		private void tsbEdit_Click(object sender, EventArgs e) {
			if (!this.viewPresenter.IsReadOnly && 0 < this.lstLinks.SelectedItems.Count) {
				// Only the first selected row is used; the list does not allow multiple selection.
				this.viewPresenter.EditWebLink(this.lstLinks.SelectedItems[0].Tag as IWebLink);
			}
		}

		private void tsbDelete_Click(object sender, EventArgs e) {
			if (!this.viewPresenter.IsReadOnly && 0 < this.lstLinks.SelectedItems.Count) {
				var webLink = this.lstLinks.SelectedItems[0].Tag as IWebLink;
				if (webLink != null) {
					// The link is removed only when the user answers Yes to the confirmation,
					// which is formatted with the link's name.
					if (MessageBox.Show(string.Format(GlobalStrings.DeleteWebLinkConfirmation, webLink.Name), GlobalStrings.DeleteWebLinkTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
						this.viewPresenter.RemoveWebLink(webLink);
					}
				}
			}
		}

		/// <summary>
		/// This handler has no read-only check; in read-only mode the context menu disables its own
		/// Go To item instead.
		/// </summary>
		private void tsbGoto_Click(object sender, EventArgs e) {
			if (0 < this.lstLinks.SelectedItems.Count) {
				this.viewPresenter.GotoWebLink(this.lstLinks.SelectedItems[0].Tag as IWebLink);
			}
		}
		#endregion

		#region Listview handlers

		/// <summary>
		/// Ignored entirely when read-only. Clicking the current sort column flips the order;
		/// clicking another column sorts it ascending and saves that column, but not the order, to
		/// settings. The selected link is remembered before sorting and found again by ID
		/// afterwards.
		/// </summary>
		private void lstLinks_ColumnClick(object sender, ColumnClickEventArgs e) {
			if (!this.viewPresenter.IsReadOnly) {
				// save off the selected link so we can go back to it
				IWebLink currentWebLink = null;
				if (this.lstLinks.SelectedItems.Count != 0) {
					currentWebLink = this.lstLinks.SelectedItems[0].Tag as IWebLink;
				}

				// Determine if clicked column is already the column that is
				// being sorted and swap sorting direction if it is.
				if (e.Column == this.columnSorter.Column) {
					if (columnSorter.Order == SortOrder.Ascending)
						this.columnSorter.Order = SortOrder.Descending;
					else
						this.columnSorter.Order = SortOrder.Ascending;
				} else {
					this.columnSorter.Column = e.Column;
					this.columnSorter.Order = SortOrder.Ascending;
					Settings.Default.LinksSortColumn = e.Column;
				}

				// Perform sort
				this.lstLinks.BeginUpdate();
				this.lstLinks.Sort();

				// Go back to the selected link
				if (currentWebLink != null) {
					var selectedItem = FindLinksInList(currentWebLink);
					if (selectedItem != null) {
						SelectListItem(selectedItem);
					}
				}

				this.lstLinks.EndUpdate();
			}
		}

		private void lstLinks_SelectedIndexChanged(object sender, EventArgs e) {
			EnableLinksControls();
		}

		/// <summary>
		/// A click within the icon strip at the left edge opens the link right away; with a 16-px
		/// image list, a click at X=10 opens it and one at X=40 only selects the row.
		/// </summary>
		private void lstLinks_MouseClick(object sender, MouseEventArgs e) {
			lastLocation = e.Location;

			// Check the icon
			if (e.Location.X <= this.imageList.ImageSize.Width) {
				var lvi = this.lstLinks.GetItemAt(e.Location.X, e.Location.Y);
				if (lvi != null) {
					this.viewPresenter.GotoWebLink(lvi.Tag as IWebLink);
				}
			}
		}

		/// <summary>
		/// Over the icon strip, the row shows hover image 1 and the cursor becomes a hand;
		/// elsewhere the row shows image 0. The previous row is reset whenever the pointer reaches
		/// a different row, so at most one row shows the hover icon.
		/// </summary>
		private void lstLinks_MouseMove(object sender, MouseEventArgs e) {
			ListViewItem lviCurrent = this.lstLinks.GetItemAt(e.Location.X, e.Location.Y);

			if (e.Location.X <= this.imageList.ImageSize.Width && lviCurrent != null) {
				lviCurrent.ImageIndex = 1;
				this.lstLinks.Cursor = Cursors.Hand;
			} else {
				if (lviCurrent != null) {
					lviCurrent.ImageIndex = 0;
				}
				this.lstLinks.Cursor = Cursors.Default;
			}

			if (lviLast != null && lviCurrent != lviLast) {
				lviLast.ImageIndex = 0;
			}
			lviLast = lviCurrent;
		}

		/// <summary>
		/// Double-click, and Return through KeyDown, open the editor for the selected link.
		/// </summary>
		private void lstLinks_DoubleClick(object sender, EventArgs e) {
			this.tsbEdit_Click(sender, e);
		}

		private void lstLinks_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Return) {
				lstLinks_DoubleClick(this, null);
			}
		}

		/// <summary>
		/// Delete is handled on key up and goes through the same confirmation as the toolbar; null
		/// event args are passed because the handler does not read them.
		/// </summary>
		private void lstLinks_KeyUp(object sender, KeyEventArgs e) {
			if(e.KeyCode == Keys.Delete) {
				tsbDelete_Click(this, null);
			}
		}

		private void lstLinks_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e) {
			// Skips width changes raised before the list's window exists, such as those during
			// construction.
			if(this.lstLinks.Created) {
				SaveColumnWidths();
			}
		}

		/// <summary>
		/// Text is inset 4 px. In the name column, found by DisplayIndex, the icon is drawn at the
		/// text start and the text moves right by the icon width. With bounds X=0, width 200 and a
		/// 16-px icon, the icon covers 4–20, the text 20–200 and the background fill 21–200, so the
		/// fill does not paint over the icon.
		/// </summary>
		private void lstLinks_DrawListSubItem(object sender, DrawThemedListViewSubItemEventArgs e) {
			var textRect = e.Bounds;
			textRect.X += 4;

			var r = e.Bounds;

			if(e.ColumnIndex == this.colLinkName.DisplayIndex) {
				// Enlarge replaces the small image list, so the icon size follows the Enlarged
				// flag.
				var il = this.Enlarged ? this.lstLinks.LargeImageList : this.lstLinks.SmallImageList;
				if(0 <= e.Item.ImageIndex) {
					Rectangle rect = textRect;
					rect.Width = il.ImageSize.Width;
					rect.Height = il.ImageSize.Height;
					rect.Y += Misc.Settings.Default.LargeFonts ? 2 : 0;
					this.lstLinks.DrawImage(e.Graphics, rect, e.BackColor, il.Images[e.Item.ImageIndex], e.Item.Selected);
				}

				textRect.X += il.ImageSize.Width;
				textRect.Width -= (il.ImageSize.Width + 4);

				r = textRect;
				r.X += 1;
				r.Width -= 1;
			}

			this.lstLinks.FillRectangle(e.Graphics, r, e.BackColor);
			this.lstLinks.DrawText(e.Graphics, textRect, e.ForeColor, e.SubItem.Text);
		}

		/// <summary>
		/// Clicking the placeholder title gives the list keyboard focus.
		/// </summary>
		private void lblAddLinksTitle_Click(object sender, EventArgs e) {
			this.lstLinks.Focus();
		}

		private void lstLinks_SizeChanged(object sender, EventArgs e) {
			SetColumnWidths();
		}

		/// <summary>
		/// Splits the list width, less a vertical scrollbar, by breakpoints: below 300 it is 50/50,
		/// below 500 it is 40/60, otherwise 30/70. For a width of 420 and a 17-px scrollbar, 403
		/// gives 161 and 241 after truncation.
		/// </summary>
		private void SetColumnWidths() {
			// Returns early unless both the name and address columns exist.
			if (this.lstLinks.Columns == null || this.lstLinks.Columns.Count < 2) {
				return;
			}

			int width = this.lstLinks.Width - SystemInformation.VerticalScrollBarWidth;

			if (width < 300) {
				this.lstLinks.Columns[0].Width = (int)(width * .50);
				this.lstLinks.Columns[1].Width = (int)(width * .50);
			} else if (width < 500) {
				this.lstLinks.Columns[0].Width = (int)(width * .40);
				this.lstLinks.Columns[1].Width = (int)(width * .60);
			} else {
				this.lstLinks.Columns[0].Width = (int)(width * .30);
				this.lstLinks.Columns[1].Width = (int)(width * .70);
			}

		}
		#endregion

		#region ContextMenu
		/// <summary>
		/// In read-only mode every item is disabled, including Go To. Otherwise edit, delete and
		/// go-to also need a selection; the non-short-circuit &amp; on bools acts as a logical AND.
		/// </summary>
		private void contextMenu_Opening(object sender, CancelEventArgs e) {
			bool bHasSelection = 0 < this.lstLinks.SelectedIndices.Count;

			this.menuAddLink.Enabled = !this.viewPresenter.IsReadOnly;
			this.menuEditLink.Enabled = !this.viewPresenter.IsReadOnly & bHasSelection;
			this.menuDeleteLink.Enabled = !this.viewPresenter.IsReadOnly & bHasSelection;
			this.menuGotoLink.Enabled = !this.viewPresenter.IsReadOnly & bHasSelection;
		}

		#endregion
		#region IThemedView Members

		/// <summary>
		/// Set at the end of Enlarge and cleared at the start of Reduce; DrawListSubItem reads it
		/// to choose an image list.
		/// </summary>
		public bool Enlarged { get; private set; }

		private ImageList _enlargedImageList;

		private ImageList _originalImageList;

		/// <summary>
		/// Hold each control's state from before Enlarge; Reduce restores, disposes and clears
		/// them. Enlarge uses Add, so calling it twice without a Reduce between throws on the
		/// duplicate keys.
		/// </summary>
		private Dictionary<Control, CtrlState> _ctrlOriginalData;
		private Dictionary<ToolStripItem, ToolStripItemState> _toolStripOriginalData;

		public void Enlarge() {
			#region Store settings

			if(_ctrlOriginalData == null) {
				_ctrlOriginalData = new Dictionary<Control, CtrlState>();
			}
			_ctrlOriginalData.Add(this.toolStrip, new CtrlState(this.toolStrip));
			_ctrlOriginalData.Add(this.lstLinks, new CtrlState(this.lstLinks));
			_ctrlOriginalData.Add(this.panelWhatToDo, new CtrlState(this.panelWhatToDo));
			_ctrlOriginalData.Add(this.lblAddTask, new CtrlState(this.lblAddTask));
			_ctrlOriginalData.Add(this.lblAddLinksTitle, new CtrlState(this.lblAddLinksTitle));

			if(_toolStripOriginalData == null) {
				_toolStripOriginalData = new Dictionary<ToolStripItem, ToolStripItemState>();
			}
			_toolStripOriginalData.Add(this.tsbAdd, new ToolStripItemState(this.tsbAdd));
			_toolStripOriginalData.Add(this.tsbEdit, new ToolStripItemState(this.tsbEdit));
			_toolStripOriginalData.Add(this.tsbDelete, new ToolStripItemState(this.tsbDelete));
			_toolStripOriginalData.Add(this.tsbGoto, new ToolStripItemState(this.tsbGoto));

			#endregion Store settings

			// Font is all we need to scale to
			var enlargedFont = GetEnlargedFont(this.toolStrip.Font);
			float scH, scV;
			// Horizontal and vertical scale factors come from comparing the enlarged font with the
			// current toolbar font.
			MeasureScale(enlargedFont, this.toolStrip.Font, out scH, out scV);

			// Images
			if(_enlargedImageList == null) {
				_enlargedImageList = new ImageList(this.components);
				_enlargedImageList.ColorDepth = ColorDepth.Depth24Bit;
				_enlargedImageList.ImageSize = GlobalResources.rpane_weblinks_button_32.Size;
				_enlargedImageList.TransparentColor = Color.Transparent;
				_enlargedImageList.Images.Add(GlobalResources.rpane_weblinks_middle);
				_enlargedImageList.Images.Add(GlobalResources.rpane_weblinks_button_32);
				this.lstLinks.LargeImageList = _enlargedImageList;
			}
			// Reassigned on every Enlarge because Reduce puts back the original small list.
			this.lstLinks.SmallImageList = _enlargedImageList;

			// First, resize our toolstrip and its items
			this.toolStrip.Font = enlargedFont;
			ScaleH(this.toolStrip, scH, scV);

			this.tsbAdd.Font = enlargedFont;
			ScaleWH(this.tsbAdd, scH, scH, false);
			// Scaling is turned off so the 32-px images are drawn at their own size; Reduce sets
			// SizeToFit again.
			this.tsbAdd.ImageScaling = ToolStripItemImageScaling.None;
			this.tsbAdd.Image = GlobalResources.weblink_new_32;

			ScaleWH(this.tsbEdit, scH, scH, false);
			this.tsbEdit.ImageScaling = ToolStripItemImageScaling.None;
			this.tsbEdit.Image = GlobalResources.EditFactPencilIcon_32;

			ScaleWH(this.tsbDelete, scH, scH, false);
			this.tsbDelete.ImageScaling = ToolStripItemImageScaling.None;
			this.tsbDelete.Image = GlobalResources.tb_delete_32;

			ScaleWH(this.tsbGoto, scH, scH, false);
			this.tsbGoto.ImageScaling = ToolStripItemImageScaling.None;
			// The go-to image is scaled to the edit button's new image size so the buttons match.
			this.tsbGoto.Image = ScaleImage(GlobalResources.rpane_weblinks_middle, this.tsbEdit.Image.Size);

			// Next, resize our labels
			var enlargedFont_AddLinksTitle = GetEnlargedFont(this.lblAddLinksTitle.Font);
			float sclLinkTitleH, sclLinkTitleV;
			MeasureScale(enlargedFont_AddLinksTitle, this.lblAddLinksTitle.Font, out sclLinkTitleH, out sclLinkTitleV);
			this.lblAddLinksTitle.Font = enlargedFont_AddLinksTitle;
			ScaleWH(this.lblAddLinksTitle, sclLinkTitleH, sclLinkTitleV);

			var enlargedFont_AddTask = GetEnlargedFont(this.lblAddTask.Font);
			float sclTaskH, sclTaskV;
			MeasureScale(enlargedFont_AddTask, this.lblAddTask.Font, out sclTaskH, out sclTaskV);
			this.lblAddTask.Font = enlargedFont_AddTask;
			ScaleWH(this.lblAddTask, sclTaskH, sclTaskV);
			// Places the task label 8 px below the enlarged title so the two labels do not
			// overlap.
			this.lblAddTask.Location = new Point(this.lblAddTask.Location.X, this.lblAddLinksTitle.Bottom + 8);

			// Next, resize our list items
			var enlargedFont_List = GetEnlargedFont(this.lstLinks.Font);
			float sclListH, sclListV;
			MeasureScale(enlargedFont, this.lstLinks.Font, out sclListH, out sclListV);
			this.lstLinks.Font = enlargedFont_List;

			this.Enlarged = true;
		}

		/// <summary>
		/// If Enlarge never ran, the dictionaries are null and only the image list and image
		/// scaling are reset. Clearing after restoring lets a later Enlarge add the same keys
		/// again.
		/// </summary>
		public void Reduce() {
			this.Enlarged = false;

			this.lstLinks.SmallImageList = this.imageList;

			#region Restore settings
			if(_ctrlOriginalData != null) {
				foreach(KeyValuePair<Control, CtrlState> kvp in _ctrlOriginalData) {
					kvp.Value.Restore(kvp.Key);
					kvp.Value.Dispose();
				}
				_ctrlOriginalData.Clear();
			}
			if(_toolStripOriginalData != null) {
				foreach(KeyValuePair<ToolStripItem, ToolStripItemState> kvp in _toolStripOriginalData) {
					kvp.Value.Restore(kvp.Key);
					kvp.Value.Dispose();
				}
				_toolStripOriginalData.Clear();
			}

			// Undoes the ImageScaling.None that Enlarge set on all four buttons.
			this.tsbAdd.ImageScaling = this.tsbDelete.ImageScaling = this.tsbEdit.ImageScaling = this.tsbGoto.ImageScaling = ToolStripItemImageScaling.SizeToFit;
			#endregion Restore settings
		}

		#endregion
		#region Designer Code

		/// <summary>
		/// Owns the context menu, imageList and the enlarged image list, so disposing it in Dispose
		/// releases them.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private FTM.Shared.Controls.ToolStripEx toolStrip;
		private System.Windows.Forms.ToolStripButton tsbAdd;
		private System.Windows.Forms.ToolStripButton tsbEdit;
		private System.Windows.Forms.ToolStripButton tsbDelete;
		private FTM.Shared.Controls.ThemedListView lstLinks;
		private System.Windows.Forms.Label lblAddTask;
		private System.Windows.Forms.Panel panelWhatToDo;
		private System.Windows.Forms.Label lblAddLinksTitle;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ToolStripMenuItem menuAddLink;
		private System.Windows.Forms.ToolStripMenuItem menuEditLink;
		private System.Windows.Forms.ToolStripMenuItem menuDeleteLink;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ColumnHeader colLinkName;
		private System.Windows.Forms.ColumnHeader colLinkAddress;
		private System.Windows.Forms.ToolStripButton tsbGoto;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem menuGotoLink;

		/// <summary>
		/// Builds the controls and wires every handler above. lstLinks is OwnerDraw, so its cells
		/// are painted only by DrawListSubItem, and all three placeholder and list controls share
		/// contextMenu.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebLinksTabView));
			this.lblAddTask = new System.Windows.Forms.Label();
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuAddLink = new System.Windows.Forms.ToolStripMenuItem();
			this.menuEditLink = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDeleteLink = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuGotoLink = new System.Windows.Forms.ToolStripMenuItem();
			this.panelWhatToDo = new System.Windows.Forms.Panel();
			this.lblAddLinksTitle = new System.Windows.Forms.Label();
			this.lstLinks = new FTM.Shared.Controls.ThemedListView();
			this.colLinkName = new System.Windows.Forms.ColumnHeader();
			this.colLinkAddress = new System.Windows.Forms.ColumnHeader();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.toolStrip = new FTM.Shared.Controls.ToolStripEx();
			this.tsbAdd = new System.Windows.Forms.ToolStripButton();
			this.tsbEdit = new System.Windows.Forms.ToolStripButton();
			this.tsbDelete = new System.Windows.Forms.ToolStripButton();
			this.tsbGoto = new System.Windows.Forms.ToolStripButton();
			this.contextMenu.SuspendLayout();
			this.panelWhatToDo.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblAddTask
			// 
			resources.ApplyResources(this.lblAddTask, "lblAddTask");
			this.lblAddTask.ContextMenuStrip = this.contextMenu;
			this.lblAddTask.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblAddTask.ForeColor = System.Drawing.Color.DarkGray;
			this.lblAddTask.Name = "lblAddTask";
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAddLink,
            this.menuEditLink,
            this.menuDeleteLink,
            this.toolStripMenuItem1,
            this.menuGotoLink});
			this.contextMenu.Name = "contextMenu";
			resources.ApplyResources(this.contextMenu, "contextMenu");
			this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
			// 
			// menuAddLink
			// 
			this.menuAddLink.Name = "menuAddLink";
			resources.ApplyResources(this.menuAddLink, "menuAddLink");
			this.menuAddLink.Click += new System.EventHandler(this.tsbAdd_Click);
			// 
			// menuEditLink
			// 
			this.menuEditLink.Name = "menuEditLink";
			resources.ApplyResources(this.menuEditLink, "menuEditLink");
			this.menuEditLink.Click += new System.EventHandler(this.tsbEdit_Click);
			// 
			// menuDeleteLink
			// 
			this.menuDeleteLink.Name = "menuDeleteLink";
			resources.ApplyResources(this.menuDeleteLink, "menuDeleteLink");
			this.menuDeleteLink.Click += new System.EventHandler(this.tsbDelete_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// menuGotoLink
			// 
			this.menuGotoLink.Name = "menuGotoLink";
			resources.ApplyResources(this.menuGotoLink, "menuGotoLink");
			this.menuGotoLink.Click += new System.EventHandler(this.tsbGoto_Click);
			// 
			// panelWhatToDo
			// 
			this.panelWhatToDo.ContextMenuStrip = this.contextMenu;
			this.panelWhatToDo.Controls.Add(this.lblAddLinksTitle);
			this.panelWhatToDo.Controls.Add(this.lblAddTask);
			resources.ApplyResources(this.panelWhatToDo, "panelWhatToDo");
			this.panelWhatToDo.Name = "panelWhatToDo";
			// 
			// lblAddLinksTitle
			// 
			resources.ApplyResources(this.lblAddLinksTitle, "lblAddLinksTitle");
			this.lblAddLinksTitle.AutoEllipsis = true;
			this.lblAddLinksTitle.ContextMenuStrip = this.contextMenu;
			this.lblAddLinksTitle.ForeColor = System.Drawing.Color.DarkGray;
			this.lblAddLinksTitle.Name = "lblAddLinksTitle";
			this.lblAddLinksTitle.Click += new System.EventHandler(this.lblAddLinksTitle_Click);
			// 
			// lstLinks
			// 
			resources.ApplyResources(this.lstLinks, "lstLinks");
			this.lstLinks.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstLinks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colLinkName,
            this.colLinkAddress});
			this.lstLinks.ContextMenuStrip = this.contextMenu;
			this.lstLinks.FullRowSelect = true;
			this.lstLinks.HideSelection = false;
			this.lstLinks.MultiSelect = false;
			this.lstLinks.Name = "lstLinks";
			this.lstLinks.OwnerDraw = true;
			this.lstLinks.ShowItemToolTips = true;
			this.lstLinks.SmallImageList = this.imageList;
			this.lstLinks.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lstLinks.UseCompatibleStateImageBehavior = false;
			this.lstLinks.UseThemedColor = true;
			this.lstLinks.View = System.Windows.Forms.View.Details;
			this.lstLinks.DrawListSubItem += new System.EventHandler<FTM.Shared.Controls.DrawThemedListViewSubItemEventArgs>(this.lstLinks_DrawListSubItem);
			this.lstLinks.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstLinks_ColumnClick);
			this.lstLinks.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lstLinks_ColumnWidthChanged);
			this.lstLinks.SelectedIndexChanged += new System.EventHandler(this.lstLinks_SelectedIndexChanged);
			this.lstLinks.SizeChanged += new System.EventHandler(this.lstLinks_SizeChanged);
			this.lstLinks.DoubleClick += new System.EventHandler(this.lstLinks_DoubleClick);
			this.lstLinks.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstLinks_KeyDown);
			this.lstLinks.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstLinks_KeyUp);
			this.lstLinks.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lstLinks_MouseClick);
			this.lstLinks.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lstLinks_MouseMove);
			// 
			// colLinkName
			// 
			resources.ApplyResources(this.colLinkName, "colLinkName");
			// 
			// colLinkAddress
			// 
			resources.ApplyResources(this.colLinkAddress, "colLinkAddress");
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			resources.ApplyResources(this.imageList, "imageList");
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// toolStrip
			// 
			this.toolStrip.ClickThrough = true;
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbAdd,
            this.tsbEdit,
            this.tsbDelete,
            this.tsbGoto});
			resources.ApplyResources(this.toolStrip, "toolStrip");
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.toolStrip.SuppressHighlighting = false;
			this.toolStrip.TabStop = true;
			// 
			// tsbAdd
			// 
			resources.ApplyResources(this.tsbAdd, "tsbAdd");
			this.tsbAdd.AutoSize = false;
			this.tsbAdd.Name = "tsbAdd";
			this.tsbAdd.Click += new System.EventHandler(this.tsbAdd_Click);
			// 
			// tsbEdit
			// 
			this.tsbEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbEdit, "tsbEdit");
			this.tsbEdit.AutoSize = false;
			this.tsbEdit.Name = "tsbEdit";
			this.tsbEdit.Click += new System.EventHandler(this.tsbEdit_Click);
			// 
			// tsbDelete
			// 
			this.tsbDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbDelete, "tsbDelete");
			this.tsbDelete.AutoSize = false;
			this.tsbDelete.Name = "tsbDelete";
			this.tsbDelete.Click += new System.EventHandler(this.tsbDelete_Click);
			// 
			// tsbGoto
			// 
			this.tsbGoto.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbGoto, "tsbGoto");
			this.tsbGoto.AutoSize = false;
			this.tsbGoto.Name = "tsbGoto";
			this.tsbGoto.Click += new System.EventHandler(this.tsbGoto_Click);
			// 
			// WebLinksTabView
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.panelWhatToDo);
			this.Controls.Add(this.lstLinks);
			this.Controls.Add(this.toolStrip);
			this.Name = "WebLinksTabView";
			resources.ApplyResources(this, "$this");
			this.contextMenu.ResumeLayout(false);
			this.panelWhatToDo.ResumeLayout(false);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
