using System;
using System.Collections;
using System.Windows.Forms;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
	/// <summary>
	/// Orders the fact list's rows by the primary column, then the secondary one. The date column
	/// (1) compares the facts' dates, undated last; the source, media and note counts (3 to 5)
	/// compare as numbers; the other columns by their text. Only the primary column follows
	/// OrderOfSort.
	/// </summary>
	public class EventGridListViewColumnSorter : IComparer
	{
		private const int DateColumn = 1;
		private static readonly FactDateComparer _dateComparer = new FactDateComparer();

		public EventGridListViewColumnSorter()
		{
			PrimarySortColumn = DateColumn;
			SecondarySortColumn = 0;
			OrderOfSort = SortOrder.None;
		}

		public int PrimarySortColumn { get; set; }

		public int SecondarySortColumn { get; set; }

		public SortOrder OrderOfSort { get; set; }

		public int Compare(object x, object y)
		{
			ListViewItem itemX = x as ListViewItem;
			ListViewItem itemY = y as ListViewItem;
			if (itemX == null || itemY == null)
				return 0;

			int result = CompareColumn(itemX, itemY, PrimarySortColumn);
			if (OrderOfSort == SortOrder.Descending)
				result = -result;
			if (result == 0 && SecondarySortColumn != PrimarySortColumn)
				result = CompareColumn(itemX, itemY, SecondarySortColumn);
			return result;
		}

		private static int CompareColumn(ListViewItem x, ListViewItem y, int column)
		{
			if (column == DateColumn && x.Tag is IFact factX && y.Tag is IFact factY)
				return _dateComparer.Compare(factX, factY);

			string textX = column < x.SubItems.Count ? x.SubItems[column].Text : string.Empty;
			string textY = column < y.SubItems.Count ? y.SubItems[column].Text : string.Empty;
			if (column >= 3 && column <= 5 && int.TryParse(textX, out int countX) && int.TryParse(textY, out int countY))
				return countX.CompareTo(countY);
			return string.Compare(textX, textY, StringComparison.CurrentCulture);
		}
	}
}
