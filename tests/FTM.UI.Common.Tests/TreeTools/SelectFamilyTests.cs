/*
 * Opens "Select family" for the selected person. It expects one card for each family from his
 * parents and his own relationships. Clicking the last card's mother label picks that family, and
 * OK returns it. The status text and the status strip then both name that couple.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FTM.Host;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class SelectFamilyTests
	{
		[Fact]
		public void EachFamilyOfThePersonIsACardAndOkReturnsThePickedOne()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				IPerson person = (IPerson)host.RootWorkItem.State["SelectedPerson"];
				// Parents' families, then his own; the test picks the last of these to match the
				// last card.
				IRelationship[] families = person.GetParents().Concat(person.GetRelationships(false)).ToArray();
				HostJobs.Run(host, "Select family",
					selectFamily =>
					{
						FlowLayoutPanel cards = HostJobs.Find<FlowLayoutPanel>(selectFamily, "flowLayoutPanelRelationships");
						Assert.Equal(families.Length, cards.Controls.Count);
						Button ok = HostJobs.Find<Button>(selectFamily, "buttonOK");
						// OK stays disabled until a card is clicked.
						Assert.False(ok.Enabled);
						SelectFamilyPanel last = (SelectFamilyPanel)cards.Controls[cards.Controls.Count - 1];
						// OnClick is protected, so reflection raises the label's click as a mouse
						// click would.
						typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(last.labelMother, new object[] { EventArgs.Empty });
						ok.PerformClick();
						return true;
					});
				IRelationship picked = families.Last();
				// With ?. a missing partner adds nothing, since concatenating null gives an empty
				// string.
				string family = "Family: " + picked.Primary?.Name + " & " + picked.Secondary?.Name;
				Assert.Equal(family, host.StatusText);
				// As the status line shows it: a lone '&' marks a mnemonic, "&&" is an '&'.
				Assert.Equal(family, Regex.Replace(host.Controls.OfType<StatusStrip>().Single().Items[0].Text, "&(.)", "$1"));
			}
		}
	}
}
