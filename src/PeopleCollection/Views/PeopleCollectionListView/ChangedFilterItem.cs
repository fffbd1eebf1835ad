/*
 * Filter entry used by the list dialogs that adds a FilteredList of ints to FilterItem. The copy
 * constructor, and therefore Clone, start with an empty list, which DuplicateCommand in
 * FilterSaveEditDialogVM refills.
 */
using System.Collections.Generic;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView
{
	public class ChangedFilterItem : FilterItem
	{
		#region constructors
		public ChangedFilterItem(FilterItem srcItem, bool setChanged = false)
			: base(srcItem.FilterGroupId, srcItem.FilterTitle, srcItem.FilterColor, srcItem.PersonsCount, srcItem.IsDynamicFilter, srcItem.Items)
		{
			FilteredList = srcItem?.FilteredList ?? new List<int>();
			if (srcItem?.FilteredList == null)
			{
				PersonsCount = srcItem.PersonsCount;
			}
			OnInitialized();
			// Only when setChanged is true and the source is Changed is the copy marked through
			// OnChanged, after OnInitialized.
			if (setChanged && srcItem.Changed)
			{
				OnChanged();
			}
		}

		public ChangedFilterItem(string title, List<int> list, long personsCount) : base(personsCount, title)
		{
			FilteredList = list;
		}

		public ChangedFilterItem(IPersonGroupInfo group) : base(group)
		{
			FilteredList = new List<int>();
		}

		public ChangedFilterItem(ChangedFilterItem srcItem) : base(srcItem)
		{
			FilteredList = new List<int>();
		}
		#endregion

		public override FilterItem Clone()
		{
			return new ChangedFilterItem(this);
		}
	}
}
