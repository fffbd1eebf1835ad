using System.Collections.Generic;
using System.Linq;
using FTM.Data.Commands.DynamicFilters;
using FTM.Data.DB;
using FTM.Data.DF.DataObjectProvider;
using FTM.Data.NextDB.Managers;
using FTM.Shared.Commands;

// The commands of the saved lists (dynamic filters): each is one entry of the change log, named
// by the lists it changes.

namespace FTM.Data.Commands.CommandCreators
{
	public static class DynamicFilterCommandCreator
	{
		public static T Create<T>(params object[] args) where T : CommandBoundary => CommandCreator.Create<T>(args);
	}
}

namespace FTM.Data.Commands.DynamicFilters
{
	/// <summary>Changes, renames or removes saved lists.</summary>
	public class CommandManageDynamicFilter : CommandBoundary
	{
		public CommandManageDynamicFilter(IEnumerable<IFilterItem> filters)
			: base("Manage saved lists " + Titles(filters), CommandOwner.DynamicFilter, FirstId(filters), CommandOperationType.Modify) { }

		internal static string Titles(IEnumerable<IFilterItem> filters) => string.Join(", ", filters.Select(f => f.FilterTitle));

		internal static long? FirstId(IEnumerable<IFilterItem> filters) => filters.Select(f => (long?)f.FilterGroupId).FirstOrDefault(id => id > 0);
	}

	/// <summary>Saves a list, new or changed.</summary>
	public class CommandSaveDynamicFilter : CommandBoundary
	{
		public CommandSaveDynamicFilter(IEnumerable<IFilterItem> filters)
			: base("Save list " + CommandManageDynamicFilter.Titles(filters), CommandOwner.DynamicFilter, CommandManageDynamicFilter.FirstId(filters), CommandOperationType.Add) { }
	}
}

namespace FTM.Data.NextDB.Commands
{
	/// <summary>Marks a saved list's people as stale, so they are worked out again when next read.</summary>
	public static class CommandInvalidateDynamicFilter
	{
		public static void RegisterCommand(IDbDynamicFilterManager manager, int filterId)
		{
			IDbDynamicFilter filter = manager.Get(filterId);
			if (filter == null)
				return;
			filter.ResultSetIsReady = false;
			manager.SaveObject(filter);
		}
	}
}
