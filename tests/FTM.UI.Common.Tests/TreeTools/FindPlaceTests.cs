/*
 * Gives person 6 two residences in places starting "Spr", which brings the tree to five places. It
 * then runs Find place, searching and stepping through matches with the tool strip, and checks
 * that OK reports the chosen place in the status text.
 */
using System.Windows.Forms;
using FTM.Host;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class FindPlaceTests
	{
		[Fact]
		public void TypingSelectsTheFirstMatchAndOkReturnsThePlace()
		{
			using (MainForm host = HostJobs.OpenSample(tree =>
			{
				IPerson thomas = tree.People.Get(6);
				thomas.Facts.Create(new FactData { Type = FactTypeID.Residence, Date = "1900", Place = "Springfield, Illinois, USA" });
				thomas.Facts.Create(new FactData { Type = FactTypeID.Residence, Date = "1905", Place = "Spring Hill, Tennessee, USA" });
			}))
			{
				HostJobs.Run(host, "Find place",
					findPlace =>
					{
						ListView places = HostJobs.Find<ListView>(findPlace, "lstPlace");
						// The list stays empty until its places are loaded, so the callback waits.
						if (places.VirtualListSize == 0)
							return false;
						Assert.EndsWith(": 5", HostJobs.Find<Label>(findPlace, "lblCount").Text);
						ToolStrip toolStrip = HostJobs.Find<ToolStrip>(findPlace, "toolStrip");
						ToolStripItem find = toolStrip.Items["txtFind"];
						find.Text = "Spr";
						// The places sort alphabetically, and typing selects the first one that
						// starts with the text: Spring Hill, at index 3.
						Assert.Equal(3, places.SelectedIndices[0]); // Boston, Cork, Salem, Spring Hill, Springfield
						find.Text = "Xyz";
						// Text that matches nothing leaves the selection where it was.
						Assert.Equal(3, places.SelectedIndices[0]);
						find.Text = "Spr";
						toolStrip.Items["tsbFindNext"].PerformClick();
						Assert.Equal(4, places.SelectedIndices[0]);
						toolStrip.Items["tsbFindPrev"].PerformClick();
						Assert.Equal(3, places.SelectedIndices[0]);
						// Find Next moves to Springfield, which OK returns.
						toolStrip.Items["tsbFindNext"].PerformClick();
						HostJobs.Find<Button>(findPlace, "btnOK").PerformClick();
						return true;
					});
				Assert.Equal("Place: Springfield, Illinois, USA", host.StatusText);
			}
		}
	}
}
