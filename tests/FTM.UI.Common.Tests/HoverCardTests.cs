/*
 * Opens the hover card for the selected person of a sample host and checks the card. Its content
 * is sized to its preferred size, and the birth and death lines carry the expected labels, texts
 * and fonts. No label is smaller than its preferred size or lies outside its parent and
 * grandparent, and closing the card disposes it. A second test runs several people jobs on a new
 * empty tree and checks that each one reports that no person is selected.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Host;
using FTM.Shared;
using FTM.UI.Common.Tests.TreeTools;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class HoverCardTests
	{
		[Fact]
		public void TheHoverCardOfTheSelectedPersonShowsBirthAndDeath()
		{
			using (PeopleHost people = new PeopleHost())
			using (ToolStripDropDown card = people.Host.People.ShowHoverCard(new Point(100, 100)))
			{
				Control content = ((ToolStripControlHost)card.Items[0]).Control;
				Assert.Equal(content.PreferredSize, content.Size);
				PedigreeHoverInfoControl info = content.Controls.OfType<PedigreeHoverInfoControl>().Single();
				Assert.Equal("Born:", info.labelBirth.Text);
				Assert.StartsWith("12 Mar 1820 ", info.labelBirthDate.Text);
				Assert.StartsWith("1890 ", info.labelDeathDate.Text);
				Assert.Same(PedigreeHoverInfoFontsFactory.BoldFont, info.labelBirth.Font);

				Control birthLine = content.Controls["birthLine"];
				Assert.Equal("Birth:", people.Find<Label>(birthLine, "lblFactType").Text);
				Assert.Equal("12 Mar 1820", people.Find<Label>(birthLine, "lblFactDate").Text);
				Assert.NotEqual("", people.Find<Label>(birthLine, "lblFactPlace").Text);

				// In the controls' own font, each line in full; closed, the card is disposed.
				Assert.Equal(Control.DefaultFont, birthLine.Font);
				// The labels of the info control's first child and the labels of the birth line
				// are checked together, in both size and placement.
				foreach (Label label in info.Controls[0].Controls.OfType<Label>().Concat(birthLine.Controls.OfType<Label>()))
				{
					Assert.True(label.Width >= label.PreferredWidth && label.Height >= label.PreferredHeight, label.Name + " is clipped");
					Assert.True(label.Parent.ClientRectangle.Contains(label.Bounds) && label.Parent.Parent.ClientRectangle.Contains(label.Parent.Bounds), label.Name + " is cut off");
				}
				card.Close();
				Assert.True(card.IsDisposed);
			}
		}

		[Fact]
		public void OnAnEmptyTreeTheCardTheMiniNavigatorAddFatherAndThePeopleIndexAndFilterSayNoPersonIsSelected()
		{
			using (MainForm host = new MainForm())
			{
				host.OpenTree(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm"));
				foreach (string job in new[] { "Hover card", "Mini-navigator", "Add person: the father", "People index", "People filter (D3)" })
				{
					// The status is cleared before each job, so the text read afterwards can only
					// come from that job and not from the previous one.
					host.ReportStatus("");
					HostJobs.Run(host, job);
					Assert.Equal("No person is selected", host.StatusText);
				}
			}
		}
	}
}
