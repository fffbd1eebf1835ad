/*
 * Lists the tree's places sorted by name, for callers that reach the database managers through
 * IDbManagersProvider. DbPlaceManager reads every Place row as a DbPlace, sorts the rows on a
 * worker task and wraps them in RowList. RowList serves the rows by index and their IDs in the
 * same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FTM.Data.DB;
using FTM.Data.NextDB.Sort;

namespace FTM.Data.NextDB
{
	/// <summary>The row managers of the tree file by table.</summary>
	public interface IDbManagersProvider
	{
		IDbPlaceManager DbPlaceManager { get; }
		FTM.Data.NextDB.Managers.IDbPersonManager DbPersonManager { get; }
	}

	public interface IDbPlaceManager
	{
		/// <summary>Every place, ordered by name (case-insensitive), places of equal names by ID.</summary>
		Task<ISortedList<IDbPlace>> GetSortedByName(bool ascending);
	}

	public class DbPlace : IDbPlace
	{
		public DbPlace(int id, string name)
		{
			ID = id;
			Name = name;
		}

		public int ID { get; }
		public string Name { get; }
		public override string ToString() => Name;
	}

	public class DbPlaceManager : IDbPlaceManager
	{
		private readonly TreeDb _db;

		public DbPlaceManager(TreeDb db) { _db = db; }

		public Task<ISortedList<IDbPlace>> GetSortedByName(bool ascending)
		{
			// The query runs and is copied to a list before Task.Run, so only the sort runs off
			// the calling thread.
			var rows = _db.Query("SELECT ID, Name FROM Place").Select(r => (IDbPlace)new DbPlace((int)Row.L(r, "ID"), Row.S(r, "Name"))).ToList();
			return Task.Run(() =>
			{
				var sorted = rows.OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase).ThenBy(p => p.ID).ToList();
				// Reversing the whole ascending list also reverses the ID tie-break, so places
				// with equal names come highest ID first.
				if (!ascending)
					sorted.Reverse();
				return (ISortedList<IDbPlace>)new RowList<IDbPlace>(sorted, p => p.ID);
			});
		}
	}

	/// <summary>Rows held in memory in a given order.</summary>
	public class RowList<T> : ISortedList<T>
	{
		private readonly IList<T> _rows;
		private readonly Func<T, int> _id;

		public RowList(IList<T> rows, Func<T, int> id)
		{
			_rows = rows;
			_id = id;
		}

		public int Count => _rows.Count;
		public T this[int index] => _rows[index];
		public IList<int> GetOrderedIDs() => _rows.Select(_id).ToList();

		public void Dispose()
		{
		}
	}
}
