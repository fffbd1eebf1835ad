/*
 * Covers merging duplicate facts and the date order they are listed in. The first test gives John
 * a second birth and a citation on it before the host opens. The job's window then picks a value
 * from each fact. Afterwards the test reads the selected person, the host's fact grid and the
 * CitationLink table to confirm there is one birth. The second test sorts facts with
 * ChronologicalFactComparer on a tree opened without a host.
 */
using System.Linq;
using System.Windows.Forms;
using FTM.Host;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class MergeDuplicateFactsTests
	{
		[Fact]
		public void TwoBirthsOfJohnAreListedInDateOrderAndMergeIntoOneWithThePickedValues()
		{
			// John Smith (the selected person) gets a second, earlier birth with a description and a citation.
			using (MainForm host = HostJobs.OpenSample(tree =>
			{
				// Dated 1819, a year before the sample's 12 Mar 1820 birth, so it lists first; its
				// text "at sea" is the only description, so it is what cmbText starts with.
				IFact second = tree.People.Get(1).Facts.Create(new FactData { Type = FactTypeID.Birth, Date = "1819", Place = "Salem, Essex, Massachusetts, USA", Text = "at sea" });
				// Owner type 1 is the one the final query uses for the merged fact, so this link
				// to citation 2 is expected to move there.
				tree.Db.Insert("CitationLink", new System.Collections.Generic.Dictionary<string, object> { ["CitationID"] = 2, ["OwnerType"] = 1, ["OwnerID"] = (int)second.ID });
			}))
			{
				HostJobs.Run(host, "Merge duplicate facts",
					merge =>
					{
						CheckedListBox facts = HostJobs.Find<CheckedListBox>(merge, "lstFacts");
						// Items are ObjectHolder wrappers; comparing their dates checks the
						// earliest-first order, 1819 before 12 Mar 1820.
						Assert.Equal(new[] { "1819", "12 Mar 1820" }, facts.Items.Cast<ObjectHolder<IFact>>().Select(f => f.Object.Date.ToString()));
						Assert.Equal(2, facts.CheckedItems.Count);
						ComboBox date = HostJobs.Find<ComboBox>(merge, "cmbDate");
						// Choosing by text keeps the older fact's date; the place and text come
						// from the combos' own selections.
						date.SelectedItem = date.Items.Cast<object>().Single(d => d.ToString() == "12 Mar 1820");
						ComboBox text = HostJobs.Find<ComboBox>(merge, "cmbText");
						Assert.Equal("at sea", text.SelectedItem);
						HostJobs.Find<Button>(merge, "btnMerge").PerformClick();
						return true;
					});
				IPerson john = (IPerson)host.RootWorkItem.State["SelectedPerson"];
				IFact birth = john.Facts.FindAll(FactTypeID.Birth).Single();
				Assert.Equal("12 Mar 1820", birth.Date.ToString());
				Assert.StartsWith("Salem", birth.Place.DisplayName);
				Assert.Equal("at sea", birth.Text);
				Assert.Equal("Merged: " + birth, host.StatusText);
				// The fact list is redrawn on the merge's GlobalRefresh: one birth.
				ListView list = HostJobs.Find<ListView>(host.People.Facts, "listEventGrid");
				Assert.Single(list.Items.Cast<ListViewItem>(), i => i.SubItems[0].Text == "Birth");
				// The deleted fact's citation now belongs to the merged one.
				Assert.Equal(1L, ((FTM.Data.DataManager)host.RootWorkItem.Services.Get<IDataService>()).Db.Scalar("SELECT COUNT(*) FROM CitationLink WHERE OwnerType = 1 AND OwnerID = $p0", (int)birth.ID));
			}
		}

		[Fact]
		public void FactsOfOneDateGoBirthFirstAndBurialLast()
		{
			// GetTempFileName creates an empty file; the tree is written to a new path with ".ftm"
			// appended to it.
			using (var tree = FTM.Data.DataManager.CreateSample(System.IO.Path.GetTempFileName() + ".ftm"))
			{
				IPerson thomas = tree.People.Get(6);
				IFact burial = thomas.Facts.Create(new FactData { Type = FactTypeID.Burial, Date = "5 May 1875" });
				IFact death = thomas.Facts.Create(new FactData { Type = FactTypeID.Death, Date = "5 May 1875" });
				IFact undated = thomas.Facts.Create(new FactData { Type = FactTypeID.Occupation });
				var facts = new[] { undated, burial, death, thomas.Birth }.ToList();
				// Input is undated, burial, death, birth; on the shared date 5 May 1875 the death
				// goes before the burial, and the fact with no date sorts after every dated one.
				facts.Sort(new ChronologicalFactComparer());
				Assert.Equal(new[] { thomas.Birth, death, burial, undated }, facts);
			}
		}
	}
}
