using System.Windows.Forms;

namespace FTM.Host
{
	/// <summary>The people toolbar of the Jobs menu: shows it above the index again where it is not shown.</summary>
	public partial class MainForm
	{
		private void AddPanelJobs(ToolStripMenuItem jobs)
		{
			AddJob(jobs, "People toolbar (D6)", () =>
			{
				if (People.WorkItem == null)
					ReportStatus("No tree is open");
				else if (People.Toolbar == null)
					People.OpenToolbar();
				else
					ReportStatus("People toolbar shown above the index");
			});
		}
	}
}
