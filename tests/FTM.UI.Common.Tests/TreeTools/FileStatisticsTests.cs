/*
 * Opens the sample tree and runs the File statistics tool. Its callback returns false while any
 * label still shows the loading text or the awaited figure is blank. The first test checks the
 * sample's counts and that a birth button selects its person. The second deletes some facts before
 * the tree opens, then expects no-data texts and disabled navigation buttons.
 */
using System.Linq;
using System.Windows.Forms;
using FTM.Host;
using FTM.Shared;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class FileStatisticsTests
	{
		[Fact]
		public void TheSampleTreesFiguresAreShownAndABirthButtonGoesToThatPerson()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "File statistics",
					statistics =>
					{
						// Loaded once no figure reads "Loading" and the count is shown.
						if (statistics.Controls.OfType<Label>().Any(l => l.Text.Contains(GlobalStrings.Loading)) || HostJobs.Find<Label>(statistics, "valuePeopleCount").Text.Length == 0)
							return false;
						// The sample tree has seven people, two marriages, three surnames, three
						// places, thirteen facts and two citations.
						Assert.Equal("7", HostJobs.Find<Label>(statistics, "valuePeopleCount").Text);
						Assert.Equal("2", HostJobs.Find<Label>(statistics, "valueMarriageCount").Text);
						Assert.Equal("3", HostJobs.Find<Label>(statistics, "valueSurnames").Text);
						Assert.Equal("3", HostJobs.Find<Label>(statistics, "valuePlacesCount").Text);
						Assert.Equal("13", HostJobs.Find<Label>(statistics, "valueFactCount").Text);
						Assert.Equal("2", HostJobs.Find<Label>(statistics, "valueCitationsCount").Text);
						Assert.Equal("3", HostJobs.Find<Label>(statistics, "valueGenerations").Text); // through the home person, the eldest
						// The earliest and latest births are shown as their people's names.
						Assert.Equal("John Smith", HostJobs.Find<Label>(statistics, "valueEarliestBirthdate").Text);
						Assert.Equal("Margaret Smith", HostJobs.Find<Label>(statistics, "valueMostRecentBirthdate").Text);
						// The lifespan only has to have finished loading; its value isn't checked.
						Assert.NotEqual(GlobalStrings.Loading, HostJobs.Find<Label>(statistics, "valueAverageLifespan").Text);
						HostJobs.Find<Button>(statistics, "NavToMostRecent").PerformClick();
						return true;
					});
				// The most-recent button makes Margaret Smith the selected person.
				Assert.Equal("Margaret Smith", ((IPerson)host.RootWorkItem.State["SelectedPerson"]).Name.ToString());
			}
		}

		[Fact]
		public void WithoutBirthsAndDeathsTheLifespanAndBirthsHaveNoDataAndTheirButtonsAreOff()
		{
			// The setup runs SQL against the tree's database before the host opens it, removing
			// facts of two types.
			using (MainForm host = HostJobs.OpenSample(tree => tree.Db.Execute("DELETE FROM Fact WHERE FactTypeID IN (3, 4)")))
			{
				HostJobs.Run(host, "File statistics",
					statistics =>
					{
						// This test waits on the lifespan label instead, since it is one of the
						// figures expected to change.
						if (statistics.Controls.OfType<Label>().Any(l => l.Text.Contains(GlobalStrings.Loading)) || HostJobs.Find<Label>(statistics, "valueAverageLifespan").Text.Length == 0)
							return false;
						Assert.Equal(GlobalStrings.NoDataAvailable, HostJobs.Find<Label>(statistics, "valueAverageLifespan").Text);
						Assert.Equal(GlobalStrings.NoDataAvailable, HostJobs.Find<Label>(statistics, "valueEarliestBirthdate").Text);
						// With no data to go to, both navigation buttons are off.
						Assert.False(HostJobs.Find<Button>(statistics, "NavToEarliest").Enabled);
						Assert.False(HostJobs.Find<Button>(statistics, "NavToMostRecent").Enabled);
						HostJobs.Find<Button>(statistics, "buttonOK").PerformClick();
						return true;
					});
			}
		}
	}
}
