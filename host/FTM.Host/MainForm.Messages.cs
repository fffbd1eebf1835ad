using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.Common;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.Services;
using FTM.UI.Common.StandartWindows;
using FTM.UI.Common.StatusMessage;

namespace FTM.Host
{
	/// <summary>
	/// The host's part in messages and progress: the message box service, the status banner, the
	/// workspace views the library switches to, and the jobs that show a box, a progress or a dialog.
	/// </summary>
	public partial class MainForm
	{
		/// <summary>The views of the rest of the program that WorkspaceSwitcher runs.</summary>
		private static readonly string[] ViewCommands =
		{
			"Plan_View", "People_View", "People_ViewFamily", "People_ViewPerson", "Places_View", "Media_View",
			"Sources_View", "Publish_View", "Research_View", "TreeSharing_View"
		};

		private StatusMessagePanel _statusPanel;

		public StatusMessagePanel StatusPanel
		{
			get { return _statusPanel; }
		}

		private void AddMessages()
		{
			FTMApplicationContext.Instance.MainForm = this;
			FTMMessageBoxService messageBoxService = new FTMMessageBoxService();
			RootWorkItem.Services.Add<IFTMMessageBoxService>(messageBoxService);
			RootWorkItem.Services.Add<IMessageBoxService>(messageBoxService);
			foreach (string name in ViewCommands)
			{
				string view = name;
				RootWorkItem.Commands[view].ExecuteAction += (s, e) => ReportStatus("View: " + view);
			}

			_statusPanel = new StatusMessagePanel { Visible = false, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			_statusPanel.SetBounds(0, _menu.Bottom, ClientSize.Width, _statusPanel.Height);
			Controls.Add(_statusPanel);
			// The banner's queue works on its own thread and marshals to the panel's thread: the
			// hidden panel's window is made here, on the UI thread, once the main window's is (made
			// first, else Mono puts the panel under a hidden parent).
			IntPtr handle = Handle;
			handle = _statusPanel.Handle;
		}

		private void AddMessageJobs(ToolStripMenuItem jobs)
		{
			AddJob(jobs, "Message box (B1)", () =>
			{
				IMessageBox box = RootWorkItem.Services.Get<IFTMMessageBoxService>().CreateSimpleDialog("A sample message", "Its details.");
				ReportStatus("Message box: button " + box.ShowDialog());
			});
			AddJob(jobs, "Backup warning (B2)", () =>
				ReportStatus("Back up: " + RootWorkItem.Services.Get<IFTMMessageBoxService>().ShowBackupWarningDialog()));
			AddJob(jobs, "Wait dialog (B5)", () =>
			{
				using (WaitDialog dialog = new WaitDialog("Working", new Thread(() => Thread.Sleep(1000))))
					dialog.ShowDialog(this);
				ReportStatus("Wait dialog: done");
			});
			AddJob(jobs, "Date entry error (B6)", () =>
			{
				DateEntryErrorDialogViewModel viewModel = new DateEntryErrorDialogViewModel(null, "31 Feb 1900", "The date could not be read.", "Birth");
				bool? result = new DateEntryErrorDialog { DataContext = viewModel }.ShowDialog();
				ReportStatus("Date entry error: " + result + (viewModel.Ignore ? ", ignore" : ""));
			});
			AddJob(jobs, "Choose a folder (B7)", () =>
			{
				using (WinFormFolderBrowserDialog dialog = new WinFormFolderBrowserDialog())
					ReportStatus(dialog.ShowDialog() ? "Folder: " + dialog.SelectedPath : "Folder: none");
			});
		}

		/// <summary>
		/// Registers the open tree's own settings, shows the banner's message and switches to the
		/// start workspace.
		/// </summary>
		private void OnTreeOpened(DataManager tree)
		{
			RootWorkItem.Services.Add<IFtmDatabaseNext>(tree.NextDB);
			_statusPanel.ShowMessage(new FtmStatusMessage("Opened " + System.IO.Path.GetFileNameWithoutExtension(tree.FileName), FtmStatusType.Info) { CanBeStoppedShowing = true });
			WorkspaceSwitcher.TrySwitchWorkspace(RootWorkItem);
		}
	}
}
