/*
 * Backs a window that lists media flagged as problematic, with commands to open help and chat
 * pages, request a subscription upgrade and back up the listed files. The constructor resolves
 * media IDs through MediaManager and skips IDs that resolve to null. A backup asks for a target
 * file, collects backup originals from MediaBackuper.BackupDirectory and compares the total size
 * with free disk space. It then zips the files on a background thread while a modal progress
 * dialog is shown. The worker and the UI thread share the backup fields: the dialog's Canceled
 * event sets _cancelBackup, which the worker polls between files and between buffer reads, and the
 * worker reports back through the dialog with BeginInvoke.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using System.IO;
using System.Windows.Forms;

using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.ViewModels;

using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using FTM.Data;
using FTM.Data.DF;
using FTM.Data.DF.DataObjectProvider;

using ICSharpCode.SharpZipLib.Zip;

using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.LocationConfiguration;

namespace FTM.UI.Common.TVProblematicMedia.ViewModels
{
	public class TVProblematicMediaViewModel : ViewModelBase
	{
		#region Dependency properties
		/// <summary>
		/// Set when the window is opened, and cleared when it is closed, so when this property is cleared, the view need to disappear
		/// </summary>
		public bool IsOpen
		{
			get { return Get<bool>("IsOpen"); }
			set { Set(value, "IsOpen"); }
		}

		/// <summary>
		/// The media list as view model objects
		/// </summary>
		public ObservableCollection<TVProblematicItemViewModel> MediaItems
		{
			get { return Get<ObservableCollection<TVProblematicItemViewModel>>("MediaItems"); }
			set { Set(value, "MediaItems"); }
		}

		/// <summary>
		/// True: to show upgrade btn
		/// </summary>
		public bool CanBeUpgraded
		{
			get { return Get<bool>("CanBeUpgraded"); }
			set { Set(value, "CanBeUpgraded"); }
		}

		/// <summary>
		/// Start Live Chat Command
		/// </summary>
		public ICommand StartLiveChartCommand
		{
			get
			{
				// The stored command is returned when present; otherwise CreateCommand builds one
				// under the same key.
				return Get<ICommand>("StartLiveChartCommand") ??
					CreateCommand
					(
						() =>
						{
							Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultInitialUploadStartLiveChatURL.AbsoluteUri);
						},
						"StartLiveChartCommand"
					);
			}
		}
		
		/// <summary>
		/// The learn more command
		/// </summary>
		public ICommand LearnMoreCommand
		{
			get
			{
				return Get<RelayCommand>("LearnMoreCommand") ??
					CreateCommand
					(
						() =>
						{
							Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceLostMediaFolderURL.AbsoluteUri);
						},
						"LearnMoreCommand"
					);
			}
		}

		/// <summary>
		/// The backup command
		/// </summary>
		public ICommand BackupCommand
		{
			// A new RelayCommand is built on every read.
			get { return new RelayCommand(OnBackup); }
		}

		/// <summary>
		/// The upgrade subscription command
		/// </summary>
		public ICommand UpgradeSubscriptionCommand
		{
			get { return new RelayCommand(OnUpgradeSubscription); }
		}
		#endregion

		#region Fields
		/// <summary>
		/// Filler written after a cancelled file's real bytes; only its length matters.
		/// </summary>
		byte[] bogusData = new byte[1000];
		private Dispatcher _dispatcher;
		private MediaManager _mediaContainer;
		private bool _canBeUpgraded;
		private WorkItem _workitem;

		ProgressDialog _progressDlg;
		bool _cancelBackup;
		bool _zippingFiles;

		string _destFileName;
		IEnumerable<IMedia> _mediaItemsToBackup;
		/// <summary>
		/// Full paths of backup originals; never null once ProcessBackup has run.
		/// </summary>
		IList<string> _mediaOriginalToBackupFilePathes;

		/// <summary>
		/// Sum of all existing file lengths, used as the divisor for progress.
		/// </summary>
		UInt64 _estimatedSize = 0;
		bool _backupSucceeded = false;
		/// <summary>
		/// Bytes written across all files so far, not just the current one.
		/// </summary>
		UInt64 _zipFilePosition = 0;
		/// <summary>
		/// Last percent sent to the dialog, so each percent is sent only once.
		/// </summary>
		int _progressLastPercent = 0;
		#endregion

		#region Constructors
		/// <summary>
		/// Initialize a new instance
		/// </summary>
		public TVProblematicMediaViewModel(bool canBeUpgraded, MediaManager mediaContainer, IEnumerable<long> problemMedia, WorkItem workitem)
		{
			_dispatcher = Dispatcher.CurrentDispatcher;
			_mediaContainer = mediaContainer;
			_workitem = workitem;
			CanBeUpgraded = canBeUpgraded;

			MediaItems = new ObservableCollection<TVProblematicItemViewModel>
			(
				from x in problemMedia
				let media = _mediaContainer.Get((MediaID)x)
				where media != null
				select new TVProblematicItemViewModel(media, _workitem)
			);

			IsOpen = true;
		}
		#endregion

		#region Private functions
		private void OnUpgradeSubscription()
		{
			var e = new EventArgs<TreeVaultAccountManagerDialog.TreeVaultManagerView>(TreeVaultAccountManagerDialog.TreeVaultManagerView.Subscription);
			// Does nothing when the event topic isn't registered on the root work item.
			_workitem.RootWorkItem.EventTopics["ShowUrlOnManageTreeVaultWindow"]?.Fire(this, e, _workitem.RootWorkItem, PublicationScope.Global);
		}

		private void OnBackup()
		{
			try
			{
				string destFileName = string.Empty;
				using (SaveFileDialog dlg = new SaveFileDialog())
				{
					dlg.FileName = GlobalStrings.DefaultTVMediaBackupName;
					dlg.Filter = GlobalStrings.DefaultTVMediaBackupFilter;
					dlg.RestoreDirectory = true;

					// Show save file dialog box
					if (dlg.ShowDialog() == DialogResult.OK)
						destFileName = dlg.FileName;
					else
						return;
				}

				// Cancelling the save dialog returns before this point; the folder is opened only
				// when the backup reports success.
				if (!string.IsNullOrEmpty(destFileName))
				{
					// Lazy selection; ProcessBackup enumerates it twice, once for sizes and once
					// for zipping.
					var items = MediaItems.Select(x => x.GetMedia());
					if (ProcessBackup(destFileName, items))
						FileUtils.OpenFolderAndSelectFile(destFileName);
				}
			}
			catch
			{
			}
		}
		#endregion
		#region Backup
		
		private IList<string> GetProblematicMediaDarkRoomOriginalsFilePathes()
		{
			// Any missing link in the chain from the data service to the cloud media provider
			// yields null, and the method then returns null.
			var itemsProvider = ((_workitem.Services.Get<IDataService>() as DataManager)?.NextDB?.Storage?.IDatabaseManager()?.GetCloudMediaProvider());
			if (itemsProvider != null)
			{
				var mediaIDs = itemsProvider.GetAllExistedNotEmptyMediaIDs(MediaBackuper.BackupDirectory);
				// Returns null rather than an empty list when there are no IDs; IDs unknown to the
				// container are skipped.
				if (mediaIDs.Count() > 0)
				{
					List<string> l = new List<string>();
					foreach(long id in mediaIDs)
					{
						IMedia m = _mediaContainer.Get((MediaID)id);
						if (m != null)
						{
							// Each original's path is built from the media's file name and ID by
							// MediaBackuper.
							string path = Path.Combine(MediaBackuper.BackupDirectory, MediaBackuper.ConstructBackupName(m.Filename, id));
							l.Add(path);
						}
					}
					return l;
				}
			}	
			return null;
		}

		private bool ProcessBackup(string mediaBackupfilePath, IEnumerable<IMedia> mediaItemsToBackup)
		{
			// Fields are reset before each backup because the worker thread reads them instead of
			// taking arguments.
			_mediaOriginalToBackupFilePathes = GetProblematicMediaDarkRoomOriginalsFilePathes() ?? new List<string>();

			_destFileName = mediaBackupfilePath;
			_mediaItemsToBackup = mediaItemsToBackup;
			_cancelBackup = false;

			_backupSucceeded = false;
			_zipFilePosition = 0;
			_progressLastPercent = 0;
			_estimatedSize = CountFileBytes();
			ulong disk_space;
			try
			{
				disk_space = Utils.AvailableDiskSpace(_destFileName);
				// Needs strictly more free space than the uncompressed total; any failure reading
				// free space ends the backup without a message.
				if (_estimatedSize >= disk_space)
				{
					System.Windows.Forms.MessageBox.Show(GlobalStrings.NotEnoughSpace, GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}

			// The thread is handed to ProgressDialog and is not started here.
			Thread t = new Thread(ZipFiles);
			// Copies the UI culture so strings loaded on the worker match the window's language.
			t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			t.IsBackground = true;

			string[] columns = new string[] { GlobalStrings.File };
			_progressDlg = new ProgressDialog(GlobalStrings.Backup, true, 100, t, columns);
			_progressDlg.CanCancel = true;
			_progressDlg.Canceled += CancelBackup;

			// ShowDialog blocks until the worker sets DialogResult or closes the dialog.
			if (_progressDlg.Enabled)
				_progressDlg.ShowDialog();

			// A cancelled backup reports false even if the worker finished.
			return _cancelBackup ? false : _backupSucceeded;
		}

		private UInt64 CountFileBytes()
		{
			UInt64 fileLength = 0;

			// count media
			foreach (var medio in _mediaItemsToBackup)
			{
				string path = medio.Filename;
				// Files missing at this point are not counted, and ZipFiles skips them as well.
				if (System.IO.File.Exists(path))
				{
					FileInfo fi = new System.IO.FileInfo(path);
					fileLength += (ulong)fi.Length;
				}
			}
			
			// count originals
			if (_mediaOriginalToBackupFilePathes.Count() > 0)
			{
				foreach(var path in _mediaOriginalToBackupFilePathes)
				{
					if (System.IO.File.Exists(path))
					{
						FileInfo fi = new System.IO.FileInfo(path);
						fileLength += (ulong)fi.Length;
					}
				}
			}

			return fileLength;
		}

		private void ZipFiles()
		{
			try
			{
				_zippingFiles = true;

				// zip media
				using (ZipOutputStream zipFile = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(_destFileName)))
				{
					HashSet<string> usedEntryNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
					foreach (var medio in _mediaItemsToBackup)
					{
						if (_cancelBackup)
							break;
						
						string filename = medio.Filename;
						if (File.Exists(filename))
						{
							// Entry names are relative to each file's own folder; when a name is
							// already taken, parent folders are included until it is unique.
							string zipFromDir = Path.GetDirectoryName(filename);
							// Example: C:\a\x\p.jpg is stored as p.jpg; then C:\b\x\p.jpg finds
							// p.jpg taken, moves up to C:\b and is stored as x\p.jpg. The loop
							// stops at a drive root, where GetDirectoryName returns null.
							while (usedEntryNames.Contains(filename.Substring(zipFromDir.Length + 1)) && Path.GetDirectoryName(zipFromDir) != null)
								zipFromDir = Path.GetDirectoryName(zipFromDir).TrimEnd(Path.DirectorySeparatorChar);
							usedEntryNames.Add(filename.Substring(zipFromDir.Length + 1));
							if (!_cancelBackup)
							{
								AddFile(zipFile, filename, zipFromDir);
							}
						}
					}
					
					// zip original photos

					string zipFromDirOriginals = FileUtils.GetMediaDirectory(FileUtils.FtmTreeDataFilePath);
					foreach (var originalFilePath in _mediaOriginalToBackupFilePathes)
					{
						if (_cancelBackup)
							break;
						
						if (File.Exists(originalFilePath))
						{
							string zf = zipFromDirOriginals;
							if (!_cancelBackup)
							{
								AddFile(zipFile, originalFilePath, zf);
							}
						}
					}
				}
				_zippingFiles = false;

				// Deletion comes after the using block so that the zip stream has released the
				// file.
				if (_cancelBackup)
				{
					File.Delete(_destFileName);
				}
				else
				{
					_backupSucceeded = true;
					// BeginInvoke sets the result on the dialog's thread, which closes the modal
					// dialog and returns from ShowDialog.
					_progressDlg.BeginInvoke((MethodInvoker)(() => { _progressDlg.DialogResult = DialogResult.OK; }));
				}
			}
			catch (Exception ex)
			{
				_backupSucceeded = false;
				// Exception types other than the two below close the dialog with no message.
				_progressDlg.BeginInvoke((MethodInvoker)(() => { _progressDlg.Close(); }));

				if (ex is IOException)
				{
					System.Windows.Forms.MessageBox.Show(ex.Message, GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else if (ex is UnauthorizedAccessException)
				{
					System.Windows.Forms.MessageBox.Show(string.Format(GlobalStrings.CannotCreateAFileInBecauseYouDoNotHaveRightsInThatDirectory, Path.GetDirectoryName(_destFileName)), GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void AddFile(ZipOutputStream zipFile, string fileName, string startDir)
		{
			// JPEG and GIF data is already compressed, so those entries are stored at level 0; all
			// others use level 3.
			if (fileName.ToLower().EndsWith(".jpg") || fileName.ToLower().EndsWith(".gif"))
				zipFile.SetLevel(0);
			else
				zipFile.SetLevel(3);

			_progressDlg.SetText(0, Path.GetFileName(fileName));

			// The entry name is the path after startDir and its separator, normalised by
			// ZipEntry.CleanName.
			ZipEntry entry = new ZipEntry(ZipEntry.CleanName(fileName.Substring(startDir.Length + 1)));
			entry.IsUnicodeText = true;
			System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
			entry.DateTime = fi.LastWriteTime;
			// SharpZipLib checks the written length against this declared size when the entry is
			// closed, which is why a cancelled file is padded below.
			entry.Size = fi.Length;
			zipFile.PutNextEntry(entry);

			// ReadWrite sharing lets a file that another program has open for writing still be
			// read.
			FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

			const int bufSize = 40 * 1024;
			byte[] buf = new byte[bufSize];
			int bytesRead = 0;
			long fileDataLeft = fi.Length;

			try
			{
				do
				{
					bytesRead = fs.Read(buf, 0, buf.Length);
					zipFile.Write(buf, 0, bytesRead);

					_zipFilePosition += (ulong)bytesRead;
					// Example: 512,000 bytes written of 2,048,000 estimated gives 25. Values of
					// 100 and above are never sent, so completion is left to the DialogResult.
					int progressPercent = Convert.ToInt32((100UL * _zipFilePosition / _estimatedSize));
					if (progressPercent > _progressLastPercent && progressPercent < 100)
					{
						_progressDlg.StepTo(progressPercent);
						_progressLastPercent = progressPercent;
					}
					fileDataLeft -= bytesRead;

					if (_cancelBackup)
					{
						// Pads the entry up to its declared size with bogusData in 1000-byte
						// chunks, the last one shorter, then stops reading this file.
						while (fileDataLeft > 0)
						{
							zipFile.Write(bogusData, 0, fileDataLeft < bogusData.Length ? (int)fileDataLeft : 1000);
							fileDataLeft -= 1000;
						}
						fs.Close();
						return;
					}
				} while (bytesRead > 0);
			}
			catch (Exception)
			{
				// Closing the entry and stream before rethrowing releases the zip file; ZipFiles
				// then reports the error.
				zipFile.CloseEntry();
				zipFile.Close();
				throw;
			}
			finally
			{
				fs.Close();
			}
		}

		void CancelBackup(object sender, EventArgs e)
		{
			// Raised by the progress dialog; the worker sees the flag at its next check.
			_cancelBackup = true;
		}
		#endregion
	}
}
