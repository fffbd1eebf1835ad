using System.Collections.Generic;
using System.Threading.Tasks;
using FTM.Data.NextDB.Sort;

namespace FTM.Shared.SortedList
{
	/// <summary>How SetFilteredIds takes its IDs. MarriageChildren, the one mode callers use: the list holds exactly the given people, in the list's order.</summary>
	public enum FilterMode
	{
		MarriageChildren
	}

	/// <summary>A sorted list that can be narrowed to a set of IDs, keeping its order.</summary>
	public interface IFtmSortedList<T> : ISortedList<T>
	{
		int GetObjectIdByIndex(int index);
		/// <summary>Narrows the list to the given IDs; null shows every row again.</summary>
		Task SetFilteredIds(IList<int> ids, FilterMode mode = FilterMode.MarriageChildren);
		/// <summary>The IDs the list was narrowed to, in list order; null when it is not narrowed.</summary>
		IList<int> GetFilteredIds();
	}
}
