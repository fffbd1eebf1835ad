/*
 * Opens the sample tree, runs the Change fact data tool and works its dialog from a callback. The
 * callback returns false while the grid is hidden or Uncheck All is off, and true once OK is
 * clicked. It then checks the status text and that only one birth in the tree became private.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FTM.Data;
using FTM.Host;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class ChangeFactDataTests
	{
		/// <summary>
		/// Invokes the protected OnClick, which raises Click as a user click would; for a CheckBox
		/// this also toggles Checked.
		/// </summary>
		private static void Click(Control control, EventArgs e)
			=> typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });

		[Fact]
		public void TheBirthsAreListedAndTheTickedOneIsMadePrivate()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "Change fact data",
					change =>
					{
						DataGridView grid = HostJobs.Find<DataGridView>(change, "_dataGrid");
						if (!grid.Visible || !HostJobs.Find<Button>(change, "btnUncheckAll").Enabled)
							return false;
						// The sample tree's birth facts fill seven rows.
						Assert.Equal(7, grid.Rows.Count);
						HostJobs.Find<Button>(change, "btnUncheckAll").PerformClick();
						// With no row ticked, OK stays disabled.
						Assert.False(HostJobs.Find<Button>(change, "btnOk").Enabled);
						CheckBox makePrivate = HostJobs.Find<CheckBox>(change, "chkChangePrivateStatus");
						Click(makePrivate, EventArgs.Empty);
						Assert.True(makePrivate.Checked);
						DataGridViewRow william = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == "William Smith");
						// A click in column 0 of William Smith's row ticks it, and OK becomes
						// enabled.
						typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, william.Index) });
						Assert.True(HostJobs.Find<Button>(change, "btnOk").Enabled);
						HostJobs.Find<Button>(change, "btnOk").PerformClick();
						return true;
					});
				Assert.Equal("Facts changed: 1", host.StatusText);
				IDataService tree = host.RootWorkItem.Services.Get<IDataService>();
				Assert.True(tree.People.Get(3).Birth.IsPrivate);
				// Exactly one private birth shows that the unticked rows were left alone.
				Assert.Equal(1, tree.Facts.FindAll(FactTypeID.Birth).Count(f => f.IsPrivate));
			}
		}
	}
}
