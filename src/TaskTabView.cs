/*
 * Lists the selected person's tasks in an owner-drawn, checkable list view and passes add, edit,
 * delete, complete and print actions to TaskTabViewPresenter. The presenter arrives through the
 * Presenter setter, which links it back to this view. Nearly every method reads it, so it must be
 * set before the control loads or refreshes. RefreshTasks rebuilds the items from the presenter's
 * task list, applies the complete/uncomplete filter, then reselects the presenter's current task,
 * while the refreshingList flag keeps check events from reaching the presenter. Column widths are
 * saved as a comma-separated setting, and Enlarge and Reduce swap fonts, images and sizes, keeping
 * the originals so they can be restored.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Text;

using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.CompositeUI.SmartParts;

using MyFamily.Shared.Interfaces;
using MyFamily.Shared.Data;

using FTM.Shared;
using FTM.Shared.Controls;

namespace FTM.UI.Common
{
	[SmartPart]
	[ToolboxItem(false)]
	public class TaskTabView : UserControl, ITaskTabView
	{
		/// <summary>
		/// Set only through the Presenter property; OnLoad, EnableTaskControls, RefreshTasks and
		/// the handlers dereference it without a null check.
		/// </summary>
		TaskTabViewPresenter viewPresenter = null;

		/// <summary>
		/// Comparer installed as the list's ListViewItemSorter; lstTasks.Sort() and column-header
		/// clicks both go through it.
		/// </summary>
		TaskListViewColumnSorter columnSorter = null;
		/// <summary>
		/// Designer widths of the three detail columns, captured in the constructor so IsDetailed
		/// can restore them after hiding a column by setting its width to 0.
		/// </summary>
		int categoryColumnWidth = 0;
		int dueDateColumnWidth = 0;
		int sysDateColumnWidth = 0;
		/// <summary>
		/// Filter state: true shows every task, false shows only incomplete ones; the toolbar and
		/// context-menu checkmarks mirror it.
		/// </summary>
		bool showComplete = true;
		bool isDetailed = false;
		/// <summary>
		/// True while items are being rebuilt, so that setting item.Checked does not reach
		/// TaskCompleted or the read-only veto. It stays true from the constructor until the first
		/// RefreshTasks finishes.
		/// </summary>
		bool refreshingList = false;

		// Storage for clicked point for task list, and task status.
		private Point _clickLocation = Point.Empty;
		/// <summary>
		/// Created lazily by Enlarge with the 32-pixel priority icons in the same high, medium, low
		/// order as imageList, so task.Priority indexes both lists alike.
		/// </summary>
		private ImageList _enlargedImageList = null;

		#region Component Interface
		/// <summary>
		/// Required method for Presenter and View association with Presenter in DEV interface.
		/// </summary>
		[CreateNew]
		public TaskTabViewPresenter Presenter
		{
			// The presenter's View is assigned before IsReadOnly is read, so the presenter already
			// knows its view when it answers. A read-only presenter disables both the toolbar and
			// the list.
			set
			{
				this.viewPresenter = value;
				this.viewPresenter.View = this;

				toolStrip.Enabled = !this.viewPresenter.IsReadOnly;
				lstTasks.Enabled = !this.viewPresenter.IsReadOnly;
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Whether to display the Detailed View.
		/// </summary>
		public bool IsDetailed
		{
			// Switching modes hides the category, due-date and created-date columns by zeroing
			// their widths, or restores the cached widths. Headers can be clicked for sorting only
			// in detailed mode. The list is then rebuilt, because UpdateListItem fills those
			// sub-items only when isDetailed is true.
			get { return isDetailed; }
			set
			{
				this.isDetailed = value;

				this.colCategory.Width = this.isDetailed ? this.categoryColumnWidth : 0;
				this.colDueDate.Width = this.isDetailed ? this.dueDateColumnWidth : 0;
				this.colSysDate.Width = this.isDetailed ? this.sysDateColumnWidth : 0;

				this.lstTasks.HeaderStyle = this.isDetailed ? ColumnHeaderStyle.Clickable : ColumnHeaderStyle.None;
				this.lstTasks.ShowGroups = this.tsbGroup.Checked;

				this.tsbShowAll.Checked = this.showComplete;
				this.tsbShowUncomplete.Checked = !this.showComplete;

				this.tsbDeleteAllComplete.Visible = this.isDetailed;
				this.tsbGroup.Visible = this.isDetailed;
				this.tsbView.Visible = this.isDetailed;

				SetDisplayColors();
				RefreshTasks();
			}
		}
		#endregion

		#region Public Constructor
		/// <summary>
		/// refreshingList is raised before InitializeComponent so that check events raised during
		/// setup are ignored.
		/// </summary>
		public TaskTabView()
		{
			this.refreshingList = true;

			InitializeComponent();

			// Add images to image list.
			this.imageList.Images.Add(GlobalResources.priority_high);
			// Images are added in the order high, medium, low, giving indices 0, 1, 2.
			// task.Priority is used directly as the index, both as ImageIndex and in the draw
			// handler.
			this.imageList.Images.Add(GlobalResources.priority_medium);
			this.imageList.Images.Add(GlobalResources.priority_low);

			// Set tool strip renderer. [DocumentViewProfessionalColorTable]
			ToolStripProfessionalRenderer musicNavRenderer = new ToolStripProfessionalRenderer(new BottomViewProfessionalColorTable());
			musicNavRenderer.RoundedEdges = false;

			this.toolStrip.Renderer = musicNavRenderer;

			// Set toolstrip button images.
			this.tsbAdd.Image = GlobalResources.task_new;
			this.tsbEdit.Image = GlobalResources.EditFactPencilIcon;
			this.tsbDelete.Image = GlobalResources.tb_delete;
			this.tsbDeleteAllComplete.Image = GlobalResources.task_delete_completed;
			this.tsbGroup.Image = GlobalResources.task_view_headers;
			this.tsbView.Image = GlobalResources.Filter;
			this.tsbPrint.Image = GlobalResources.print_sm;

			this.showComplete = true;
			this.tsbShowAll.Checked = this.showComplete;
			this.tsbShowUncomplete.Checked = !this.showComplete;

			// Task list column sorter
			this.columnSorter = new TaskListViewColumnSorter();
			// Sort column comes from the saved setting, but the order always starts ascending.
			this.columnSorter.Column = Properties.Settings.Default.TaskSortColumn;
			this.columnSorter.Order = SortOrder.Ascending;
			this.lstTasks.ListViewItemSorter = columnSorter;

			// Task list group header text.
			this.categoryColumnWidth = this.colCategory.Width;
			this.dueDateColumnWidth = this.colDueDate.Width;
			this.sysDateColumnWidth = this.colSysDate.Width;

			// Group indices matter: 0 and 1 take the completion headers and 2 to 4 the priority
			// headers. UpdateListItem only ever assigns groups 2, 3 and 4 by index.
			this.lstTasks.Groups.Clear();
			this.lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskCompleteHeader1));
			this.lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskCompleteHeader2));
			this.lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskPriorityHeader1));
			this.lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskPriorityHeader2));
			this.lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskPriorityHeader3));

			SetDisplayColors();

			this.refreshingList = true;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Only forwards the container to the presenter. Any redraw happens when the presenter
		/// calls back into this view.
		/// </summary>
		public void DisplayTasks(ITaskContainer container)
		{
			this.viewPresenter.UpdateTasks(container);
		}

		public void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
		{
			// Colors are reapplied only when the display flag is set, but the read-only enabling
			// is re-evaluated on every settings change.
			if ((info & ProgramSettingsInfoChanged.SettingsChanged.DisplayChanged) != 0)
			{
				this.SetDisplayColors();
			}

			this.toolStrip.Enabled = !this.viewPresenter.IsReadOnly;
			this.lstTasks.Enabled = !this.viewPresenter.IsReadOnly;
		}

		/// <summary>
		/// Rebuilds the list from scratch between BeginUpdate and EndUpdate. A task is listed only
		/// if its owner's ID equals the selected person's ID. With showComplete false, only tasks
		/// whose IsComplete is false pass. Example: with the filter off, a complete task is skipped
		/// and an open one is added. After sorting, the presenter's Current task is selected if it
		/// is listed, otherwise the first item.
		/// </summary>
		public void RefreshTasks()
		{
			refreshingList = true;
			this.lstTasks.BeginUpdate();

			// Always clear.
			this.lstTasks.Items.Clear();

			// Load the tasks into the list
			if (this.viewPresenter.HasTasks)
			{
				foreach (ITask task in this.viewPresenter.TaskList)
				{
					// Make sure the person is the same in the task.
					if (((IPerson)task.Owner).ID == this.viewPresenter.SelectedPerson.ID)
					{
						// Show open tasks if checked.
						if (this.showComplete || (!this.showComplete && this.showComplete == task.IsComplete))
						{
							// Five empty strings create sub-items 0 to 4 up front, because
							// UpdateListItem writes to SubItems[1] through [4] by index.
							ListViewItem item = new ListViewItem(new string[] { "", "", "", "", "" });

							this.UpdateListItem(item, task);

							this.lstTasks.Items.Add(item);
						}
					}
				}
				this.lstTasks.Sort();

				if (this.lstTasks.Items.Count > 0)
				{
					// Initially select first Item in list, make visible
					ListViewItem item = this.lstTasks.Items[0];
					if (this.viewPresenter.Current != null)
					{
						item = FindTaskInList(this.viewPresenter.Current);
						if (item == null)
							item = this.lstTasks.Items[0];
					}

					SelectListItem(item);
				}
			}

			this.lstTasks.EndUpdate();
			this.lstTasks.Focus();

            // Runs after the rebuild, so button states and the empty-list hint reflect the new
            // item count and selection.
            this.EnableTaskControls();

			refreshingList = false;
		}

		protected override void OnLoad(EventArgs args)
		{
			// Called before base.OnLoad, so the presenter must already be set when the control
			// first loads.
			this.EnableTaskControls();

			base.OnLoad(args);
		}

		protected override void OnSizeChanged(EventArgs args)
		{
			base.OnSizeChanged(args);

			// Each resize reapplies the saved widths and recomputes the description column so it
			// fills the new width.
			this.LoadColumnWidths();
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				if (this.viewPresenter != null)
				{
					// The view owns the presenter and disposes it with itself. components also
					// owns imageList, contextMenu and the lazily created _enlargedImageList.
					this.viewPresenter.Dispose();
					this.viewPresenter = null;
				}

				if (components != null)
				{
					components.Dispose();
					components = null;
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Description text is the task's RTF reduced to plain text. Category, due date and created
		/// date are filled only in detailed mode. Categories are joined with TaskCategorySeparator,
		/// so ["A","B"] becomes "A", separator, "B", and a task without categories gets an empty
		/// cell. Tag holds the task, which every handler reads back.
		/// </summary>
		private void UpdateListItem(ListViewItem item, ITask task)
		{
			item.SubItems[1].Text = RtfUtils.RtfToText(task.Text, stripSubText: true);
            if (isDetailed)
			{
				item.SubItems[2].Text = string.Empty;
				foreach (string category in task.Categories)
				{
					if (!string.IsNullOrEmpty(item.SubItems[2].Text))
						item.SubItems[2].Text += GlobalStrings.TaskCategorySeparator;
					item.SubItems[2].Text += category;
				}

				item.SubItems[3].Text = task.DueDate.HasValue ? task.DueDate.Value.ToShortDateString() : string.Empty;

				item.SubItems[4].Text = task.CreateDate.ToShortDateString();
			}

			item.ImageIndex = task.Priority;
			item.Checked = task.IsComplete;
			item.ToolTipText = task.IsComplete ? GlobalStrings.TaskStatusComplete : GlobalStrings.TaskStatusNotComplete;
			item.Tag = task;

            // Priority 0 goes to group 2 and priority 2 to group 4; every other value, including
            // 1, goes to group 3.
            if (task.Priority == 0)
                item.Group = this.lstTasks.Groups[2];
            else if (task.Priority == 2)
                item.Group = this.lstTasks.Groups[4];
            else
                item.Group = this.lstTasks.Groups[3];
		}

		/// <summary>
		/// Linear scan comparing IDs as int, so a different ITask instance with the same ID still
		/// matches. Returns null when no listed item has that ID.
		/// </summary>
		private ListViewItem FindTaskInList(ITask task)
		{
			foreach (ListViewItem item in this.lstTasks.Items)
			{
				if ((int)((ITask)item.Tag).ID == (int)task.ID)
				{
					return item;
				}
			}

			return null;
		}

		/// <summary>
		/// A null item is ignored, which lets callers pass FindTaskInList's result straight in.
		/// </summary>
		private void SelectListItem(ListViewItem item)
		{
			if (item != null)
			{
				item.Selected = true;
				item.Focused = true;
				this.lstTasks.EnsureVisible(item.Index);
			}
		}

		/// <summary>
		/// Edit, delete and print need a selected item. Grouping needs at least one listed item.
		/// The "add a task" hint panel shows only when the list is empty. Delete-all-complete is
		/// enabled only while completed tasks are shown and at least one task in the presenter's
		/// TaskList is complete; the scan stops at the first one.
		/// </summary>
		private void EnableTaskControls()
		{
			bool any = this.lstTasks.Items.Count > 0;
			bool selection = this.lstTasks.SelectedItems.Count > 0;

			this.tsbEdit.Enabled = selection;
			this.tsbDelete.Enabled = selection;
			this.tsbPrint.Enabled = selection; 

			this.tsbGroup.Enabled = any;

			this.panelWhatToDo.Visible = !any;

			this.tsbView.Enabled = this.viewPresenter.HasTasks;
			this.tsbDeleteAllComplete.Enabled = false;
			if (this.showComplete && this.viewPresenter.HasTasks)
			{
				foreach (ITask task in this.viewPresenter.TaskList)
				{
					if (task.IsComplete)
					{
						this.tsbDeleteAllComplete.Enabled = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Invalidates the list and toolbar so the new colors show without waiting for another
		/// repaint.
		/// </summary>
		private void SetDisplayColors()
		{
			this.lstTasks.BackColor = SystemColors.Window;
			this.lstTasks.Invalidate();

			this.panelWhatToDo.BackColor = Settings.Default.ControlLightColor;
			this.lblAddTaskTitle.ForeColor = Settings.Default.ControlTextSoft;
			this.lblAddTask.ForeColor = Settings.Default.ControlTextSoft;

			this.toolStrip.Invalidate();
		}

		/// <summary>
		/// Writes every column width in column order, comma-separated, e.g. widths 40, 250, 100,
		/// 80, 80 give "40,250,100,80,80".
		/// </summary>
		private void SaveColumnWidths()
		{
			StringBuilder widths = new StringBuilder();

			foreach (ColumnHeader column in this.lstTasks.Columns)
			{
				if (widths.Length > 0)
					widths.Append(",");

				widths.Append(column.Width);
			}

			Properties.Settings.Default.TaskTabViewColumnWidths = widths.ToString();
		}

		/// <summary>
		/// Applies saved widths by position and ignores entries beyond the column count. A
		/// malformed number throws, and the empty catch keeps any widths already set. The checkbox
		/// column is then forced to 40, or scaled when enlarged: with LargeScale 1.3, (int)(0.5 +
		/// 52.0) gives 52. Description takes the remainder, e.g. a 600-pixel list, not detailed, a
		/// 17-pixel scrollbar: 600 - 40 - 17 - 4 = 539.
		/// </summary>
		private void LoadColumnWidths()
		{
			try
			{
				if (!string.IsNullOrEmpty(Properties.Settings.Default.TaskTabViewColumnWidths))
				{
					string[] widths = Properties.Settings.Default.TaskTabViewColumnWidths.Split(',');

					for (int i = 0; i < widths.Length; i++)
					{
						if (i < this.lstTasks.Columns.Count)
							this.lstTasks.Columns[i].Width = int.Parse(widths[i]);
					}
				}
			}
			catch { }

			this.colCheckbox.Width = 40;

			if (Enlarged)
			{
				colCheckbox.Width = (int)(0.5 + colCheckbox.Width * LargeScale);
			}

			if (this.isDetailed)
				this.colDescription.Width = this.lstTasks.Width - this.colCheckbox.Width - this.colCategory.Width - this.colDueDate.Width - this.colSysDate.Width - SystemInformation.VerticalScrollBarWidth - 4;
			else
				this.colDescription.Width = this.lstTasks.Width - this.colCheckbox.Width - SystemInformation.VerticalScrollBarWidth - 4;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Checked here as well as by disabling the toolbar, because the context-menu item routes
		/// to this handler too.
		/// </summary>
		private void tsbAdd_Click(object sender, EventArgs e)
		{
			if (!this.viewPresenter.IsReadOnly)
			{
				this.viewPresenter.CreateTask();
			}
		}

		/// <summary>
		/// Also reached from double-click and the Return key; the sender and event args are not
		/// used.
		/// </summary>
		private void tsbEdit_Click(object sender, EventArgs e)
		{
			if (this.lstTasks.SelectedItems.Count > 0)
			{
				this.viewPresenter.EditTask(this.lstTasks.SelectedItems[0].Tag as ITask);
			}
		}

		/// <summary>
		/// Asks for confirmation using the task's plain-text description. MultiSelect is off, so at
		/// most one item is selected and only the first is used.
		/// </summary>
		private void tsbDelete_Click(object sender, EventArgs e)
		{
			if (this.lstTasks.SelectedItems.Count > 0)
			{
				ITask task = this.lstTasks.SelectedItems[0].Tag as ITask;

				if (MessageBox.Show(string.Format(GlobalStrings.DeleteTaskConfirmation, RtfUtils.RtfToText(task.Text, stripSubText: true)),
					GlobalStrings.DeleteTaskTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					this.viewPresenter.RemoveTask(task);
				}
			}
		}

		/// <summary>
		/// Collects the checked items, which are the complete tasks currently listed for the
		/// selected person. They are passed to the presenter in one RemoveTasks call after a single
		/// confirmation.
		/// </summary>
		private void tsbDeleteAllComplete_Click(object sender, EventArgs e)
		{
			if (this.lstTasks.CheckedItems.Count > 0)
			{
				if (MessageBox.Show(GlobalStrings.DeleteTaskCompletedConfirmation,
					GlobalStrings.DeleteTaskCompletedTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					List<ITask> tasks = new List<ITask>(this.lstTasks.CheckedItems.Count);

					foreach (ListViewItem item in this.lstTasks.CheckedItems)
					{
						tasks.Add(item.Tag as ITask);
					}

					this.viewPresenter.RemoveTasks(tasks);
				}
			}
		}

		/// <summary>
		/// The menu item toggles the toolbar button's Checked and then reuses its handler, so the
		/// button's state stays the single source for ShowGroups.
		/// </summary>
		private void mnuGroup_Click(object sender, EventArgs e)
		{
			this.tsbGroup.Checked = !this.tsbGroup.Checked;
			this.tsbGroup_Click(sender, e);
		}

		/// <summary>
		/// tsbGroup has CheckOnClick, so its Checked value has already flipped when this runs.
		/// </summary>
		private void tsbGroup_Click(object sender, EventArgs e)
		{
			this.lstTasks.ShowGroups = this.tsbGroup.Checked;

			RefreshTasks();
		}

		/// <summary>
		/// The drop-down button's text is set to the chosen filter's text, then the list is
		/// rebuilt.
		/// </summary>
		private void tsbShowAll_Click(object sender, EventArgs e)
		{
			this.showComplete = true;
			this.tsbShowAll.Checked = this.showComplete;
			this.tsbShowUncomplete.Checked = !this.showComplete;
			this.tsbView.Text = this.tsbShowAll.Text;

			RefreshTasks();
		}

		private void tsbShowUncomplete_Click(object sender, EventArgs e)
		{
			this.showComplete = false;
			this.tsbShowAll.Checked = this.showComplete;
			this.tsbShowUncomplete.Checked = !this.showComplete;
			this.tsbView.Text = tsbShowUncomplete.Text;

			RefreshTasks();
		}

		private void tsbPrint_Click(object sender, EventArgs e)
		{
			// tsbShowAll.Checked always mirrors showComplete, so printing follows the current
			// filter.
			this.viewPresenter.PrintTaskList(this.tsbShowAll.Checked);
		}

		/// <summary>
		/// Item states are rebuilt each time the menu opens. Read-only disables every editing item.
		/// Otherwise delete-all-complete follows the same rule as the toolbar button. Group and
		/// filter checks mirror the list and showComplete, and the filter submenu appears only in
		/// detailed mode.
		/// </summary>
		private void contextMenu_Opening(object sender, CancelEventArgs e)
		{
			bool any = this.lstTasks.Items.Count > 0;
			bool selection = this.lstTasks.SelectedItems.Count > 0;

			if (this.viewPresenter.IsReadOnly)
			{
				this.menuAddTask.Enabled = false;
				this.menuDeleteAllCompleteTasks.Enabled = false;
				this.menuEditTask.Enabled = false;
				this.menuDeleteTask.Enabled = false;
			}
			else
			{
				this.menuAddTask.Enabled = true;
				this.menuEditTask.Enabled = selection;
				this.menuDeleteTask.Enabled = selection;
				this.menuDeleteAllCompleteTasks.Enabled = false;

				if (this.showComplete)
				{
					foreach (ITask task in this.viewPresenter.TaskList)
					{
						if (task.IsComplete)
						{
							this.menuDeleteAllCompleteTasks.Enabled = true;
							break;
						}
					}
				}
			}

			this.menuShowGroups.Checked = this.lstTasks.ShowGroups;
			this.menuShowAll.Checked = this.showComplete;
			this.menuShowUncompleted.Checked = !this.showComplete;

			this.menuShowGroups.Enabled = any;
			this.menuFilterTaskList.Visible = this.isDetailed;
		}

		#region Task List Event Handlers
		/// <summary>
		/// Sends a completion change to the presenter only when the last mouse-down or click point
		/// lies inside the first sub-item narrowed to the checkbox column's width. For checks
		/// elsewhere in the row, the task is left alone, and the draw handler resets Checked to
		/// match the task.
		/// </summary>
		private void lstTasks_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if (!this.refreshingList && e.Item != null)
			{
				// Determine whether the click was on the check-box or not. If the click wasn't in the check
				// box do nothing, but restore the checkmark to the old state.
				Rectangle clickRect = this.lstTasks.Items[e.Item.Index].SubItems[0].Bounds;
				clickRect.Width = this.colCheckbox.Width;
				if (clickRect.Contains(this._clickLocation))
				{
					ITask task = e.Item.Tag as ITask;
					viewPresenter.TaskCompleted(task, e.Item.Checked);
				}
			}
		}

		/// <summary>
		/// Clicking the active sort column flips its order. A new column starts ascending and is
		/// saved as the default sort column. The selected task is remembered first and reselected
		/// by ID after sorting.
		/// </summary>
		private void lstTasks_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Hang on to current selection
			ITask currentTask = null;
			if (this.lstTasks.SelectedItems.Count != 0)
				currentTask = lstTasks.SelectedItems[0].Tag as ITask;

			// Set the sort column to the new column.
			if (e.Column == this.columnSorter.Column)
			{
				// Reverse the current sort direction for this column.
				if (this.columnSorter.Order == SortOrder.Ascending)
					this.columnSorter.Order = SortOrder.Descending;
				else
					this.columnSorter.Order = SortOrder.Ascending;
			}
			else
			{
				// Set the column number that is to be sorted; default to ascending.
				this.columnSorter.Column = e.Column;
				this.columnSorter.Order = SortOrder.Ascending;
				Properties.Settings.Default.TaskSortColumn = e.Column;
			}

			// Perform the sort with these new sort options.
			this.lstTasks.BeginUpdate();
			this.lstTasks.Sort();

			// If we have a selected guy, reselect
			if (currentTask != null)
			{
				ListViewItem item = FindTaskInList(currentTask);
				if (item != null)
					SelectListItem(item);
			}

			this.lstTasks.EndUpdate();
		}

		/// <summary>
		/// Column 0 paints the checkbox from task.IsComplete, not from the item's own state, and
		/// first resyncs item.Checked to match. The priority icon is placed one image width to the
		/// right of the checkbox point, e.g. 16 pixels for a 16-pixel icon. Other columns fill the
		/// background and draw the text inset 4 pixels; the created-date column also loses 4 pixels
		/// on the right.
		/// </summary>
		private void lstTasks_DrawListSubItem(object sender, DrawThemedListViewSubItemEventArgs e)
		{
			ITask task = e.Item.Tag as ITask;
			if (task == null)
				return;

			// Draw columns
			if (e.ColumnIndex == 0)
			{
				// Make sure our check state is what the task says.
				if (task.IsComplete != e.Item.Checked)
				{
					e.Item.Checked = task.IsComplete;
				}

				// Draw checkbox
				CheckBoxState state = task.IsComplete ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
				Rectangle checkPoint = e.Bounds;
				checkPoint.X += 4;
				// Large fonts or enlarged mode shift the checkbox down 3 pixels instead of 1.
				checkPoint.Y += (Settings.Default.LargeFonts || Enlarged) ? 3 : 1;

                if (Enlarged)
                {
                    EoteUtils.DrawCheckbox(e.Graphics, checkPoint.Location, state, LargeScale, LargeScale);
                }
                else
                {
                    CheckBoxRenderer.DrawCheckBox(e.Graphics, checkPoint.Location, state);
                }

				// Draw image.
                Image priorityImage = (Enlarged ? _enlargedImageList : imageList).Images[task.Priority];
				Rectangle p1Rect = checkPoint;
				p1Rect.X += priorityImage.Width;
				p1Rect.Y -= 1;
				p1Rect.Width = priorityImage.Width;
				p1Rect.Height = priorityImage.Height;

				this.lstTasks.DrawImage(e.Graphics, p1Rect, e.BackColor, priorityImage, e.Item.Selected);
			}
			else
			{
				Rectangle textRect = e.Bounds;
				textRect.X += 4;

				if (e.ColumnIndex == this.colSysDate.Index)
					textRect.Width -= 4;

				this.lstTasks.FillRectangle(e.Graphics, e.Bounds, e.BackColor);
				this.lstTasks.DrawText(e.Graphics, textRect, e.ForeColor, e.SubItem.Text);
			}
		}

		private void lstTasks_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.EnableTaskControls();
		}

		/// <summary>
		/// Wired to both MouseDown and MouseClick, so the stored point is current when ItemChecked
		/// runs its hit test.
		/// </summary>
		private void lstTasks_MouseClick(object sender, MouseEventArgs e)
		{
			this._clickLocation = e.Location;
		}

		/// <summary>
		/// In read-only mode a user check is cancelled by restoring the current value. During a
		/// refresh the change is allowed, so RefreshTasks can set the checkmarks.
		/// </summary>
		private void lstTasks_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (!refreshingList)
			{
				// Cancel any check entirely.
				if (viewPresenter.IsReadOnly)
				{
					e.NewValue = e.CurrentValue;
				}
			}
		}

		private void lstTasks_DoubleClick(object sender, EventArgs e)
		{
			if (!this.viewPresenter.IsReadOnly)
			{
				tsbEdit_Click(sender, e);
			}
		}

		/// <summary>
		/// Return takes the double-click path, so it also edits only when not read-only.
		/// </summary>
		private void lstTasks_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				lstTasks_DoubleClick(this, null);
			}
		}

		/// <summary>
		/// Delete is handled on key-up and goes through the same confirmation as the toolbar
		/// button.
		/// </summary>
		private void lstTasks_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				tsbDelete_Click(this, null);
			}
		}

		/// <summary>
		/// Saving waits until the list's handle is created, so width changes made during
		/// initialization do not overwrite the stored setting.
		/// </summary>
		private void lstTasks_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			if (this.lstTasks.Created)
				SaveColumnWidths();
		}
		#endregion
		#endregion

		private void lblAddTaskTitle_Click(object sender, EventArgs e)
		{
			// Set focus to the list in case people have clicked on hint text.
			lstTasks.Focus();
		}

		#region Enlarged Fonts
		/// <summary>
		/// Set by Enlarge before LoadColumnWidths runs, so the checkbox column is scaled; also read
		/// by the draw handler.
		/// </summary>
		public bool Enlarged { get; private set; }
		/// <summary>
		/// Horizontal scale from the toolbar's normal font to its enlarged font; used to size the
		/// checkbox column and the enlarged checkbox.
		/// </summary>
		private float LargeScale { get; set; }
		/// <summary>
		/// Original states recorded by Enlarge and consumed by Reduce. Reduce clears them, which
		/// lets Enlarge run again.
		/// </summary>
		private Dictionary<Control, EoteUtils.CtrlState> _ctrlOriginalData;
		private Dictionary<ToolStripItem, EoteUtils.ToolStripItemState> _toolStripOriginalData;
		private Dictionary<ToolStripItem, Image> _toolStripResourceEnlargedImages;
		private Dictionary<ToolStripItem, Image> _toolStripOriginalImages;

		/// <summary>
		/// Must alternate with Reduce: the state dictionaries use Add, which throws
		/// ArgumentException if a control is already recorded. The five buttons that have 32-pixel
		/// resources get those images without text scaling, and their old images are kept. The
		/// group and view buttons are scaled with their text adjusted instead.
		/// </summary>
		public void Enlarge()
		{
			// Remember original size and position of controls.
			if (_ctrlOriginalData == null) { _ctrlOriginalData = new Dictionary<Control, EoteUtils.CtrlState>(); }
			if (_toolStripOriginalImages == null) { _toolStripOriginalImages = new Dictionary<ToolStripItem, Image>(); }

			// Special images for the tool strip.
			if (_toolStripResourceEnlargedImages == null)
			{
				_toolStripResourceEnlargedImages = new Dictionary<ToolStripItem, Image>()
				{
					{ this.tsbAdd, GlobalResources.task_new_32 },
					{ this.tsbEdit, GlobalResources.EditFactPencilIcon_32 },
					{ this.tsbDelete, GlobalResources.tb_delete_32 },
					{ this.tsbDeleteAllComplete, GlobalResources.task_delete_completed_32 },
					{ this.tsbPrint, GlobalResources.print_sm_32 },
				};
			}

			// Remember original size and position.
			_ctrlOriginalData.Add(this.toolStrip, new EoteUtils.CtrlState(this.toolStrip));
			_ctrlOriginalData.Add(this.lstTasks, new EoteUtils.CtrlState(this.lstTasks));
			_ctrlOriginalData.Add(this.panelWhatToDo, new EoteUtils.CtrlState(this.panelWhatToDo));
			_ctrlOriginalData.Add(this.lblAddTask, new EoteUtils.CtrlState(this.lblAddTask));
			_ctrlOriginalData.Add(this.lblAddTaskTitle, new EoteUtils.CtrlState(this.lblAddTaskTitle));

			// Remember original tool strip item sizes and positions.
			if (_toolStripOriginalData == null) { _toolStripOriginalData = new Dictionary<ToolStripItem, EoteUtils.ToolStripItemState>(); }
			foreach (ToolStripItem item in this.EnumerateToolStripItems())
			{
				_toolStripOriginalData.Add(item, new EoteUtils.ToolStripItemState(item));
			}

			// Set up local variables.
			Font enlargedFont = EoteUtils.GetEnlargedFont(this.toolStrip.Font);
			float hScale, vScale, hScale2, vScale2;
			EoteUtils.MeasureScale(enlargedFont, this.toolStrip.Font, out hScale, out vScale);

			// Large image list.
            if (_enlargedImageList == null)
            {
                _enlargedImageList = new ImageList(components);
                _enlargedImageList.ColorDepth = ColorDepth.Depth24Bit;
                _enlargedImageList.TransparentColor = Color.Transparent;
                _enlargedImageList.ImageSize = GlobalResources.priority_high_32.Size;
                _enlargedImageList.Images.Add(GlobalResources.priority_high_32);
                _enlargedImageList.Images.Add(GlobalResources.priority_medium_32);
                _enlargedImageList.Images.Add(GlobalResources.priority_low_32);
            }

			// hScale is captured here because the later MeasureScale call overwrites it.
			this.LargeScale = hScale;

			// Enlarge tool strip first.
			this.toolStrip.Font = enlargedFont;
			EoteUtils.ScaleH(this.toolStrip, hScale, vScale);		// Adjust the width of the tool strip.

			foreach (ToolStripItem item in this.EnumerateToolStripItems())
			{
				item.Font = enlargedFont;

				Image replacement;
				if (_toolStripResourceEnlargedImages.TryGetValue(item, out replacement))
				{
					EoteUtils.ScaleWH(item, hScale, hScale, adjustText: false);
					item.ImageScaling = ToolStripItemImageScaling.None;
					_toolStripOriginalImages[item] = item.Image;
					item.Image = replacement;
				}
				else
				{
					item.ImageScaling = ToolStripItemImageScaling.None;
					EoteUtils.ScaleWH(item, hScale, hScale, adjustText: true);
				}
			}

			// Enlarge title.
			Font enlargedTitleFont = EoteUtils.GetEnlargedFont(this.lblAddTaskTitle.Font);
			EoteUtils.MeasureScale(enlargedTitleFont, this.lblAddTaskTitle.Font, out hScale2, out vScale2);
			this.lblAddTaskTitle.Font = enlargedTitleFont;
			EoteUtils.ScaleWH(this.lblAddTaskTitle, hScale2, vScale2);

			// Enlarge message ("click here...").
			Font enlargedMsgFont = EoteUtils.GetEnlargedFont(this.lblAddTask.Font);
			EoteUtils.MeasureScale(enlargedMsgFont, this.lblAddTask.Font, out hScale2, out vScale2);
			this.lblAddTask.Font = enlargedMsgFont;

			// Move the lblAddTask
			EoteUtils.ScaleWH(this.lblAddTask, hScale2, vScale2);
			// The message label is placed 8 pixels below the enlarged title's bottom edge so the
			// two do not overlap.
			this.lblAddTask.Location = new Point(
				this.lblAddTask.Location.X,
				this.lblAddTaskTitle.Bottom + 8);

			// Ask the list view to enlarge itself.
			Font enlargedListFont = EoteUtils.GetEnlargedFont(this.lstTasks.Font);
			EoteUtils.MeasureScale(enlargedFont, this.lstTasks.Font, out hScale, out vScale);

			// Enlarged is set after the list enlarges and before LoadColumnWidths, which reads it
			// when sizing the checkbox column.
			this.lstTasks.Enlarge();
			this.Enlarged = true;

			// Make sure the detail panel's text enlarges.
			this.lstTasks.Font = enlargedListFont;

			// Fixup the column size.
			LoadColumnWidths();
		}

		/// <summary>
		/// Clears Enlarged first, then restores each recorded control and toolbar item and disposes
		/// its saved state. Original images are put back before the item's state is restored.
		/// Clearing the dictionaries allows a later Enlarge.
		/// </summary>
		public void Reduce()
		{
			this.Enlarged = false;

			// Ask detail view to do the same.
			this.lstTasks.Reduce();

			// Restore the dimension of the Controls.
			if (_ctrlOriginalData != null)
			{
				foreach (KeyValuePair<Control, FTM.Shared.Controls.EoteUtils.CtrlState> pair in _ctrlOriginalData)
				{
					pair.Value.Restore(pair.Key);
					pair.Value.Dispose();
				}
				_ctrlOriginalData.Clear();
			}

			// Restore the toolstrip items.
			if (_toolStripOriginalData != null)
			{
				foreach (KeyValuePair<ToolStripItem, EoteUtils.ToolStripItemState> pair in _toolStripOriginalData)
				{
					Image originalImage;
					if (_toolStripOriginalImages.TryGetValue(pair.Key, out originalImage))
					{
						pair.Key.Image = originalImage;
					}

					pair.Value.Restore(pair.Key);
					pair.Value.Dispose();
				}

				_toolStripOriginalData.Clear();
				_toolStripOriginalImages.Clear();
			}

			// Revert to auto sizing.
			foreach (ToolStripItem item in this.EnumerateToolStripItems())
			{
				// All seven items go back to SizeToFit, since Enlarge set every one of them to
				// None.
				item.ImageScaling = ToolStripItemImageScaling.SizeToFit;
			}
		}

		/// <summary>
		/// The seven toolbar items in toolbar order; Enlarge and Reduce both use this sequence.
		/// </summary>
		private IEnumerable<ToolStripItem> EnumerateToolStripItems()
		{
			yield return this.tsbAdd;
			yield return this.tsbEdit;
			yield return this.tsbDelete;
			yield return this.tsbDeleteAllComplete;
			yield return this.tsbGroup;
			yield return this.tsbView;
			yield return this.tsbPrint;
		}
		#endregion

		#region Designer
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskTabView));
			this.lblAddTask = new System.Windows.Forms.Label();
			this.panelWhatToDo = new System.Windows.Forms.Panel();
			this.lblAddTaskTitle = new System.Windows.Forms.Label();
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuAddTask = new System.Windows.Forms.ToolStripMenuItem();
			this.menuEditTask = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDeleteTask = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDeleteAllCompleteTasks = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuShowGroups = new System.Windows.Forms.ToolStripMenuItem();
			this.menuFilterTaskList = new System.Windows.Forms.ToolStripMenuItem();
			this.menuShowAll = new System.Windows.Forms.ToolStripMenuItem();
			this.menuShowUncompleted = new System.Windows.Forms.ToolStripMenuItem();
			this.lstTasks = new ThemedTaskListView();
			this.colCheckbox = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.colDescription = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.colCategory = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.colDueDate = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.colSysDate = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.toolStrip = new FTM.Shared.Controls.ToolStripEx();
			this.tsbAdd = ((System.Windows.Forms.ToolStripButton)(new System.Windows.Forms.ToolStripButton()));
			this.tsbEdit = ((System.Windows.Forms.ToolStripButton)(new System.Windows.Forms.ToolStripButton()));
			this.tsbDelete = ((System.Windows.Forms.ToolStripButton)(new System.Windows.Forms.ToolStripButton()));
			this.tsbDeleteAllComplete = ((System.Windows.Forms.ToolStripButton)(new System.Windows.Forms.ToolStripButton()));
			this.tsbGroup = ((System.Windows.Forms.ToolStripButton)(new System.Windows.Forms.ToolStripButton()));
			this.tsbView = ((System.Windows.Forms.ToolStripDropDownButton)(new System.Windows.Forms.ToolStripDropDownButton()));
			this.tsbShowAll = ((System.Windows.Forms.ToolStripMenuItem)(new System.Windows.Forms.ToolStripMenuItem()));
			this.tsbShowUncomplete = ((System.Windows.Forms.ToolStripMenuItem)(new System.Windows.Forms.ToolStripMenuItem()));
			this.tsbPrint = ((System.Windows.Forms.ToolStripButton)(new System.Windows.Forms.ToolStripButton()));
			this.panelWhatToDo.SuspendLayout();
			this.contextMenu.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblAddTask
			// 
			resources.ApplyResources(this.lblAddTask, "lblAddTask");
			this.lblAddTask.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblAddTask.ForeColor = System.Drawing.Color.DarkGray;
			this.lblAddTask.Name = "lblAddTask";
			this.lblAddTask.Click += new System.EventHandler(this.lblAddTaskTitle_Click);
			// 
			// panelWhatToDo
			// 
			this.panelWhatToDo.Controls.Add(this.lblAddTaskTitle);
			this.panelWhatToDo.Controls.Add(this.lblAddTask);
			resources.ApplyResources(this.panelWhatToDo, "panelWhatToDo");
			this.panelWhatToDo.Name = "panelWhatToDo";
			// 
			// lblAddTaskTitle
			// 
			resources.ApplyResources(this.lblAddTaskTitle, "lblAddTaskTitle");
			this.lblAddTaskTitle.AutoEllipsis = true;
			this.lblAddTaskTitle.ForeColor = System.Drawing.Color.DarkGray;
			this.lblAddTaskTitle.Name = "lblAddTaskTitle";
			this.lblAddTaskTitle.Click += new System.EventHandler(this.lblAddTaskTitle_Click);
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAddTask,
            this.menuEditTask,
            this.menuDeleteTask,
            this.menuDeleteAllCompleteTasks,
            this.toolStripMenuItem1,
            this.menuShowGroups,
            this.menuFilterTaskList});
			this.contextMenu.Name = "contextMenu";
			resources.ApplyResources(this.contextMenu, "contextMenu");
			this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
			// 
			// menuAddTask
			// 
			this.menuAddTask.Name = "menuAddTask";
			resources.ApplyResources(this.menuAddTask, "menuAddTask");
			this.menuAddTask.Click += new System.EventHandler(this.tsbAdd_Click);
			// 
			// menuEditTask
			// 
			this.menuEditTask.Name = "menuEditTask";
			resources.ApplyResources(this.menuEditTask, "menuEditTask");
			this.menuEditTask.Click += new System.EventHandler(this.tsbEdit_Click);
			// 
			// menuDeleteTask
			// 
			this.menuDeleteTask.Name = "menuDeleteTask";
			resources.ApplyResources(this.menuDeleteTask, "menuDeleteTask");
			this.menuDeleteTask.Click += new System.EventHandler(this.tsbDelete_Click);
			// 
			// menuDeleteAllCompleteTasks
			// 
			this.menuDeleteAllCompleteTasks.Name = "menuDeleteAllCompleteTasks";
			resources.ApplyResources(this.menuDeleteAllCompleteTasks, "menuDeleteAllCompleteTasks");
			this.menuDeleteAllCompleteTasks.Click += new System.EventHandler(this.tsbDeleteAllComplete_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// menuShowGroups
			// 
			this.menuShowGroups.Name = "menuShowGroups";
			resources.ApplyResources(this.menuShowGroups, "menuShowGroups");
			this.menuShowGroups.Click += new System.EventHandler(this.mnuGroup_Click);
			// 
			// menuFilterTaskList
			// 
			this.menuFilterTaskList.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuShowAll,
            this.menuShowUncompleted});
			this.menuFilterTaskList.Name = "menuFilterTaskList";
			resources.ApplyResources(this.menuFilterTaskList, "menuFilterTaskList");
			// 
			// menuShowAll
			// 
			this.menuShowAll.Name = "menuShowAll";
			resources.ApplyResources(this.menuShowAll, "menuShowAll");
			this.menuShowAll.Click += new System.EventHandler(this.tsbShowAll_Click);
			// 
			// menuShowUncompleted
			// 
			this.menuShowUncompleted.Name = "menuShowUncompleted";
			resources.ApplyResources(this.menuShowUncompleted, "menuShowUncompleted");
			this.menuShowUncompleted.Click += new System.EventHandler(this.tsbShowUncomplete_Click);
			// 
			// lstTasks
			// 
			resources.ApplyResources(this.lstTasks, "lstTasks");
			this.lstTasks.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstTasks.CheckBoxes = true;
			this.lstTasks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colCheckbox,
            this.colDescription,
            this.colCategory,
            this.colDueDate,
            this.colSysDate});
			this.lstTasks.ContextMenuStrip = this.contextMenu;
			this.lstTasks.FullRowSelect = true;
			this.lstTasks.HideSelection = false;
			this.lstTasks.MultiSelect = false;
			this.lstTasks.Name = "lstTasks";
			this.lstTasks.OwnerDraw = true;
			this.lstTasks.ShowItemToolTips = true;
			this.lstTasks.SmallImageList = this.imageList;
			this.lstTasks.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lstTasks.UseCompatibleStateImageBehavior = false;
			this.lstTasks.UseThemedColor = true;
			this.lstTasks.View = System.Windows.Forms.View.Details;
			this.lstTasks.DrawListSubItem += new System.EventHandler<FTM.Shared.Controls.DrawThemedListViewSubItemEventArgs>(this.lstTasks_DrawListSubItem);
			this.lstTasks.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstTasks_ColumnClick);
			this.lstTasks.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lstTasks_ColumnWidthChanged);
			this.lstTasks.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstTasks_ItemCheck);
			this.lstTasks.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lstTasks_ItemChecked);
			this.lstTasks.SelectedIndexChanged += new System.EventHandler(this.lstTasks_SelectedIndexChanged);
			this.lstTasks.DoubleClick += new System.EventHandler(this.lstTasks_DoubleClick);
			this.lstTasks.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstTasks_KeyDown);
			this.lstTasks.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstTasks_KeyUp);
			this.lstTasks.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lstTasks_MouseClick);
			this.lstTasks.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstTasks_MouseClick);
			// 
			// colCheckbox
			// 
			resources.ApplyResources(this.colCheckbox, "colCheckbox");
			// 
			// colDescription
			// 
			resources.ApplyResources(this.colDescription, "colDescription");
			// 
			// colCategory
			// 
			resources.ApplyResources(this.colCategory, "colCategory");
			// 
			// colDueDate
			// 
			resources.ApplyResources(this.colDueDate, "colDueDate");
			// 
			// colSysDate
			// 
			resources.ApplyResources(this.colSysDate, "colSysDate");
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
            this.tsbDeleteAllComplete,
            this.tsbGroup,
            this.tsbView,
            this.tsbPrint});
			resources.ApplyResources(this.toolStrip, "toolStrip");
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.toolStrip.SuppressHighlighting = false;
			this.toolStrip.TabStop = true;
			// 
			// tsbAdd
			// 
			resources.ApplyResources(this.tsbAdd, "tsbAdd");
			this.tsbAdd.Name = "tsbAdd";
			this.tsbAdd.Click += new System.EventHandler(this.tsbAdd_Click);
			// 
			// tsbEdit
			// 
			this.tsbEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbEdit, "tsbEdit");
			this.tsbEdit.Name = "tsbEdit";
			this.tsbEdit.Click += new System.EventHandler(this.tsbEdit_Click);
			// 
			// tsbDelete
			// 
			this.tsbDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbDelete, "tsbDelete");
			this.tsbDelete.Name = "tsbDelete";
			this.tsbDelete.Click += new System.EventHandler(this.tsbDelete_Click);
			// 
			// tsbDeleteAllComplete
			// 
			this.tsbDeleteAllComplete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbDeleteAllComplete, "tsbDeleteAllComplete");
			this.tsbDeleteAllComplete.Name = "tsbDeleteAllComplete";
			this.tsbDeleteAllComplete.Click += new System.EventHandler(this.tsbDeleteAllComplete_Click);
			// 
			// tsbGroup
			// 
			this.tsbGroup.CheckOnClick = true;
			this.tsbGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbGroup, "tsbGroup");
			this.tsbGroup.Name = "tsbGroup";
			this.tsbGroup.Click += new System.EventHandler(this.tsbGroup_Click);
			// 
			// tsbView
			// 
			this.tsbView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbShowAll,
            this.tsbShowUncomplete});
			resources.ApplyResources(this.tsbView, "tsbView");
			this.tsbView.Name = "tsbView";
			// 
			// tsbShowAll
			// 
			this.tsbShowAll.Name = "tsbShowAll";
			resources.ApplyResources(this.tsbShowAll, "tsbShowAll");
			this.tsbShowAll.Click += new System.EventHandler(this.tsbShowAll_Click);
			// 
			// tsbShowUncomplete
			// 
			this.tsbShowUncomplete.Name = "tsbShowUncomplete";
			resources.ApplyResources(this.tsbShowUncomplete, "tsbShowUncomplete");
			this.tsbShowUncomplete.Click += new System.EventHandler(this.tsbShowUncomplete_Click);
			// 
			// tsbPrint
			// 
			this.tsbPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbPrint, "tsbPrint");
			this.tsbPrint.Name = "tsbPrint";
			this.tsbPrint.Click += new System.EventHandler(this.tsbPrint_Click);
			// 
			// TaskTabView
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.panelWhatToDo);
			this.Controls.Add(this.lstTasks);
			this.Controls.Add(this.toolStrip);
			this.Name = "TaskTabView";
			resources.ApplyResources(this, "$this");
			this.panelWhatToDo.ResumeLayout(false);
			this.contextMenu.ResumeLayout(false);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private FTM.Shared.Controls.ToolStripEx toolStrip;
		private System.Windows.Forms.ToolStripButton tsbAdd;
		private System.Windows.Forms.ToolStripButton tsbEdit;
		private System.Windows.Forms.ToolStripButton tsbDelete;
		private ThemedTaskListView lstTasks;
		private System.Windows.Forms.ToolStripButton tsbGroup;
		private System.Windows.Forms.ToolStripButton tsbDeleteAllComplete;
		private System.Windows.Forms.ToolStripDropDownButton tsbView;
		private System.Windows.Forms.ToolStripMenuItem tsbShowAll;
		private System.Windows.Forms.ToolStripMenuItem tsbShowUncomplete;
		private System.Windows.Forms.Label lblAddTask;
		private System.Windows.Forms.Panel panelWhatToDo;
		private System.Windows.Forms.Label lblAddTaskTitle;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ToolStripMenuItem menuAddTask;
		private System.Windows.Forms.ToolStripMenuItem menuEditTask;
		private System.Windows.Forms.ToolStripMenuItem menuDeleteTask;
		private System.Windows.Forms.ToolStripMenuItem menuDeleteAllCompleteTasks;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem menuShowGroups;
		private System.Windows.Forms.ToolStripMenuItem menuFilterTaskList;
		private System.Windows.Forms.ToolStripMenuItem menuShowAll;
		private System.Windows.Forms.ToolStripMenuItem menuShowUncompleted;
		private System.Windows.Forms.ImageList imageList;
		/// <summary>
		/// Column order sets the sub-item indices used throughout: 0 checkbox, 1 description, 2
		/// category, 3 due date, 4 created date.
		/// </summary>
		private System.Windows.Forms.ColumnHeader colCheckbox;
		private System.Windows.Forms.ColumnHeader colDescription;
		private System.Windows.Forms.ColumnHeader colCategory;
		private System.Windows.Forms.ColumnHeader colDueDate;
		private System.Windows.Forms.ColumnHeader colSysDate;
		private System.Windows.Forms.ToolStripButton tsbPrint;
		#endregion
	}
}
