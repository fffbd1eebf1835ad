using System;
using System.IO;
using System.Linq;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.UI.Common.HistoryTreeListView.ViewModels;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>
	/// The change log panel below its window: ChangeLogViewModel holds the WPF history list
	/// (its Visibility members don't load under Mono), so its list is built here as it builds it.
	/// </summary>
	[Collection("Tree file")]
	public class ChangeLogTests
	{
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		[Fact]
		public void TheTreesChangesAreListedNewestFirstAndAllChangesIsNoFilter()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				IPerson peter = dm.People.Create(new PersonData { Name = new PersonName("Peter", "Smith", "") });
				dm.People.Create(new PersonData { Name = new PersonName("Paul", "Smith", "") });
				dm.DeletePerson(peter.ID);

				// The visible entries of the log as ChangeLogViewModel converts them.
				var entries = dm.NextDB.DbChangeLogManager.ReadMacroCommandsWithoutCommands().Where(m => !m.IsHidden)
					.Select(m => new HistoryEntryEx(new HistoryEntry((int)m.Id.Value, m.Title, m.Description, HistoryEntryType.Person, m.CreateDate), m.Title, null, m.Owner, m.OwnerId, m.Type))
					.ToList();

				var all = new HistoryViewModel(entries, GroupHistoryEnum.None, CommandOperationType.All, false);
				Assert.Equal(new[] { "Delete person Peter Smith", "Add person Paul Smith", "Add person Peter Smith" }, all.HistoryList.Select(h => h.Name));
				var deleted = new HistoryViewModel(entries, GroupHistoryEnum.None, CommandOperationType.Delete, false);
				Assert.Equal(new[] { "Delete person Peter Smith" }, deleted.HistoryList.Select(h => h.Name));
				// Grouped by the record: Peter's two changes are one group (an added record names its ID).
				var byObject = new HistoryViewModel(entries, GroupHistoryEnum.ByObject, CommandOperationType.All, false);
				Assert.Equal(2, byObject.HistoryList.Count(h => h.OwnerId == (int)peter.ID));
				Assert.Equal(2, byObject.GetChildren(null).Cast<object>().Count());
			}
		}

		[Fact]
		public void TheLogKeepsTheNewestEntriesUpToItsLimit()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				dm.Settings.ChangeMacroCommandMaxCount = 2;
				foreach (string name in new[] { "Peter", "Paul", "Mary" })
					dm.People.Create(new PersonData { Name = new PersonName(name, "Smith", "") });

				Assert.Equal(new[] { "Add person Mary Smith", "Add person Paul Smith" }, dm.NextDB.DbChangeLogManager.ReadMacroCommandsWithoutCommands().Select(m => m.Title));
				Assert.Equal(0L, dm.Db.Scalar("SELECT COUNT(*) FROM MicroCommand WHERE MacroCommandID NOT IN (SELECT ID FROM MacroCommand)"));
			}
		}
	}
}
