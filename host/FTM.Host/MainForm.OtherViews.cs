using System.Windows.Forms;
using FTM.Connectivity;
using FTM.UI.Common.HistoricalWeatherDialog;
using MyFamily.Shared.Interfaces;

namespace FTM.Host
{
	/// <summary>
	/// The other views (H) of the Jobs menu, run the way the full program runs them. Their windows
	/// are WPF: where WPF can't run, the failure is reported in the status line.
	/// </summary>
	public partial class MainForm
	{
		private void AddOtherViewJobs(ToolStripMenuItem jobs)
		{
			ToolStripMenuItem views = new ToolStripMenuItem("&Other views");
			jobs.DropDownItems.Add(views);
			AddJob(views, "Historical weather of the birth (H3)", () =>
			{
				HistoricalWeatherView view = new HistoricalWeatherView(RootWorkItem.Services.Get<IConnectionManager>());
				view.Show(this);
				view.SetFact((RootWorkItem.State["SelectedPerson"] as IPerson)?.Birth);
			});
		}
	}
}
