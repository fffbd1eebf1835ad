using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraPrinting;
using FTM.Shared;
using FTM.UI.Common;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;

namespace FTM.Host
{
	/// <summary>Find and replace, restoring a backup and export to RTF or e-mail on the Jobs menu.</summary>
	public partial class MainForm
	{
		private void AddFindRestoreExportJobs(ToolStripMenuItem jobs)
		{
			// What the rest of the program does for these jobs: closing the open tree (the restore
			// closes it first), opening and deleting tree files, and the backup.
			RootWorkItem.Commands["CloseFtmDatabase"].ExecuteAction += (s, e) =>
			{
				CloseTree();
				RootWorkItem.State["CommandExecutionResult"] = true;
			};
			RootWorkItem.Commands["BackupFtmDatabase"].ExecuteAction += (s, e) => BackupTree();
			RootWorkItem.Items.Add(new TreeFiles(this));

			AddJob(jobs, "Find and replace (C14)", () =>
			{
				// The find and replace lists are kept while the program runs; the options start as
				// the dialog's designer ticks them.
				if (RootWorkItem.Services.Get<FindAndReplaceViewModel>() == null)
					RootWorkItem.Services.Add(new FindAndReplaceViewModel { FindWholeWordsOnly = true, IncludeFacts = true, IncludeMedia = true, IncludeNotes = true, IncludePlaces = true, IncludeSources = true, IncludeTasks = true });
				using (FindAndReplaceDialog dialog = RootWorkItem.SmartParts.AddNew<FindAndReplaceDialog>())
				{
					try
					{
						dialog.ShowDialog(this);
					}
					finally
					{
						RootWorkItem.SmartParts.Remove(dialog);
					}
				}
			});
			AddJob(jobs, "Restore a backup (C15)", () =>
			{
				var restore = RootWorkItem.WorkItems.AddNew<ControlledWorkItem<RestoreFtmDatabaseController>>();
				restore.Run();
				restore.Terminate();
				ReportStatus("Open tree: " + (RootWorkItem.Services.Get<IDataService>()?.FileName ?? "none"));
			});
			AddJob(jobs, "Export to RTF (C17)", () => RTFExporter.ExportToRtf(PeopleDocument(), Handle, false));
			AddJob(jobs, "Send as RTF by e-mail (C17)", () => RTFExporter.ExportToRtf(PeopleDocument(), Handle, true));
		}

		/// <summary>
		/// The backup the library asks for before it changes the tree (a roll back): a .ftmb zip
		/// of the open tree beside it, named after it, as Restore a backup reads it.
		/// </summary>
		private void BackupTree()
		{
			string tree = RootWorkItem.Services.Get<IDataService>().FileName;
			string backup = Path.ChangeExtension(tree, ".ftmb");
			using (ZipOutputStream zip = new ZipOutputStream(File.Create(backup)))
			using (FileStream file = new FileStream(tree, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				zip.PutNextEntry(new ZipEntry(Path.GetFileName(tree)));
				file.CopyTo(zip);
			}
			ReportStatus("Backed up to " + backup);
		}

		/// <summary>A report of the open tree, as a report view hands its printing system: a line a person.</summary>
		private PrintingSystemBase PeopleDocument()
		{
			FTM.Data.DataManager tree = (FTM.Data.DataManager)RootWorkItem.Services.Get<IDataService>();
			PrintingSystemBase document = new PrintingSystemBase();
			document.ExportOptions.PrintPreview.DefaultFileName = "People";
			document.ExportOptions.Email.Subject = "People of " + Path.GetFileNameWithoutExtension(tree.FileName);
			document.Pages.Add(string.Join("\n", tree.Db.Query("SELECT ID FROM Person ORDER BY FamilyName, GivenName").Select(r => Utils.BuildBioString(tree.People.Get((int)(long)r["ID"])))));
			return document;
		}

		/// <summary>Opens and deletes the tree files the library asks for.</summary>
		private class TreeFiles
		{
			private readonly MainForm _host;

			public TreeFiles(MainForm host)
			{
				_host = host;
			}

			[EventSubscription("OpenFtmFile")]
			public void OnOpenFtmFile(object sender, EventArgs<Tuple<string, bool>> e)
			{
				_host.OpenTree(e.Data.Item1);
			}

			[EventSubscription("DeleteFtmFile")]
			public void OnDeleteFtmFile(object sender, EventArgs<(string, bool)> e)
			{
				File.Delete(e.Data.Item1);
			}
		}
	}
}
