using System.Collections.Generic;
using System.Linq;
using FTM.Data;
using FTM.Host;
using FTM.UI.Common.Tests.TreeTools;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.People
{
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
				List<IPerson> everyone = Enumerable.Range(1, 500).Select(i => tree.People.Get(i)).Where(p => p != null).ToList();
				Assert.Equal(count, everyone.Count);
				// The progress dialog as the host runs it after the people filter (C12).
				using (var progress = new DeleteSelectedPersonsProgressDialog(everyone, tree, tree.People.Get(((DataManager)tree).HomePerson), null, null))
				{
					progress.ShowDialog(host);
					Assert.Equal(count - 1, progress.DeletedPersonsDatum.Count);
					Assert.True(progress.HomePersonDeleted);
				}
				Assert.Equal(1, tree.People.Count);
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
				Assert.Null(tree.People.Get(1));
				IPerson home = tree.People.Get(tree.HomePerson);
				Assert.NotNull(home);
				Assert.Equal(home, host.RootWorkItem.State["SelectedPerson"]);
			}
		}

		[Fact]
		public void WithEveryoneDeletedTheTreeHasNoHomePerson()
		{
			// The dialog keeps a tree's last person; here deleting the home person takes everyone with him.
			using (MainForm host = HostJobs.OpenSample(t => t.Db.Execute("CREATE TRIGGER everyone AFTER DELETE ON Person BEGIN DELETE FROM Person; END")))
			{
				DataManager tree = (DataManager)host.RootWorkItem.Services.Get<IDataService>();
				host.DeletePeople(new List<IPerson> { tree.People.Get(tree.HomePerson) });
				Assert.Equal(0, tree.People.Count);
				Assert.False(tree.HomePerson.IsValid);
			}
		}
	}
}
