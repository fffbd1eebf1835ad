using System.Collections.Generic;
using FTM.Data.DB;

namespace FTM.Data
{
	/// <summary>The saved lists of the open tree as the people views use them.</summary>
	public interface IDynamicFilterManager
	{
		/// <summary>Stores a list of exactly these people (it is not worked out again) and returns its ID.</summary>
		long SaveCustomGroup(List<long> personIds, int? color, string title);
	}
}

namespace FTM.Data.DF
{
	public class DynamicFilterManager : IDynamicFilterManager
	{
		private readonly DataManager _dm;

		public DynamicFilterManager(DataManager dm) { _dm = dm; }

		public long SaveCustomGroup(List<long> personIds, int? color, string title)
			=> _dm.NextDB.DbDynamicFilterManager.AddDynamicFilter(personIds, title, DynamicFilterType.Individual, (int)GroupType.Filter, color, isFrozen: true, resultSetIsReady: true).ID;
	}
}
