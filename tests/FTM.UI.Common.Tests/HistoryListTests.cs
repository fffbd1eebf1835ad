/*
 * Drives the history list manager over sample tree files. Visits to the same record share one list
 * row, and the row's tooltip gives each distinct visit time, newest first. Visits beyond 400 push
 * out the oldest, and the kept list matches what the tree stores. Removing a record drops every
 * visit it had, even after a global refresh reloads the list. A selection in the host's people
 * index is recorded as a visit.
 */
using System;
using System.IO;
using System.Linq;
using FTM.Data;
using FTM.Host;
using FTM.Shared;
using FTM.UI.Common.HistoryTreeListView;
using FTM.UI.Common.PeopleCollection;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>The history list service over a tree file, as the host registers it.</summary>
	[Collection("Tree file")]
	public class HistoryListTests
	{
		private static readonly DateTime Start = new DateTime(2024, 3, 1, 10, 0, 0);

		/// <summary>
		/// Each visit's time is its minutes offset from Start, so the order of visits follows the
		/// minutes argument.
		/// </summary>
		private static HistoryEntry Visit(int id, int minutes) => new HistoryEntry(id, "Person " + id, "", HistoryEntryType.Person, Start.AddMinutes(minutes));

		[Fact]
		public void KeepsAtMost400VisitsDropsTheOldestAndListsEachRecordOnceNewestFirstInTheTooltip()
		{
			using (var dm = DataManager.CreateSample(Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm")))
			{
				var history = new HistoryListManager { DataManager = dm };
				history.AddHistoryEntry(Visit(1, 0));
				history.AddHistoryEntry(Visit(2, 1));
				history.AddHistoryEntry(Visit(1, 2));
				// A repeat visit to the same record at the same minute is not stored again. The
				// expected tooltip for record 1 therefore has just two times: minute 2, then
				// minute 0.
				history.AddHistoryEntry(Visit(1, 2));
				Assert.Equal(new[] { 1, 2 }, history.GetHistoryList(HistoryEntryType.Person).Select(e => e.ID));
				Assert.Equal(GlobalStrings.History_PersonToolTipSeparator + "\r\n" + Start.AddMinutes(2) + "\t\r\n" + Start + "\t\r\n",
					history.RetrieveHistoryTooltip(1, HistoryEntryType.Person));

				dm.BeginTransaction();
				// Worked count: 3 stored visits, plus 397 (ids 103 to 499), plus one more, makes
				// 401. The cap of 400 drops only the minute-0 visit, which leaves record 2 first
				// and record 9 last.
				for (int i = 3; i <= 399; i++)
					history.AddHistoryEntry(Visit(i + 100, i));
				history.AddHistoryEntry(Visit(9, 500));
				dm.CommitTransaction();
				var all = history.GetHistoryList(HistoryEntryType.Workarea);
				Assert.Equal(400, all.Count);
				Assert.Equal(2, all[0].ID);
				Assert.Equal(9, all[399].ID);
				// Comparing times one by one shows that the trimmed list and the stored history
				// hold the same visits in the same order.
				Assert.Equal(all.Select(e => e.Time), dm.GetAllHistory().Select(e => e.Time));
			}
		}

		[Fact]
		public void RemovingARecordRemovesAllItsVisitsFromTheTreeToo()
		{
			using (var dm = DataManager.CreateSample(Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm")))
			{
				var history = new HistoryListManager { DataManager = dm };
				history.AddHistoryEntry(Visit(1, 0));
				history.AddHistoryEntry(Visit(2, 1));
				history.AddHistoryEntry(Visit(1, 2));
				history.RemoveHistoryEntry(1, HistoryEntryType.Person);
				Assert.Equal(new[] { 2 }, history.GetHistoryList(HistoryEntryType.Workarea).Select(e => e.ID));
				// The refresh rebuilds the list, so getting the same result afterwards shows that
				// the removal also reached the tree.
				history.HandleGlobalRefresh(this, EventArgs.Empty);
				Assert.Equal(new[] { 2 }, history.GetHistoryList(HistoryEntryType.Workarea).Select(e => e.ID));
			}
		}

		/// <summary>A selection in the index is a visit, as the home person shown when the tree opens is; the index's History view (which lists the service's visits) needs WPF, as its filters hold WPF brushes.</summary>
		[Fact]
		public void APersonSelectedInTheIndexIsAVisitOfTheHistoryList()
		{
			using (MainForm host = TreeTools.HostJobs.OpenSample())
			{
				IPerson mary = host.RootWorkItem.Services.Get<IDataService>().People.Find(p => p.Name.ToString() == "Mary Walsh");
				host.People.WorkItem.Items.AddNew<PeopleCollectionListViewPresenter>().SelectPerson(mary);
				// The first expected ID, 1, is the home person shown when the tree opens; the
				// selected person follows as the second visit.
				Assert.Equal(new[] { 1, (int)mary.ID }, host.RootWorkItem.Services.Get<IHistoryListService>().GetHistoryList(HistoryEntryType.Person).Select(e => e.ID));
			}
		}
	}
}
