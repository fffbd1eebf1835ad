/*
 * Adds a hint column to the themed list view. Each row's hint sub-item carries a priority: High
 * for the selected row, Normal otherwise. Before a hint cell is drawn, DrawExtraHintImage gets a
 * 16-pixel square at the cell's right edge. The column indices of -1 mean there is no such column
 * until a subclass overrides them.
 */
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared.Controls.Hints;
using FTM.Shared.Services;
using MyFamily.Shared.Interfaces;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// A person list with a hints column: each row's hint cell asks the hint service for the
	/// person's hints, the selected row and rows in view first.
	/// </summary>
	public class HintListView : ThemedListView
	{
		public IHintService HintService { get; set; }

		public bool IsNetworkOnline { get; set; } = true;

		public bool IsPrivatized { get; set; }

		public virtual int ColorColumnIndex => -1;

		public virtual int HintColumnIndex => -1;

		public virtual PersonHintSubItem GetHintSubItem(IPerson person, int itemIndex, bool selected)
		{
			return new PersonHintSubItem(person) { Priority = selected ? HintPriority.High : HintPriority.Normal };
		}

		public void UpdateHintSubItem(IPerson person, ListViewItem item, bool selected)
		{
			// Returns when the row has no sub-item at the hint column, for example index 5 on a
			// row with 3 sub-items.
			if (item == null || HintColumnIndex < 0 || HintColumnIndex >= item.SubItems.Count)
				return;
			if (item.SubItems[HintColumnIndex] is PersonHintSubItem hint)
				hint.Priority = selected ? HintPriority.High : HintPriority.Normal;
		}

		public void UpdateHintSubItem(IPerson person, int itemIndex, bool selected)
		{
			// The index is checked against VirtualListSize, not Items.Count.
			if (itemIndex >= 0 && itemIndex < VirtualListSize)
				UpdateHintSubItem(person, Items[itemIndex], selected);
		}

		public void HintSubItemPriorityChange(IPerson person, HintPriority priority)
		{
		}

		public void OnListViewItemRemoved(ListViewItem item)
		{
		}

		public override void OnDrawListSubItem(DrawThemedListViewSubItemEventArgs args)
		{
			// The image sits 2 pixels in from the cell's right edge and 1 down: a cell ending at x
			// 180 gives the image x 162.
			if (args.ColumnIndex == HintColumnIndex && args.SubItem != null)
				DrawExtraHintImage(args.Graphics, args.SubItem, new Rectangle(args.Bounds.Right - 18, args.Bounds.Y + 1, 16, 16), args.BackColor);
			base.OnDrawListSubItem(args);
		}

		protected virtual void DrawExtraHintImage(Graphics graphics, ListViewItem.ListViewSubItem subItem, Rectangle imageRect1, Color backColor)
		{
		}
	}
}
