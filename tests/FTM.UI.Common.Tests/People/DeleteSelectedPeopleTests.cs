/*
 * Tests of deleting people from the sample tree. Each test opens the sample with
 * HostJobs.OpenSample, deletes through the progress dialog or MainForm.DeletePeople, and checks
 * the result in the people manager, in raw SQL on the tree database, or in the host's state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Host;
using FTM.Shared;
using FTM.UI.Common.Tests.TreeTools;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.People
{
	/// <summary>
	/// Tests in the "Tree file" collection do not run in parallel with each other.
	/// </summary>
	[Collection("Tree file")]
	public class DeleteSelectedPeopleTests
	{
		[Fact]
		public void EveryoneSelectedIsDeletedButTheLastPersonIsKept()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				IDataService tree = host.RootWorkItem.Services.Get<IDataService>();
				int count = tree.People.Count;
				// IDs 1 to 500 are looked up and the misses dropped. The next assertion proves
				// that every person in the tree has an ID in that range.
				List<IPerson> everyone = Enumerable.Range(1, 500).Select(i => tree.People.Get(i)).Where(p => p != null).ToList();
				Assert.Equal(count, everyone.Count);
				// The progress dialog as the host runs it after the people filter.
				using (var progress = new DeleteSelectedPersonsProgressDialog(everyone, tree, tree.People.Get(((DataManager)tree).HomePerson), null, null))
				{
					progress.ShowDialog(host);
					// Everyone is selected, yet one fewer is deleted, so one person is always
					// kept. The home person is deleted.
					Assert.Equal(count - 1, progress.DeletedPersonsDatum.Count);
					Assert.True(progress.HomePersonDeleted);
				}
				Assert.Equal(1, tree.People.Count);
			}
		}

		[Fact]
		public void EveryoneDeletedLeavesMargaretAloneWithNoFamilyNorWhatTheOthersOwned()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				DataManager tree = (DataManager)host.RootWorkItem.Services.Get<IDataService>();
				// Of IDs 1 to 7, six are deleted and only ID 7 remains.
				host.DeletePeople(Enumerable.Range(1, 7).Select(i => tree.People.Get(i)).ToList());
				// The progress dialog keeps the last person.
				Assert.Equal("Deleted 6 people", host.StatusText);
				Assert.Equal(new[] { 7L }, tree.Db.Query("SELECT ID FROM Person").Select(r => (long)r["ID"]));
				// None of these tables keeps a row.
				foreach (string table in new[] { "Relationship", "ChildRelationship", "Task", "Note", "WebLink", "MediaLink", "StickyNote" })
					Assert.Equal(0L, tree.Db.Scalar("SELECT COUNT(*) FROM " + table));
				// SQLite's IS NOT also counts rows whose PersonID is NULL, so no fact may be left
				// without an owner.
				Assert.Equal(0L, tree.Db.Scalar("SELECT COUNT(*) FROM Fact WHERE PersonID IS NOT 7"));
				Assert.Equal(0L, tree.Db.Scalar("SELECT COUNT(*) FROM History WHERE RecordID <> 7"));
				Assert.Equal(1L, tree.Db.Scalar("SELECT COUNT(*) FROM Media"));
				// The callback returns false while the statistics window still shows loading text
				// or an empty people count. Once the counts are present, it checks them, closes
				// the window with OK and returns true.
				HostJobs.Run(host, "File statistics",
					statistics =>
					{
						if (statistics.Controls.OfType<Label>().Any(l => l.Text.Contains(GlobalStrings.Loading)) || HostJobs.Find<Label>(statistics, "valuePeopleCount").Text.Length == 0)
							return false;
						Assert.Equal("1", HostJobs.Find<Label>(statistics, "valuePeopleCount").Text);
						Assert.Equal("0", HostJobs.Find<Label>(statistics, "valueMarriageCount").Text);
						HostJobs.Find<Button>(statistics, "buttonOK").PerformClick();
						return true;
					});
			}
		}

		[Fact]
		public void DeletingTheSelectedHomePersonSelectsTheTreesNewHomePerson()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				DataManager tree = (DataManager)host.RootWorkItem.Services.Get<IDataService>();
				// John Smith, the home person, is selected; the job's picker is WPF-bound, so the
				// deletion it hands on is run here.
				host.DeletePeople(new List<IPerson> { tree.People.Get(1) });
				// Person 1 is gone, and the tree names a different home person that exists. The
				// host stores that person as SelectedPerson.
				Assert.Null(tree.People.Get(1));
				IPerson home = tree.People.Get(tree.HomePerson);
				Assert.NotNull(home);
				Assert.Equal(home, host.RootWorkItem.State["SelectedPerson"]);
			}
		}
	}
}
