using System;
using System.Collections.Generic;

namespace FTM.Data.NextDB.Sort
{
	/// <summary>Rows of the tree in a fixed order, read by position.</summary>
	public interface ISortedList<T> : IDisposable
	{
		int Count { get; }
		T this[int index] { get; }
		/// <summary>The row IDs in list order.</summary>
		IList<int> GetOrderedIDs();
	}
}
