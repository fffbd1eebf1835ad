using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Data.DB;
using FTM.Data.NextDB.Managers;
using FTM.Shared.Commands;

// The commands of the saved lists (dynamic filters): the rows the lists' managers change while one
// is alive are one entry of the change log, as for the other command creators.

namespace FTM.Data.DB
{
	/// <summary>A saved list as its commands name it.</summary>
	public interface IFilterItem
	{
		/// <summary>The DynamicFilter row; 0 or less while the list is not saved.</summary>
		long FilterGroupId { get; }
		string FilterTitle { get; }
	}
}

namespace FTM.Data.Commands.CommandCreators
{
	public static class DynamicFilterCommandCreator
	{
		public static T Create<T>(params object[] args) where T : CommandBoundary => CommandCreator.Create<T>(args);
	}
}

namespace FTM.Data.Commands.DynamicFilters
{
	/// <summary>Changes to saved lists from the manage dialog: saved, overwritten or removed lists.</summary>
	public class CommandManageDynamicFilter : CommandBoundary
	{
		public CommandManageDynamicFilter(IEnumerable<IFilterItem> filters)
			: this("Change saved list", filters) { }

		protected CommandManageDynamicFilter(string what, IEnumerable<IFilterItem> filters)
			: base(Describe(what, filters), CommandOwner.DynamicFilter, OwnerId(filters), CommandOperationType.Modify) { }

		private static string Describe(string what, IEnumerable<IFilterItem> filters)
		{
			var titles = (filters ?? Enumerable.Empty<IFilterItem>()).Select(f => f.FilterTitle).Where(t => !string.IsNullOrEmpty(t)).ToList();
			return titles.Count == 0 ? what : what + " " + string.Join(", ", titles);
		}

		/// <summary>The list's ID when the entry is about one saved list.</summary>
		private static object OwnerId(IEnumerable<IFilterItem> filters)
		{
			var list = (filters ?? Enumerable.Empty<IFilterItem>()).ToList();
			return list.Count == 1 && list[0].FilterGroupId > 0 ? (object)list[0].FilterGroupId : null;
		}
	}

	/// <summary>Saving a list (a new one, or an update of a saved one).</summary>
	public class CommandSaveDynamicFilter : CommandManageDynamicFilter
	{
		public CommandSaveDynamicFilter(IEnumerable<IFilterItem> filters) : base("Save saved list", filters) { }
	}

	/// <summary>
	/// A list built step by step in the filter dialog: every change made while the dialog is open is one entry,
	/// named by the list once it is applied; a cancelled dialog leaves the tree as it was.
	/// </summary>
	public class CreateDynamicFiltersCommand : CommandBoundary
	{
		public CreateDynamicFiltersCommand() : base("Create saved list", CommandOwner.DynamicFilter, null, CommandOperationType.Add) { }

		public void SetDynamicFilterName(string name)
		{
			if (!string.IsNullOrEmpty(name))
				SetOwner(CommandOwner.DynamicFilter, OwnerId, "Create saved list " + name);
		}

		/// <summary>Keeps the changes as one change log entry.</summary>
		public void Apply() => Dispose();
	}
}

namespace FTM.Data.NextDB.Commands
{
	/// <summary>A saved list's stored result made stale by a change to the list, recorded in the open command.</summary>
	public class CommandInvalidateDynamicFilter : CommandBoundary
	{
		public CommandInvalidateDynamicFilter(int filterId) : base("Refresh saved list", CommandOwner.DynamicFilter, filterId, CommandOperationType.Modify) { }

		public static void RegisterCommand(IDbDynamicFilterManager manager, int filterId)
		{
			using (new CommandInvalidateDynamicFilter(filterId))
				manager.InvalidateDynamicFilter(filterId);
		}
	}
}
