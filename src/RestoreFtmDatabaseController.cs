/*
 * Restores a zipped family-tree backup (.ftmb or .ftmd) into a .ftm file chosen by the user, and
 * exports printed reports to RTF. Run takes the backup path from shared state or an open dialog.
 * Restore then reads the archive's sizes and password, asks for a destination, closes the open
 * database and checks disk space. DoRestore hands a worker thread running UnZipFiles to a modal
 * progress dialog, and the two threads communicate only through the controller's flag fields. When
 * extraction succeeds, the restored file is opened by raising OpenFtmFile.
 */
using DevExpress.XtraPrinting;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.IO;
using static FTM.Shared.Utils;
using FTM.UI.Common.Services;
using FTM.UI.Common.CustomMessageBoxes;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Practices.CompositeUI.EventBroker;
using NetSpell.SpellChecker;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FTM.UI.Common.RestoreFtmDatabase;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using MessageBoxService = FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common
{
	/// <summary>
	/// Most fields are written by the worker thread in UnZipFiles and read on the UI thread once
	/// the progress dialog closes, so each restore resets the flags it relies on before starting.
	/// </summary>
	public class RestoreFtmDatabaseController : Microsoft.Practices.SmartClient.Library.WorkItemController
	{
		private bool _restoreSucceeded;
		private bool _cancelRestore;
		private string _backupFileName;
		private string _restoreFileName;
		/// <summary>
		/// Sum of compressed entry sizes, used to size the progress dialog's range.
		/// </summary>
		private long _backupCompressedSize;
		/// <summary>
		/// Sum of uncompressed entry sizes, compared against free space at the destination.
		/// </summary>
		private long _backupRealSize;
		private bool _restoreError;
		private string _restoreErrorMessage;
		private ProgressDialog _progressDlg;
		/// <summary>
		/// Password captured while scanning the archive in GetZipFileInfo and reused for
		/// extraction; null when none was entered.
		/// </summary>
		private string _zipPasword;
		/// <summary>
		/// Name of the .ftm or .ftmm entry inside the archive; UnZipFiles leaves this entry out of
		/// the corrupted-entry list.
		/// </summary>
		private string _restoredOriginalFTMFileName = null;

		/// <summary>
		/// Raised with (destination, false) after a successful restore so the restored tree is
		/// opened.
		/// </summary>
		[EventPublication("OpenFtmFile", PublicationScope.Global)]
		public event EventHandler<FTM.Shared.EventArgs<Tuple<string, bool>>> OpenFtmFile;

		/// <summary>
		/// Raised with (destination, true) to remove an existing file at the destination; Restore
		/// checks afterwards that the file is really gone.
		/// </summary>
		[EventPublication("DeleteFtmFile", PublicationScope.Global)]
		public event EventHandler<FTM.Shared.EventArgs<(string, bool)>> DeleteFtmFile;

		/// <summary>
		/// The "RestoreFileName" state value is consumed once and cleared, so later runs prompt
		/// instead; a cancelled prompt yields null, which IsBackupFile rejects.
		/// </summary>
		public override void Run()
		{
			var filename = WorkItem.RootWorkItem.State["RestoreFileName"] as string;
			if(string.IsNullOrEmpty(filename))
				filename = PromptSource();
			else
				WorkItem.RootWorkItem.State["RestoreFileName"] = null;

			if(IsBackupFile(filename))
				Restore(filename);
		}


		private string PromptSource()
		{
			using (var dlg = new OpenFileDialog())
			{
				dlg.Filter = GlobalStrings.RestoreBackupFileFilter;
				dlg.Title = GlobalStrings.RestoreDatabaseTitle;
				if(dlg.ShowDialog() == DialogResult.OK) return dlg.FileName;
			}
			return null;
		}

		private string PromptDestination(string suggested)
		{
			using (var dlg = new SaveFileDialog())
			{
				dlg.InitialDirectory = Path.GetDirectoryName(suggested);
				dlg.Filter = GlobalStrings.RestoreBackupToFileFilter;
				dlg.Title = GlobalStrings.RestoreDatabaseToTitle;
				dlg.FileName = Path.GetFileName(suggested);
				dlg.AddExtension = true;

				var result = DialogResult.Cancel;
				// When the splash form is showing, the dialog is owned by it and shown on the
				// splash's thread so it is not hidden behind it.
				var owner = FTMApplicationContext.Instance.SplashWindow?.Target as SplashForm;

				// If SplashWindow is visible, we need to open dialog in the same thread regardless.
				if (owner != null && owner.Visible)
				{
					Action showDlg = () => { result = dlg.ShowDialog(owner); };
					if (owner.InvokeRequired)
						owner.Invoke(showDlg);
					else
						showDlg();
				}
				else
					result = dlg.ShowDialog();

				return result == DialogResult.OK ? dlg.FileName : null;
			}
		}

		/// <summary>
		/// The comparison is case-insensitive: "Family.FTMB" gives ".ftmb" and passes, while a null
		/// or empty name returns false.
		/// </summary>
		private bool IsBackupFile(string filename)
		{
			var ext = Path.GetExtension(filename)?.ToLower();
			return !string.IsNullOrEmpty(filename) && (ext == ".ftmb" || ext == ".ftmd");
		}

		private void Restore(string fromFile)
		{
			try
			{
				// An autobackup keeps the tree name stored inside the archive; any other backup
				// suggests its own name, so "Smith.ftmb" becomes "Smith.ftm".
				var restoreFromAutobackup = fromFile.ToLower().EndsWith("_autobackup.ftmb");
				_restoreError = false;
				_cancelRestore = false;
				GetZipFileInfo(fromFile, out string filename, out _backupRealSize, out _backupCompressedSize);
				// A cancelled password prompt sets _cancelRestore, and an unreadable archive sets
				// _restoreError before rethrowing; either way nothing further happens.
				if(_restoreError || _cancelRestore) return;
				_restoredOriginalFTMFileName = filename;

				if(!restoreFromAutobackup) filename = Path.GetFileNameWithoutExtension(fromFile) + ".ftm";

				filename = PromptDestination(Path.Combine(Settings.Default.ProjectFolder, filename));
				if(string.IsNullOrEmpty(filename)) return;

				_backupFileName = fromFile;
				// The flag is preset to true so the close command can set it to false when the
				// user refuses to close the current tree; the restore then stops and clears its
				// state.
				WorkItem.RootWorkItem.State["CommandExecutionResult"] = true;
				WorkItem.RootWorkItem.Commands["CloseFtmDatabase"].Execute();
				if(WorkItem.RootWorkItem.State["CommandExecutionResult"] as bool? == false)
				{
					_restoredOriginalFTMFileName = null;
					_backupFileName = null;
					return;
				}
				//destination file gets overwritten, so delete it first
				if(File.Exists(filename))
				{
					DeleteFtmFile?.Raise(this, (filename, true));
				}

				// If the delete handler could not remove the old file, the restore stops instead
				// of overwriting it.
				if(File.Exists(filename)) return;

				var freeSpace = filename.AvailableDiskSpace();
				var availableDiskSpace = freeSpace == null ? (long?) null : Convert.ToInt64(freeSpace);
				// When free space is unknown (null), both lifted comparisons are false and the
				// restore goes on; zero, or less space than the uncompressed total, stops it.
				if(availableDiskSpace <= 0 || availableDiskSpace < _backupRealSize)
				{
					MessageBox.Show(GlobalStrings.NotEnoughSpace, GlobalStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				_restoreFileName = filename;
				// UnZipFiles builds relative paths for the tree and its media folders, so the
				// working directory must be the destination folder before extraction starts.
				Directory.SetCurrentDirectory(Path.GetDirectoryName(filename));
				if(DoRestore(_zipPasword))
				{
					try
					{
						// A failure to open is reported on its own, and the restored files are
						// left on disk.
						OpenFtmFile?.Raise(this, new Tuple<string, bool>(filename, false));
					}
					catch
					{
						MessageBox.Show(GlobalStrings.OpenFileFailed, GlobalStrings.RestoreDatabaseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			catch(Exception e)
			{
				// Only corrupt-archive and missing-file errors produce a message; any other
				// exception ends the restore silently.
				if(e is ICSharpCode.SharpZipLib.Zip.ZipException)
				{
					MessageBox.Show(GlobalStrings.BackupFileIsCorruptedMessage, GlobalStrings.BackupDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else if(e is FileNotFoundException)
				{
					MessageBox.Show(string.Format(GlobalStrings.FileNotFoundWarning, fromFile), GlobalStrings.FileNotFound, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private bool DoRestore(string password = null)
		{
			InstrumentationTracer.TraceEvent(TraceEventType.Information, 0, "App.Restore");
			_restoreSucceeded = false;
			try
			{
				var t = new Thread((object state) => UnZipFiles(password));
				t.IsBackground = true;
				_cancelRestore = false;
				// The progress range is the compressed total plus one and is cast to int; the
				// dialog holds the worker thread and can be cancelled through CancelRestore.
				_progressDlg = new ProgressDialog(GlobalStrings.RestoreProgressDialogTitle, true, (int) _backupCompressedSize + 1, t, new[] { GlobalStrings.File}) { CanCancel = true };
				_progressDlg.Canceled += CancelRestore;
				// The modal dialog blocks here until the worker sets its DialogResult or closes
				// it.
				if(_progressDlg.Enabled)
				{
					var splash = FTMApplicationContext.Instance.SplashWindow?.Target as SplashForm;
					if (splash?.Visible == true)
					{
						if (splash.InvokeRequired)
						{
							var result = splash.BeginInvoke(new Action(() => _progressDlg.ShowDialog(splash)));
							// splash.BeginInvoke does not have a version where timeout is not specified.
							// The wait here prevents waiting infinitely  and also processes UI messages.
							while (!result.AsyncWaitHandle.WaitOne(1000))
							{
								System.Windows.Forms.Application.DoEvents();
							}
						}
						else
						{
							_progressDlg.ShowDialog(splash);
						}
					}
					else
					{ 
						_progressDlg.ShowDialog();
					}
				}

				// UnZipFiles stores the exception text in _restoreErrorMessage; it is shown on the
				// splash's thread when the splash is visible.
				if(_restoreError)
				{
					var splash = FTMApplicationContext.Instance.SplashWindow?.Target as SplashForm;
					if (splash?.Visible == true)
					{
						if (splash.InvokeRequired)
						{
							var result = splash.BeginInvoke(new Action(() => MessageBox.Show(splash, _restoreErrorMessage, GlobalStrings.RestoreError, MessageBoxButtons.OK, MessageBoxIcon.Error)));
							// splash.BeginInvoke does not have a version where timeout is not specified.
							// The wait here prevents waiting infinitely  and also processes UI messages.
							while (!result.AsyncWaitHandle.WaitOne(1000))
							{
								System.Windows.Forms.Application.DoEvents();
							}
						}
						else
						{
							MessageBox.Show(splash, _restoreErrorMessage, GlobalStrings.RestoreError, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
					else
						MessageBox.Show(_restoreErrorMessage, GlobalStrings.RestoreError, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return _restoreSucceeded;
			}
			finally
			{
				// Failures are traced with the destination name, including cancellations and
				// errors that leave _restoreSucceeded false.
				if(!_restoreSucceeded)
					InstrumentationTracer.TraceEvent(TraceEventType.Error, 13, "App.FileSourceFailed", new Dictionary<string, object>
					{
						{ "source", FTM.Shared.Instrumentation.AppFileSourceFailedSource.Restore },
						{ "name", _restoreFileName }
					});
			}
		}

		/// <summary>
		/// Scans the archive to total the entry sizes and find the tree entry, asking for a
		/// password when an encrypted entry appears. A wrong or missing password raises
		/// ZipException, the loop reopens the archive and asks again with the wrong-password label
		/// shown. Any other ZipException sets _restoreError and propagates to Restore.
		/// </summary>
		private void GetZipFileInfo(string fileName, out string ftmFilename, out long realSize, out long compressedSize)
		{
			realSize = 0;
			compressedSize = 0;
			ftmFilename = null;
			var isPasswordIncorrect = false;
			var wasAlreadyWrongPassEntered = false;

			while (isPasswordIncorrect == false)
			{
				try
				{
					using (var zis = new ZipInputStream(File.OpenRead(fileName)))
					{
						ZipEntry theEntry;
						while ((theEntry = zis.GetNextEntry()) != null)
						{
							// Only the first encrypted entry reached causes a prompt; after that
							// the flag is true and later entries reuse the password already set on
							// the stream.
							if (isPasswordIncorrect == false && theEntry.IsCrypted)
							{
								_zipPasword = ShowEnterPasswordDlg(!wasAlreadyWrongPassEntered);

								if (String.IsNullOrEmpty(_zipPasword))
									_zipPasword = null;

								// Cancelling ends the inner loop; the break after the try then
								// leaves the retry loop, and Restore sees _cancelRestore.
								if (_cancelRestore)
									break;

								zis.Password = _zipPasword;
								// Reading one byte forces decryption, so a bad password fails here
								// rather than during extraction.
								zis.ReadByte();
							}

							compressedSize += theEntry.CompressedSize;
							realSize += theEntry.Size;
							// When several entries end in .ftm or .ftmm, the last one read wins.
							if(theEntry.Name.EndsWith(".ftm") || theEntry.Name.EndsWith(".ftmm"))
							{
								ftmFilename = theEntry.Name;
							}

							isPasswordIncorrect = true; // consider properly entered when reached here
						}
					}
				}
				catch (ZipException zipEx)
				{
					if (zipEx.Message.Equals("Invalid password", StringComparison.InvariantCulture) ||
						zipEx.Message.Equals("No password set.", StringComparison.InvariantCulture))
					{
						wasAlreadyWrongPassEntered = true;
						isPasswordIncorrect = false;

						continue;
					}
					else
					{
						_restoreError = true;
						throw;
					}
				}
				break;
			}



		}
		

		/// <summary>
		/// Returns the typed password on OK; any other result sets _cancelRestore and returns null.
		/// </summary>
		private string ShowEnterPasswordDlg(bool firstTime)
		{


			using(var dlg = new EnterPasswordDialog())
			{
				if(!firstTime)
				{
					dlg.labelWrongInputMessage.Visible = true;
				}

				var splash = FTMApplicationContext.Instance.SplashWindow?.Target as SplashForm;
				DialogResult dlgRes = DialogResult.Cancel;
				if (splash?.Visible == true)
				{
					if (splash.InvokeRequired)
					{
						splash.Invoke(new Action(() => { dlgRes = dlg.ShowDialog(splash); }));
					}
					else
					{
						dlgRes = dlg.ShowDialog(splash);
					}
				}
				else
				{
					dlgRes = dlg.ShowDialog();
				}
				
				if (dlgRes == System.Windows.Forms.DialogResult.OK)
				{
					return dlg.txtPassword.Text;
				}

				_cancelRestore = true;
			}

			return null;

		}

		/// <summary>
		/// Runs on the worker thread in two passes: a test of the whole archive to find damaged
		/// entries, then a stream extraction that writes each entry under renamed paths. All dialog
		/// updates go through Invoke or BeginInvoke on the progress dialog.
		/// </summary>
		private void UnZipFiles(string password = null)
		{
			try
			{
				Path.GetFullPath(_restoreFileName);
				string fileName = Path.GetFileName(_restoreFileName);
				var truncName = fileName;
				// truncName is the destination name without its .ftm suffix, so "New.ftm" gives
				// "New"; it replaces the original tree name in folder paths.
				if(truncName.LastIndexOf(".ftm", StringComparison.CurrentCultureIgnoreCase) > -1)
				{
					truncName = truncName.Substring(0, truncName.LastIndexOf(".ftm", StringComparison.CurrentCultureIgnoreCase));
				}
				string prevPath = null;
				int byteCount = 0;
				var restoredFiles = new List<string>();
				var failedFiles = new List<string>();
				bool tryRestoreCorrupted = false;
				var corruptedEntry = new List<string>();
				int badCount = 0;
				//get corrupted files that prevent zipstream from uncompressing files correctly
				try
				{
					var testZip = new ZipFile(File.OpenRead(_backupFileName));
					if (password != null)
						testZip.Password = password;
					testZip.TestArchive(true, TestStrategy.FindAllErrors, (status, message) =>
					{
						// Collects entries that fail the test, except the tree file itself;
						// non-directory entries and zero-size directory entries are recorded.
						if (status.Operation == TestOperation.EntryComplete && !status.EntryValid && status.Entry != null &&
							(_restoredOriginalFTMFileName != status.Entry.Name))
						{
							if (!status.Entry.IsDirectory || status.Entry.Size == 0)
								corruptedEntry.Add(status.Entry.Name);
						}
					});

					// The user chooses whether to try restoring damaged media anyway; only the
					// restore button sets tryRestoreCorrupted, and the count shown uses distinct
					// names.
					if (corruptedEntry.Count > 0)
					{
						if (_progressDlg?.IsHandleCreated == true)
						{
							_progressDlg.Invoke(new Action(() =>
							{
								MessageBoxService.ButtonInfo restoreMediaButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.RestoreDlgRestoreMediaBtn,
								(box, index) => { tryRestoreCorrupted = true; });

								MessageBoxService.ButtonInfo skipMediaButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.RestoreDlgSkipMediaBtn);

								FTM.UI.Common.CustomMessageBoxes.CustomMessageBoxHelper.CreateStandardDialog(
								WorkItem.Services.Get<IFTMMessageBoxService>(),
								GlobalStrings.ProductName,
								GlobalStrings.RestoreDlgCorruptedMediaFound,
								string.Format(GlobalStrings.RestoreDlgCorruptedMediaFoundDesc, new HashSet<string>(corruptedEntry).Count),
								MessageBoxService.Image.Warning,
								new[] { restoreMediaButton, skipMediaButton },
								restoreMediaButton).ShowDialog();
							}));
						}
					}
				}
				catch (Exception)
				{ }

				using (var zis = new ZipInputStream(File.OpenRead(_backupFileName)))
				{
					// Only the first entry whose name contains .ftm or .ftmm (.ftmm when that is
					// its extension) is renamed to the destination name; its old base name becomes
					// prevPath.
					bool firstFTM = false;
					ZipEntry theEntry;
					while ((theEntry = zis.GetNextEntry()) != null)
					{
						if (_cancelRestore)
							break;

						if (theEntry.IsCrypted)
							zis.Password = password;

						var entryName = theEntry.Name;
						var chars = entryName.ToCharArray();
						foreach (char c in chars)
						{
							if ((int)c == 65533)
							{
								entryName = theEntry.Name;
								break;
							}
						}

						var path = FileUtils.GetValidatedFilePath(entryName);
						var nameOnly = path;
						string fileNameToCreate = null;
						try
						{
							// Get the paths. We need the dirName to create the directory for the file.
							var dirName = Path.GetDirectoryName(path);
							nameOnly = Path.GetFileName(path); // nameOnly is without directory

							// If the file name includes suffix .ftm/.ftmm then we need to rename it
							var nameExt = Path.GetExtension(nameOnly).ToLower();
							var ftmExt = ".ftm";
							if(nameExt == ".ftmm") ftmExt = ".ftmm";
							if(!firstFTM && nameOnly.LastIndexOf(ftmExt, StringComparison.CurrentCultureIgnoreCase) > -1)
							{
								prevPath = nameOnly.Substring(0, nameOnly.LastIndexOf(ftmExt, StringComparison.CurrentCultureIgnoreCase));
								nameOnly = fileName;
								firstFTM = true;
							}

							// strip parent path from file path name
							if(prevPath != null && dirName.IndexOf(prevPath, StringComparison.CurrentCultureIgnoreCase) == 0)
							{
								dirName = truncName + dirName.Substring(prevPath.Length);
							}
							if(dirName.Length > 0)
							{
								Directory.CreateDirectory(dirName);
							}

							fileNameToCreate = dirName.Length > 0 ? dirName + Path.DirectorySeparatorChar + nameOnly : nameOnly;

							//make sure not to overwrite files (since there could be duplicate names when removing file path)
							int dupid = 1;
							// Names already written in this run get a numeric suffix: "a.jpg"
							// becomes "a(1).jpg", and the counter goes on while that name exists
							// on disk; the outer loop checks the list again after each rename.
							while (restoredFiles.Contains(fileNameToCreate)) // someone added this file to new folder after removing the path, so we need to adjust the name of this file
							{
								string extension = fileNameToCreate.GetExtension();
								string nameSpec = fileNameToCreate.Substring(0, fileNameToCreate.Length - extension.Length) + "({0})" + extension;
								do
								{
									fileNameToCreate = String.Format(nameSpec, dupid++);
								} while (File.Exists(fileNameToCreate));
							}
							if (_progressDlg?.IsHandleCreated == true)
							{
								if (_progressDlg.InvokeRequired) _progressDlg.Invoke((MethodInvoker)delegate { _progressDlg.SetText(0, fileNameToCreate); });
								else _progressDlg.SetText(0, fileNameToCreate);
							}

							// Damaged entries are skipped unless the user chose to restore them;
							// they are counted and listed, and the write below is skipped for
							// them.
							if (corruptedEntry.Contains(theEntry.Name) && !tryRestoreCorrupted)
							{
								badCount++;
								failedFiles.Add(fileNameToCreate);
							}

							// Entries with no file-name part, such as folder entries, produce no
							// file.
							if (nameOnly != string.Empty && !failedFiles.Contains(fileNameToCreate))
							{
								// Manually write the file to disk.
								using (var bw = File.Create(fileNameToCreate))
								{
									// Copies in 40 KB chunks; byteCount is the running
									// uncompressed total over all files and drives the progress
									// bar.
									var data = new byte[40 * 1024];
									while (true)
									{
										int size = zis.Read(data, 0, data.Length);
										byteCount += size;
										if (_progressDlg?.IsHandleCreated == true)
										{
											if (_progressDlg.InvokeRequired) _progressDlg.Invoke((MethodInvoker)delegate { _progressDlg.StepTo(byteCount); });
											else _progressDlg.StepTo(byteCount);
										}
										if (size <= 0)
											break;
										bw.Write(data, 0, size);
									}
									restoredFiles.Add(fileNameToCreate);
								}
								var fi = new FileInfo(fileNameToCreate);
								// Both timestamps come from the archive entry, not the time of the
								// restore.
								fi.CreationTime = theEntry.DateTime;
								fi.LastWriteTime = theEntry.DateTime;
							}
						}
						catch
						{
							// Any failure on an entry counts it as bad, lists it and deletes
							// whatever part of the file was written.
							badCount++;
							if(!string.IsNullOrEmpty(fileNameToCreate))
							{
								failedFiles.Add(fileNameToCreate);
								if(File.Exists(fileNameToCreate)) File.Delete(fileNameToCreate);
							}
						}
					}
				}
				if(_cancelRestore)
				{
					// On cancel, every file written so far is deleted (folders stay), and
					// _restoreSucceeded stays false, so DoRestore returns false.
					foreach(var path in restoredFiles)
					{
						try
						{
							File.Delete(path);
						}
						catch (Exception)
						{ }
					}
					return;
				}
				else if (badCount > 0)
				{
					// Entries that could not be restored are reported in a scrollable list, but
					// the restore still counts as a success.
					string msg = GlobalStrings.ThereWereErrorsRestoringTheFile + "\r\n" +
						String.Format(GlobalStrings.FilesSuccessfullyRestored, restoredFiles.Count) + "\r\n\r\n" +
						GlobalStrings.FilesThatCouldNotBeRestored;
					if (_progressDlg?.IsHandleCreated == true)
					{
						_progressDlg.Invoke(new Action(() =>
						{
							FTM.UI.Common.CustomMessageBoxes.CustomMessageBoxHelper.CreateScrollableDialog(
						WorkItem.Services.Get<IFTMMessageBoxService>(),
						GlobalStrings.ProductName,
						msg,
						string.Join("\r\n", failedFiles),
						MessageBoxService.Image.Warning).ShowDialog();
						}));
					}
				}

				_restoreSucceeded = true;
				if(_progressDlg?.IsHandleCreated == true)
					_progressDlg.BeginInvoke(new MethodInvoker(() => { _progressDlg.DialogResult = DialogResult.OK; }));
			}
			catch (Exception ex)
			{
				// An unexpected error keeps its message for DoRestore to show and closes the
				// progress dialog without a result.
				_restoreError = true;
				_restoreErrorMessage = ex.Message;
				if(_progressDlg?.IsHandleCreated == true)
					_progressDlg.BeginInvoke(new MethodInvoker(() => { _progressDlg.Close(); }));
			}
		}

		private void CancelRestore(object sender, EventArgs e)
		{
			// The flag is checked only between entries, so a file already being written is
			// finished first.
			_cancelRestore = true;
		}
	}

	/// <summary>
	/// Exports a DevExpress printing system's document to a user-chosen RTF file, then either
	/// offers to open it or sends it by mail through MAPI.
	/// </summary>
	public static class RTFExporter
	{
		private const uint ErrorDllNotfound = 0x80050000;
		private const uint ErrorOutOfMemory = 0x80050007;
		private const uint ErrorFileTimeout = 0x80050008;
		private const int LargePdfFilePages = 600;
		/// <summary>
		/// The default folder is read from settings once, when the type is first used.
		/// </summary>
		private static string _directoryToSaveTo = Settings.Default.ProjectFolder;

		/// <summary>
		/// Any exception during export or sending is swallowed, and the cursor is always restored
		/// in finally.
		/// </summary>
		public static void ExportToRtf(PrintingSystemBase printingSystem, IntPtr handle, bool emailExportedFile)
		{
			string someTmp = null;
			var cursor = Cursor.Current;
			try
			{
				using (var dlg = InitSaveDialog(printingSystem.ExportOptions.PrintPreview.DefaultFileName))
				{
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						Cursor.Current = Cursors.WaitCursor;
						printingSystem.ExportToRtf(dlg.FileName);

						if (!emailExportedFile)
						{
							if (MessageBox.Show(GlobalStrings.OpenFilePrompt, GlobalStrings.Export, MessageBoxButtons.YesNo,
								MessageBoxIcon.Question) == DialogResult.Yes)
							{
								// The file is opened with its associated program in a maximized
								// window.
								Process.Start(new ProcessStartInfo { FileName = dlg.FileName, WindowStyle = ProcessWindowStyle.Maximized });
							}
						}
						else
						{
							// The mail uses the export options' subject and body, with an empty
							// recipient name and address.
							SendExportedRtf(handle, new[] { dlg.FileName }, printingSystem.ExportOptions.Email.Subject,
								printingSystem.ExportOptions.Email.Body, string.Empty, string.Empty);
						}
					}
				}
			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				if (someTmp != null && File.Exists(someTmp))
				{
					File.Delete(someTmp);
				}
				Cursor.Current = cursor;
			}
		}

		/// <summary>
		/// RestoreDirectory returns the working directory to its prior value after the dialog
		/// closes; the caller disposes the dialog.
		/// </summary>
		private static SaveFileDialog InitSaveDialog(string filename)
		{
			return new SaveFileDialog
			{
				InitialDirectory = _directoryToSaveTo,
				Filter = GlobalStrings.RichTextFiles,
				RestoreDirectory = true,
				FileName = filename,
			};
		}

		private static void SendExportedRtf(IntPtr handle, string[] files, string messageSubject, string messageBody, string recipientName, string recipientAddress)
		{
			// Adds exactly one recipient made from the given address and name, then passes the
			// window handle, files, subject, body and recipients to DevExpress's MAPI helper
			// constructor.
			var recipients = new RecipientCollection();
			recipients.Add(new Recipient(recipientAddress, recipientName));
			new DevExpress.XtraPrinting.Native.MAPI(handle, files, messageSubject, messageBody, recipients);
		}

	}



}
