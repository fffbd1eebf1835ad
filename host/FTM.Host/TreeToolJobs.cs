using System.Windows.Forms;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;

namespace FTM.Host
{
	/// <summary>The tree tools (C1-C18) on the Jobs menu, each started the way the full program starts it.</summary>
	public partial class MainForm
	{
		private void AddTreeToolJobs(ToolStripMenuItem jobs)
		{
			AddJob(jobs, "Soundex calculator (C1)", () =>
			{
				var soundex = RootWorkItem.WorkItems.AddNew<ControlledWorkItem<SoundexCalculatorDialogController>>();
				soundex.Controller.InitSoundexController("");
				soundex.Run();
			});
		}
	}
}
