/*
 * Restores trees through the "Restore a backup" job. Each test puts the backup's path in the
 * RestoreFileName state before the run. It then answers the job's windows in turn, password
 * prompts and then the save dialog filled by RtfExportTests.Save. Finally it checks that the
 * restored file is now the open tree. One backup is a password-protected zip built here; the other
 * is written by the host's BackupFtmDatabase command.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Host;
using ICSharpCode.SharpZipLib.Zip;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class RestoreBackupTests
	{
		/// <summary>A backup of the sample tree with a password: a wrong one asks again, the right one restores the tree to the file chosen and opens it.</summary>
		[Fact]
		public void AWrongPasswordAsksAgainThenTheTreeIsRestoredAndOpened()
		{
			// A folder of its own, named by a new Guid, so runs can't share files.
			string folder = Path.Combine(Path.GetTempPath(), "restore-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string tree = Path.Combine(folder, "Sample.ftm");
			// The residence added here makes the restored tree differ from a fresh sample; it is
			// one of the 3 facts counted at the end.
			using (DataManager sample = DataManager.CreateSample(tree))
				sample.People.Get(1).Facts.Create(new FactData { Type = FactTypeID.Residence, Date = "1860", Place = "Cork, Ireland" });
			string backup = Path.Combine(folder, "Sample.ftmb");
			// With Password set, SharpZipLib encrypts the entry, so the job has to ask for the
			// password before it can read the tree.
			using (ZipOutputStream zip = new ZipOutputStream(File.Create(backup)) { Password = "secret" })
			{
				zip.PutNextEntry(new ZipEntry("Sample.ftm"));
				byte[] bytes = File.ReadAllBytes(tree);
				zip.Write(bytes, 0, bytes.Length);
			}
			string target = Path.Combine(folder, "Restored.ftm");
			using (MainForm host = HostJobs.OpenSample())
			{
				host.RootWorkItem.State["RestoreFileName"] = backup;
				// HostJobs never runs a step on a window it already handled, so the second
				// password step runs only if the wrong answer opens a new prompt.
				HostJobs.Run(host, "Restore a backup",
					password => EnterPassword(password, "wrong", false),
					password => EnterPassword(password, "secret", true),
					save => RtfExportTests.Save(save, target));
				Assert.Equal("Open tree: " + target, host.StatusText);
				IPerson john = host.RootWorkItem.Services.Get<IDataService>().People.Get(1);
				Assert.Equal(3, john.Facts.Count);
			}
		}

		/// <summary>The backup the library asks for before a roll back: a .ftmb beside the tree, which Restore a backup reads.</summary>
		[Fact]
		public void TheBackupBeforeARollBackIsOneRestoreReads()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				IDataService tree = host.RootWorkItem.Services.Get<IDataService>();
				int people = tree.People.Count;
				host.RootWorkItem.Commands["BackupFtmDatabase"].Execute();
				// The backup is looked for beside the tree, with the .ftmb extension.
				host.RootWorkItem.State["RestoreFileName"] = Path.ChangeExtension(tree.FileName, ".ftmb");
				string target = Path.ChangeExtension(tree.FileName, ".restored.ftm");
				HostJobs.Run(host, "Restore a backup", save => RtfExportTests.Save(save, target));
				Assert.Equal("Open tree: " + target, host.StatusText);
				Assert.Equal(people, host.RootWorkItem.Services.Get<IDataService>().People.Count);
			}
		}

		/// <summary>
		/// wrongBefore is whether the wrong-password label should already show; returning true
		/// moves HostJobs to the next step.
		/// </summary>
		private static bool EnterPassword(Form dialog, string password, bool wrongBefore)
		{
			Assert.Equal(wrongBefore, HostJobs.Find<Label>(dialog, "labelWrongInputMessage").Visible);
			HostJobs.Find<TextBox>(dialog, "txtPassword").Text = password;
			HostJobs.Find<Button>(dialog, "btnOK").PerformClick();
			return true;
		}
	}
}
