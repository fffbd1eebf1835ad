using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using FTM.Connectivity;
using FTM.UI.Common;
using FTM.UI.Common.DoubleProgressDialog;
using FTM.UI.Common.HistoricalWeatherDialog;
using FTM.UnsafeNativeMethods;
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
				// A browser hands the download to the download manager as a URL moniker of urlmon,
				// Windows' URL binder, and a bind context: where urlmon is missing, the failure is
				// reported in the status line.
				using (OpenFileDialog source = new OpenFileDialog())
				{
					if (source.ShowDialog(this) != DialogResult.OK)
						return;
					MyDownloadManager manager = new MyDownloadManager();
					manager.ManageDownload += (s, e) => ReportStatus("Download of " + e.Resource);
					manager.DownloadStarted += (s, e) => ReportStatus("Downloading " + e.Filename);
					manager.DownloadProgress += (s, e) => ReportStatus("Downloaded " + e.ProgressPercentage + "%");
					manager.DownloadCancelled += (s, e) => ReportStatus("Download cancelled");
					manager.DownloadComplete += (s, e) =>
					{
						ReportStatus(e.Success ? "Download complete" : "Download failed");
						manager.Dispose();
					};
					IMoniker url = CreateURLMoniker(null, new System.Uri(source.FileName).AbsoluteUri);
					((IDownloadManager)manager).Download(url, CreateBindCtx(0), 0, 0, System.IntPtr.Zero, null, null, 0);
				}
			});
		}

		[DllImport("urlmon.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
		private static extern IMoniker CreateURLMoniker(IMoniker context, string url);

		[DllImport("ole32.dll", PreserveSig = false)]
		private static extern IBindCtx CreateBindCtx(uint reserved);
	}
}
