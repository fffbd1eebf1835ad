using System.Windows.Forms;
using FTM.UI.Common;
using MyFamily.Shared.Interfaces;

namespace FTM.Host
{
	/// <summary>Change fact data on the Jobs menu: built once ChangeFactData is (it needs PeopleFilterDialog).</summary>
	public partial class MainForm
	{
		partial void AddChangeFactDataJob(ToolStripMenuItem jobs)
		{
			AddJob(jobs, "Change fact data (C10)", () =>
			{
				// Every birth in the tree, as the program opens it for a fact type.
				ChangeFactData change = RootWorkItem.Items.AddNew<ChangeFactData>();
				try
				{
					// Its loader thread adds the rows through the grid's window: it starts once the dialog has one.
					change.Load += (s, e) => change.LoadFacts(FactTypeID.Birth);
					RootWorkItem.Workspaces["ModalWindows"].Show(change);
					ReportStatus("Facts changed: " + change.RecordsChanged);
				}
				finally
				{
					RootWorkItem.Items.Remove(change);
					change.Dispose();
				}
			});
		}
	}
}
