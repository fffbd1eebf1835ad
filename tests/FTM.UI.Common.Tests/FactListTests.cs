/*
 * Shows William (person 3) in a PeopleHost and checks the fact list's ListView. It checks the
 * list's groups and rows, the reversed order after a click on the date column, and the status text
 * for a selected fact. A second test sorts hand-made rows with the list's column sorter. That
 * shows the sorter compares the facts' dates rather than their text, and falls back to a secondary
 * column on ties.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FTM.Data;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class FactListTests
	{
		/// <summary>
		/// Returns each row in the named group as its first two columns, fact name and date, joined
		/// by a space.
		/// </summary>
		private static string[] Rows(ListView list, string group)
		{
			return list.Items.Cast<ListViewItem>().Where(i => i.Group?.Header == group).Select(i => i.SubItems[0].Text + " " + i.SubItems[1].Text).ToArray();
		}

		[Fact]
		public void ListsTheSelectedPersonsFactsByGroupSortsThemAndTellsTheSelectedFact()
		{
			using (PeopleHost people = new PeopleHost())
			{
				people.Select(3);
				EventGrid grid = people.Host.People.Facts;
				// The list is found by its control name inside the grid.
				ListView list = people.Find<ListView>(grid, "listEventGrid");

				Assert.Equal(new[] { "Personal Information", "Individual Facts", "Shared with Anne Carter" }, list.Groups.Cast<ListViewGroup>().Select(g => g.Header));
				Assert.Equal(new[] { "Birth 1 Feb 1848" }, Rows(list, "Personal Information"));
				Assert.Equal(new[] { "Occupation 1880", "Death 1920" }, Rows(list, "Individual Facts"));
				Assert.Equal(new[] { "Marriage 10 Oct 1872" }, Rows(list, "Shared with Anne Carter"));
				ListViewItem occupation = list.Items.Cast<ListViewItem>().Single(i => i.SubItems[0].Text == "Occupation");
				// Column 6 marks the preferred fact, and column 2 holds the description.
				Assert.Equal("Preferred", occupation.SubItems[6].Text);
				Assert.Contains("Carpenter", occupation.SubItems[2].Text);

				// A second click on the date column turns the order round.
				typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(list, new object[] { new ColumnClickEventArgs(1) });
				Assert.Equal(new[] { "Death 1920", "Occupation 1880" }, Rows(list, "Individual Facts"));

				occupation.Selected = true;
				// Selecting a row writes the fact into the host's status text.
				Assert.StartsWith("Fact selected: Occupation 1880", people.Host.StatusText);
			}
		}

		[Fact]
		public void TheDateColumnSortsByTheDatesNotTheirTextAndUndatedRowsComeLast()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");
			using (DataManager tree = DataManager.CreateSample(path))
			{
				IFact johnBirth = tree.People.Get(1).Facts.GetPreferred(FactTypeID.Birth);
				IFact johnDeath = tree.People.Get(1).Facts.GetPreferred(FactTypeID.Death);
				IFact maryBirth = tree.People.Get(2).Facts.GetPreferred(FactTypeID.Birth);
				IFact williamBirth = tree.People.Get(3).Facts.GetPreferred(FactTypeID.Birth);
				IFact undated = tree.People.Get(1).Facts.Create(new FactData { Type = FactTypeID.Residence });
				// Each row carries the fact name, the date text, an empty column and a sources
				// count of "0", with the fact itself in Tag.
				ListViewItem[] rows = new[] { johnDeath, maryBirth, undated, williamBirth, johnBirth }
					.Select(f => new ListViewItem(new[] { f.Type.ToString(), f.ToString("d"), "", "0" }) { Tag = f }).ToArray();

				EventGridListViewColumnSorter sorter = new EventGridListViewColumnSorter { OrderOfSort = SortOrder.Ascending };
				Array.Sort(rows, sorter.Compare);
				// "Abt 1825" comes before "1 Feb 1848" and "1890" after it, and the undated
				// residence comes last. Plain text order would put the empty date first.
				Assert.Equal(new[] { "12 Mar 1820", "Abt 1825", "1 Feb 1848", "1890", "" }, rows.Select(r => r.SubItems[1].Text));

				// Equal counts in the sources column fall back to the secondary column, the fact name.
				sorter.PrimarySortColumn = 3;
				sorter.SecondarySortColumn = 0;
				Array.Sort(rows, sorter.Compare);
				// Every sources count is "0", so the rows fall into fact-name order.
				Assert.Equal(new[] { "Birth", "Birth", "Birth", "Death", "Residence" }, rows.Select(r => r.SubItems[0].Text));
			}
			File.Delete(path);
		}
	}
}
