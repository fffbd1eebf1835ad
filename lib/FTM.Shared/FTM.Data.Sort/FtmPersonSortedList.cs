using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FTM.Shared.SortedList;
using MyFamily.Shared.Interfaces;

namespace FTM.Data.Sort
{
	/// <summary>The people of the tree in a name order, with a name search.</summary>
	public interface IFtmPersonSortedList : IFtmSortedList<IPerson>
	{
		int IndexOf(PersonID id);
		bool Contains(PersonID id);
		/// <summary>The first index whose name contains the text; -1 when none. reverseName matches "Family, Given" instead of "Given Family".</summary>
		int FindFirstIndexAmongName(string text, bool reverseName);
		/// <summary>The first index from start on whose name contains the text; -1 when none.</summary>
		int FindNextIndexAmongName(string text, int start, bool reverseName);
		/// <summary>The last index from start back whose name contains the text; -1 when none.</summary>
		int FindPrevIndexAmongName(string text, int start, bool reverseName);
	}

	/// <summary>
	/// A snapshot of the person IDs in sort order, taken when the list is made. Rows are read by
	/// position; SetFilteredIds narrows the rows to a set of people and keeps the order.
	/// </summary>
	public class FtmPersonSortedList : IFtmPersonSortedList
	{
		private readonly DataManager _dm;
		private readonly int[] _allIds;
		private readonly Dictionary<int, string[]> _names;
		private int[] _ids;
		private Dictionary<int, int> _index;
		private IList<int> _filteredIds;

		/// <param name="ids">The person IDs in sort order.</param>
		/// <param name="names">Each person's name as "Given Family" (0) and "Family, Given" (1), for the search.</param>
		public FtmPersonSortedList(DataManager dm, IList<int> ids, Dictionary<int, string[]> names)
		{
			_dm = dm;
			_allIds = ids.ToArray();
			_names = names;
			SetIds(_allIds);
		}

		private void SetIds(int[] ids)
		{
			_ids = ids;
			_index = new Dictionary<int, int>(ids.Length);
			for (int i = 0; i < ids.Length; i++)
				_index[ids[i]] = i;
		}

		public int Count => _ids.Length;

		public IPerson this[int index] => index >= 0 && index < _ids.Length ? _dm.People.Get(_ids[index]) : null;

		public IList<int> GetOrderedIDs() => _ids.ToList();

		public int GetObjectIdByIndex(int index) => index >= 0 && index < _ids.Length ? _ids[index] : 0;

		public int IndexOf(PersonID id) => _index.TryGetValue((int)id, out int i) ? i : -1;

		public bool Contains(PersonID id) => _index.ContainsKey((int)id);

		public Task SetFilteredIds(IList<int> ids, FilterMode mode = FilterMode.MarriageChildren)
		{
			return Task.Run(() =>
			{
				lock (this)
				{
					if (ids == null)
					{
						_filteredIds = null;
						SetIds(_allIds);
						return;
					}
					var wanted = new HashSet<int>(ids);
					SetIds(_allIds.Where(wanted.Contains).ToArray());
					_filteredIds = _ids.ToList();
				}
			});
		}

		public IList<int> GetFilteredIds() => _filteredIds?.ToList();

		public int FindFirstIndexAmongName(string text, bool reverseName) => FindNextIndexAmongName(text, 0, reverseName);

		public int FindNextIndexAmongName(string text, int start, bool reverseName)
		{
			for (int i = Math.Max(0, start); i < _ids.Length; i++)
				if (NameContains(_ids[i], text, reverseName))
					return i;
			return -1;
		}

		public int FindPrevIndexAmongName(string text, int start, bool reverseName)
		{
			for (int i = Math.Min(start, _ids.Length - 1); i >= 0; i--)
				if (NameContains(_ids[i], text, reverseName))
					return i;
			return -1;
		}

		private bool NameContains(int id, string text, bool reverseName)
		{
			if (string.IsNullOrEmpty(text) || !_names.TryGetValue(id, out string[] names))
				return false;
			return names[reverseName ? 1 : 0].IndexOf(text.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0;
		}

		public void Dispose()
		{
		}
	}
}
