using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Host;
using FTM.Shared;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	/// <summary>The mini-navigator and Add person from its empty node.</summary>
	[Collection("Tree file")]
	public class MiniNavTests
	{
		[Fact]
		public void ShowsTheFamilyAndAChildNodeSelectsTheChild()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				host.Show(); // a node is clicked on the shown window
				Assert.Equal(new[] { "William Smith", "John Smith", "Mary Walsh", GlobalStrings.AddFather, GlobalStrings.AddMother }, Nodes(host, "John Smith"));
				HostJobs.Run(host, "Mini-navigator: click the child node");
				Assert.Equal(new[] { "Thomas Smith", "William Smith", "Anne Carter", "John Smith", "Mary Walsh" }, Nodes(host, "William Smith"));
				Assert.Equal("William Smith", host.RootWorkItem.State["SelectedPerson"].ToString());
			}
		}

		[Fact]
		public void TheEmptyFatherNodeAddsAFatherWithTheFamilyName()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				host.Show(); // a node is clicked on the shown window
				Nodes(host, "John Smith");
				HostJobs.Run(host, "Add person: the father",
					dialog =>
					{
						Assert.StartsWith("Add Father", dialog.Text);
						TextBox name = HostJobs.Find<TextBox>(dialog, "textBoxName");
						name.Focus();
						name.SelectedText = "Jo"; // typed: the caret follows the text
						Assert.Equal("Jo Smith", name.Text);
						Assert.Equal(Sex.Male, HostJobs.Find<ComboBox>(dialog, "comboBoxSex").SelectedItem);
						dialog.ValidateChildren();
						HostJobs.Find<Button>(dialog, "buttonOK").PerformClick();
						return true;
					});
				Assert.Equal(new[] { "John Smith", "Jo Smith", GlobalStrings.AddSpouse }, Nodes(host, "Jo Smith").Take(3));
				IPerson john = host.RootWorkItem.Services.Get<IDataService>().People.Find(p => p.Name.ToString() == "John Smith");
				Assert.Equal("Jo Smith", john.GetPreferredParents().Primary.Name.ToString());
			}
		}

		[Fact]
		public void ThePickerAttachesAnExistingPersonAsTheFather()
		{
			using (MainForm host = HostJobs.OpenSample(tree => tree.Db.Execute("INSERT INTO Person (ID, Sex, GivenName, FamilyName) VALUES (8, 1, 'Tom', 'Lee')")))
			{
				host.Show(); // a node is clicked on the shown window
				Nodes(host, "John Smith");
				HostJobs.Run(host, "Add person: the father",
					dialog =>
					{
						TextBox name = HostJobs.Find<TextBox>(dialog, "textBoxName");
						name.Focus();
						name.SelectedText = "Tom"; // "Tom Smith": the family name is suggested
						name.Text = "Tom Lee";
						dialog.ValidateChildren();
						HostJobs.Find<Button>(dialog, "buttonSelectPerson").PerformClick();
						Assert.Equal("Tom Lee", HostJobs.Find<TextBox>(dialog, "textBoxName").Text);
						HostJobs.Find<Button>(dialog, "buttonOK").PerformClick();
						return true;
					},
					picker =>
					{
						ListView people = HostJobs.Find<ListView>(picker, "lstPeople");
						if (people.VirtualListSize == 0)
							return false; // the people load after an await
						Assert.Equal("Lee, Tom", HostJobs.Find<TextBox>(picker, "txtFind").Text); // the typed name, found
						HostJobs.Find<Button>(picker, "btnOK").PerformClick();
						return true;
					});
				MyFamily.Shared.PersonManager people = host.RootWorkItem.Services.Get<IDataService>().People;
				Assert.Equal(8, people.Count);
				Assert.Equal("Tom Lee", people.Find(p => p.Name.ToString() == "John Smith").GetPreferredParents().Primary.Name.ToString());
			}
		}

		/// <summary>The recent-people button lists each person selected, newest first; a click selects him. Each selection is a visit of the History table.</summary>
		[Fact]
		public void TheRecentPeopleAreTheSelectionsNewestFirstAndEachIsAVisit()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				host.Show(); // a node is clicked on the shown window
				Nodes(host, "John Smith");
				HostJobs.Run(host, "Mini-navigator: click the child node");
				Nodes(host, "William Smith");
				host.People.MiniNav.Controls.OfType<MiniNavSplitButton>().ElementAt(4).PerformClick(); // his mother
				Nodes(host, "Mary Walsh");
				Control button = HostJobs.Find<Control>(host.People.MiniNav, "buttonFind");
				button.ContextMenuStrip.Show(button, Point.Empty);
				ToolStripItem[] recent = button.ContextMenuStrip.Items.Cast<ToolStripItem>().ToArray();
				Assert.Equal(new[] { "Mary Walsh", "William Smith", "John Smith" }, recent.Select(i => i.Tag.ToString()));
				Assert.All(recent, i => Assert.StartsWith(i.Tag + " (", i.Text));
				Assert.Equal(new[] { 1, 3, 2 }, host.RootWorkItem.Services.Get<IDataService>().GetAllHistory().Select(e => e.ID));
				recent[1].PerformClick();
				Nodes(host, "William Smith");
				Assert.Equal("William Smith", host.RootWorkItem.State["SelectedPerson"].ToString());
			}
		}

		/// <summary>A couple's child node shows the child on the home person's line, not the first child.</summary>
		[Fact]
		public void TheChildNodeIsTheChildOnTheHomePersonsLine()
		{
			using (MainForm host = HostJobs.OpenSample(tree => tree.Db.Execute("UPDATE Setting SET Value = '4' WHERE Name = 'HomePerson'")))
			{
				host.Show(); // the people workspace is active
				Nodes(host, "Ellen Smith");
				IPerson john = host.RootWorkItem.Services.Get<IDataService>().People.Get(1);
				host.RootWorkItem.EventTopics["PersonSelected"].Fire(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(john, false)), host.RootWorkItem, PublicationScope.Global);
				Assert.Equal("Ellen Smith", Nodes(host, "John Smith")[0]);
			}
		}

		[Theory]
		[InlineData("S", "Jo Smith")] // a son and a mother take the family name
		[InlineData("M", "Jo Smith")]
		[InlineData("W", "Jo")] // a wife doesn't
		public void ATypedNameTakesTheFamilyNameAsTheRoleSays(string role, string name)
		{
			using (AddPersonDialog dialog = new AddPersonDialog())
			{
				dialog.Initialize(Task.FromResult(new List<string>()), role, null, "Smith");
				dialog.textBoxName.SelectedText = "Jo";
				Assert.Equal(name, dialog.textBoxName.Text);
			}
		}

		/// <summary>The people of the nodes (the text of an empty node) once the mini-navigator shows the focus person: child, focus, spouse, father, mother.</summary>
		private static string[] Nodes(MainForm host, string focus)
		{
			MiniNavSplitButton[] nodes = host.People.MiniNav.Controls.OfType<MiniNavSplitButton>().ToArray();
			Stopwatch watch = Stopwatch.StartNew();
			using (new ThisThreadPosts(host))
			{
				while ((nodes[1].Tag as IPerson)?.Name.ToString() != focus)
				{
					Assert.True(watch.ElapsedMilliseconds < 30000, "the mini-navigator shows " + nodes[1].Text);
					Application.DoEvents();
					Thread.Sleep(10);
				}
			}
			return nodes.Select(n => n.Tag is IPerson person ? person.Name.ToString() : n.Text).ToArray();
		}
	}
}
