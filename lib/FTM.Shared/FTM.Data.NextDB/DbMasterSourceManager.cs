/*
 * Counts the MasterSource rows whose SourceType is one of the given types, using one parameterized
 * query on the tree database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Sources;

namespace FTM.Data.NextDB
{
	public interface IDbMasterSourceManager
	{
		/// <summary>The number of sources of the given types.</summary>
		int GetCountWithSourceTypeFilter(IEnumerable<SourceType> sourceTypes);
	}

	public class DbMasterSourceManager : IDbMasterSourceManager
	{
		private readonly TreeDb _db;

		public DbMasterSourceManager(TreeDb db) { _db = db; }

		public int GetCountWithSourceTypeFilter(IEnumerable<SourceType> sourceTypes)
		{
			object[] types = sourceTypes.Select(t => (object)(int)t).ToArray();
			// No types can match nothing, so 0 is returned without running a query.
			if (types.Length == 0)
				return 0;
			// One placeholder per type, e.g. three types give "$p0, $p1, $p2", bound in order to
			// the type numbers.
			string list = string.Join(", ", types.Select((t, i) => "$p" + i));
			return Convert.ToInt32(_db.Scalar("SELECT COUNT(*) FROM MasterSource WHERE SourceType IN (" + list + ")", types));
		}
	}
}
