using System.Windows.Forms;
using FTM.Connectivity;
using FTM.UI.Common;
using FTM.UI.Common.DoubleProgressDialog;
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
			AddJob(views, "Two-bar progress (B5)", () =>
			{
				CustomDoubleProgressDialog dialog = new CustomDoubleProgressDialog("Progress");
				dialog.HeaderText = "Working";
				dialog.TotalProgressText = "Total";
				dialog.ProgressText = "Step";
				dialog.AddButton("Cancel", dialog.Close);
				dialog.ShowDialogAndWaitTask(System.Threading.Tasks.Task.Delay(2000), true);
				ReportStatus("Two-bar progress closed");
			});
			AddJob(views, "Check for Internet Explorer 11 (H6)", () =>
			{
				// The program runs this check at start: only on Windows 7 with an older
				// Internet Explorer does it ask to download version 11.
				FTM.UI.Common.RequiredSoftwareChecker.RequiredSoftwareChecker.CheckIE11forWin7();
				ReportStatus("Internet Explorer 11 check done on " + System.Environment.OSVersion);
			});
			AddJob(views, "Download a file (H6)...", () =>
			{
				// The download goes through urlmon, Windows' URL binder: where it is missing, the
				// failure is reported in the status line.
				using (OpenFileDialog source = new OpenFileDialog())
				{
					if (source.ShowDialog(this) != DialogResult.OK)
						return;
					string target = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileName(source.FileName));
					int result = MyDownloadManager.URLDownloadToFile(null, new System.Uri(source.FileName).AbsoluteUri, target, 0, System.IntPtr.Zero);
					ReportStatus(result == 0 ? "Downloaded to " + target : "Download failed: 0x" + result.ToString("X8"));
				}
			});
		}
	}
}
