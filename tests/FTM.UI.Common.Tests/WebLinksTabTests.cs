/*
 * Drives the web links tab of the selected person through a PeopleHost. It reads the list and adds
 * a link through the dialog. It checks that the link reaches the person's container and that the
 * list re-sorts by name. It then sorts by raising column clicks through reflection, and finally
 * captures console output while Go to runs to find the address.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class WebLinksTabTests
	{
		[Fact]
		public void AddSortAndGoToAWebLinkOfTheSelectedPerson()
		{
			using (PeopleHost people = new PeopleHost())
			{
				WebLinksTabView view = people.Host.People.WebLinks;
				ListView list = people.Find<ListView>(view, "lstLinks");
				ToolStrip strip = people.Find<ToolStrip>(view, "toolStrip");
				Assert.Equal(new[] { "Cork emigration lists" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));

				// The second argument fills in the dialog the add click opens, and setting
				// DialogResult to OK closes it as accepted.
				PeopleHost.Answer<AddEditWebLinkDialog>(() => PeopleHost.Item<ToolStripButton>(strip, "tsbAdd").PerformClick(), dialog =>
				{
					people.Find<TextBox>(dialog, "txtName").Text = "Boston census 1850";
					people.Find<TextBox>(dialog, "txtURL").Text = "https://example.org/a-census";
					dialog.DialogResult = DialogResult.OK;
				});
				// The link is read back from the person stored under "SelectedPerson", taking the
				// last of GetAll as the one just added.
				IWebLink added = ((IWebLinkContainer)people.Host.RootWorkItem.State["SelectedPerson"]).WebLinks.GetAll().Last();
				Assert.Equal("https://example.org/a-census", added.URL);
				// Names show in ascending order, so the new entry goes ahead of Cork.
				Assert.Equal(new[] { "Boston census 1850", "Cork emigration lists" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));

				// By address: the census's address comes first, then by name backwards.
				typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(list, new object[] { new ColumnClickEventArgs(1) });
				Assert.Equal("Boston census 1850", list.Items[0].Text);
				// OnColumnClick is protected, so reflection raises the header click. Column 0 is
				// clicked twice so the list ends up by name descending, Cork first.
				typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(list, new object[] { new ColumnClickEventArgs(0) });
				typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(list, new object[] { new ColumnClickEventArgs(0) });
				Assert.Equal(new[] { "Cork emigration lists", "Boston census 1850" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));

				// Go to hands the address to the default browser; with none here it is written out.
				list.Items[0].Selected = true;
				// Console.Out is swapped for a StringWriter so the click's output can be searched,
				// and finally restores it even if the click throws.
				TextWriter console = Console.Out;
				StringWriter written = new StringWriter();
				Console.SetOut(written);
				try
				{
					PeopleHost.Item<ToolStripButton>(strip, "tsbGoto").PerformClick();
				}
				finally
				{
					Console.SetOut(console);
				}
				// Cork is item 0 after the descending sort, so its address is expected.
				Assert.Contains("https://example.org/cork-emigration", written.ToString());
			}
		}
	}
}
