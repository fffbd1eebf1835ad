using System.Windows.Forms;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;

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
			AddJob(jobs, "Date calculator (C2)", () =>
			{
				// Opened on the selected person's birth date, as its callers set BirthDate.
				using (DateCalculatorDlg calculator = new DateCalculatorDlg())
				{
					calculator.BirthDate = (RootWorkItem.State["SelectedPerson"] as IPerson)?.Birth?.Date;
					calculator.ShowDialog(this);
				}
			});
			AddJob(jobs, "Find place (C4)", () =>
			{
				var findPlace = RootWorkItem.WorkItems.AddNew<ControlledWorkItem<FindPlaceDialogController>>();
				findPlace.Run();
				ReportStatus("Place: " + (findPlace.Controller.Place?.ToString() ?? "none"));
			});
		}
	}
}
