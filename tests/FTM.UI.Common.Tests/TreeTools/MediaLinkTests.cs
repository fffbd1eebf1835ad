/*
 * Drives the "Link media" job twice on a new copy of the sample tree. It first links media 1 to
 * Mary's family, gathered with the Family button, and then to one place from the place list. After
 * each run it counts MediaLink rows by owner type and reads the status line. Each step returns
 * false while its list is still empty, so HostJobs runs it again on a later tick.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Host;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class MediaLinkTests
	{
		/// <summary>
		/// Reads the count straight from the open tree's database: media 1's links of one owner
		/// type, 0 for the people and 3 for the place in these tests.
		/// </summary>
		private static long Links(MainForm host, int ownerType)
			=> (long)((DataManager)host.RootWorkItem.Services.Get<IDataService>()).Db.Scalar("SELECT COUNT(*) FROM MediaLink WHERE MediaID = 1 AND OwnerType = $p0", ownerType);

		[Fact]
		public void FamilyAddsMarysRelativesAndOkLinksTheMediaToEachThenAPlaceIsPickedFromTheList()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "Link media",
					link =>
					{
						ListView people = HostJobs.Find<ListView>(link, "lstPeople");
						// The list fills after the window shows; false makes HostJobs retry this
						// step on its next tick.
						if (people.VirtualListSize == 0)
							return false;
						// Single throws when no row, or more than one, contains "Mary", so the
						// test stops rather than link the wrong family.
						int mary = Enumerable.Range(0, people.VirtualListSize).Single(i => people.Items[i].Text.Contains("Mary"));
						people.SelectedIndices.Clear();
						people.SelectedIndices.Add(mary);
						HostJobs.Find<Button>(link, "btn_Family").PerformClick();
						// Mary, her husband John and their children William and Ellen.
						Assert.Equal(4, HostJobs.Find<ListView>(link, "lstPersons").Items.Count);
						HostJobs.Find<Button>(link, "btnOK").PerformClick();
						return true;
					});
				// John already had the picture: each person is linked once.
				Assert.Equal(4L, Links(host, 0));
				Assert.StartsWith("Linked john-smith.jpg to ", host.StatusText);

				HostJobs.Run(host, "Link media",
					link =>
					{
						ListView places = HostJobs.Find<ListView>(link, "lstPlaces");
						if (places.VirtualListSize == 0)
							return false;
						HostJobs.Find<RadioButton>(link, "rbtnLinkPlace").Checked = true;
						Assert.True(places.Visible);
						// Switching to places selects nothing yet, so OK stays disabled until a
						// row is picked.
						Assert.False(HostJobs.Find<Button>(link, "btnOK").Enabled);
						// Boston, Cork, Salem: sorted by name.
						Assert.Equal(3, places.VirtualListSize);
						// Index 2 of the sorted list is Salem, the place the status line names
						// after the run.
						places.SelectedIndices.Add(2);
						HostJobs.Find<Button>(link, "btnOK").PerformClick();
						return true;
					});
				// Exactly one row of owner type 3: the single place picked.
				Assert.Equal(1L, Links(host, 3));
				Assert.Equal("Linked john-smith.jpg to Salem, Essex, Massachusetts, USA", host.StatusText);
			}
		}
	}
}
