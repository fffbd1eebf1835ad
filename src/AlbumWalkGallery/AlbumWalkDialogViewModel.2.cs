/*
 * Drives a dialog that lists album walk media from a cloud service and lets the user filter the
 * list by file name, select entries, delete them, or close with import or cancel. Load cancels any
 * earlier work, fetches the media list and wraps each entry in an AlbumViewModel. It then rebuilds
 * a filtered, sorted ListCollectionView over that list. SelectedItems is created lazily and
 * refilled from the visible view, and each change to it re-evaluates the delete and import
 * commands. Thumbnails come from a disk cache first; otherwise they are downloaded under whichever
 * cancellation token is current.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.Services;
using FTM.UI.Common.TreeVault;
using Media;
using Microsoft.Practices.CompositeUI;
using Sync.JALTALOR;
using Sync.JALTALOR.AlbumWalkGallery.Model;
using Sync.JALTALOR.Services.GeneralClient;
using Sync.JALTALOR.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FTM.UI.Common.AlbumWalkGallery
{
	public class AlbumWalkDialogViewModel : ViewModelBase, Shared.Controls.ICloseable
	{
		private readonly IAlbumWalkGalleryCloudService _awgService;
		/// <summary>
		/// Load and DeleteAndReload replace this source, and Import and Cancel cancel it; thumbnail
		/// downloads read its token at call time, so cancelling it stops them too.
		/// </summary>
		private CancellationTokenSource _cancelationTokenSource;
		private readonly AlbumWalkThumbnailCache _thumbnailCache;

		private WorkItem WorkItem { get; set; }

		private List<AlbumViewModel> Items { get; set; }

		public AlbumWalkDialogViewModel(WorkItem workItem)
		{
			WorkItem = workItem;
			_awgService = WorkItem.RootWorkItem.Services.Get<ICloudSyncService>()?.AlbumWalkGallery;
			_thumbnailCache = new AlbumWalkThumbnailCache();
		}

		/// <summary>
		/// Both commands depend on the selection count, so every add, remove or clear must refresh
		/// their enabled state.
		/// </summary>
		private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			DeleteSelectedItems.RaiseCanExecuteChanged();
			ImportCommand.RaiseCanExecuteChanged();
		}

		public async void Load()
		{
			_cancelationTokenSource?.Cancel();

			try
			{
				IsBusy = true;
				// If the fetch fails or returns nothing, Items stays this cleared list and the
				// view below is rebuilt empty over it.
				Items?.Clear();

				_cancelationTokenSource = new CancellationTokenSource();

				IList<MediaList> mediaList = null;
				try
				{
					mediaList = await _awgService.GetAlbumWalkMediaInfoList(_cancelationTokenSource.Token);
				}
				catch (HttpApiException exc) when (ExceptionToUserMessageAdapter.IsServerUnavailableFromException(exc))
				{
					ExceptionToUserMessageAdapter.Process(exc);
				}
				catch (Exception ex)
				{
					var expirationHandler = new ExpirationHandler(WorkItem);
					var treeVaultExceptionHandler = new TreeVaultExceptionHandler(
						WorkItem, () => Task.FromResult(false), expirationHandler);

					var result = await treeVaultExceptionHandler.ProcessTreeVaultException(ex);
					if (result.Item3)
					{
						CustomMessageBoxHelper.CreateAlert(
								WorkItem.Services.Get<IFTMMessageBoxService>(),
								GlobalStrings.CannotOpenAlbumWALKGalleryTitle,
								GlobalStrings.CannotOpenAlbumWALKGalleryBody
							)
							.ShowDialog();
					}
				}

				if (mediaList?.Count > 0)
				{
					// Each item receives LoadThumbnail so it can fetch its image by media id.
					var albumItems = mediaList.Select(m => new AlbumViewModel(m.Id, LoadThumbnail)
					{
						Description = m.Description,
						SpotsNumber = m.SpotsNumber,
						Filename = m.FileName,
						Caption = m.Caption
					});

					Items = albumItems.ToList();
				}

				InitializeCollection();
			}
			finally
			{
				IsBusy = false;
			}
		}

		private void InitializeCollection()
		{
			if (Items != null)
			{
				ItemsView = new ListCollectionView(Items);
				// The sort keys are property names resolved at runtime, so renaming
				// UserEnteredName or StoryIndexInAlbum on the item type breaks sorting without a
				// compile error.
				ItemsView.Filter = FilterFunc;
				ItemsView.IsLiveFiltering = true;
				ItemsView.SortDescriptions.Clear();
				ItemsView.SortDescriptions.Add(new SortDescription("UserEnteredName", ListSortDirection.Ascending));
				ItemsView.SortDescriptions.Add(new SortDescription("StoryIndexInAlbum", ListSortDirection.Ascending));
				RaisePropertyChanged(nameof(ItemsView));
				// Reapplies the current select-all state to the freshly built view.
				OnSelectAllChanged(SelectAll);
			}
		}

		/// <summary>
		/// An empty search shows everything; otherwise this is a case-insensitive substring match
		/// on Filename, so "park" matches "Park_Walk.mp4". Items with a null Filename compare null
		/// &gt;= 0, which is false, so they are hidden.
		/// </summary>
		private bool FilterFunc(object item)
		{
			if (string.IsNullOrEmpty(SearchText))
			{
				return true;
			}

			return (item as AlbumViewModel)?.Filename?.IndexOf(SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
		}

		public ListCollectionView ItemsView { get; private set; }

		public ObservableCollection<AlbumViewModel> SelectedItems
		{
			get => Get<ObservableCollection<AlbumViewModel>>();
			set => Set(value);
		}

		public bool IsBusy
		{
			get => Get<bool>();
			private set => Set(value);
		}

		public string SearchText
		{
			get => Get<string>();
			set
			{
				Set(value);
				ItemsView?.Refresh();
				// Reselecting after the refresh keeps select-all limited to items that pass the
				// new filter; it also drops any manual selection.
				OnSelectAllChanged(SelectAll);
			}
		}

		public bool SelectAll
		{
			get => Get<bool>();
			set
			{
				Set(value);
				OnSelectAllChanged(value);
			}
		}

		/// <summary>
		/// Always clears the selection first; when value is true it adds every item currently
		/// passing the filter, in sorted order.
		/// </summary>
		private void OnSelectAllChanged(bool value)
		{
			if (SelectedItems == null)
			{
				SelectedItems = new ObservableCollection<AlbumViewModel>();
				SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
			}
			else
			{
				SelectedItems.Clear();
			}

			if (value && ItemsView != null)
			{
				foreach (var item in ItemsView)
				{
					SelectedItems.Add((AlbumViewModel)item);
				}
			}
		}

		private async Task<ImageSource> LoadThumbnail(string mediaId)
		{
			try
			{
				if (_thumbnailCache.TryGet(mediaId, out var bitmapImage))
				{
					return bitmapImage;
				}

				// The second argument passed to the download call is true. The stream is rewound
				// before decoding, and OnLoad decodes fully at EndInit, so the image outlives the
				// stream. Freeze lets it be used off its creating thread.
				using (var stream = new System.IO.MemoryStream())
				{
					await _awgService.DownloadAlbumWalkMediaAsync(mediaId, true, stream, null, _cancelationTokenSource.Token);
					stream.Seek(0, System.IO.SeekOrigin.Begin);

					BitmapImage image = new BitmapImage();
					image.BeginInit();
					image.StreamSource = stream;
					image.CacheOption = BitmapCacheOption.OnLoad;
					image.EndInit();
					image.Freeze();

					// Must run inside the using block: the cache copies from image.StreamSource,
					// which is disposed when the block ends.
					_thumbnailCache.Add(mediaId, image);
					return image;
				}
			}
			catch
			{
				// Any download or decode failure yields a null thumbnail instead of an exception.
				return null;
			}
		}

		#region Commands

		public event EventHandler<bool> CloseRequest;

		public RelayCommand ImportCommand =>
			Get<RelayCommand>() ?? CreateCommand(ImportExecute, ImportCanExecute);

		private bool ImportCanExecute()
		{
			return (SelectedItems?.Count ?? 0) > 0;
		}

		private void ImportExecute()
		{
			// Stops pending thumbnail downloads before closing with true; Cancel does the same but
			// closes with false.
			_cancelationTokenSource.Cancel();

			CloseRequest?.Invoke(this, true);
		}

		public RelayCommand CancelCommand =>
			Get<RelayCommand>() ?? CreateCommand(CancelExecute);

		private void CancelExecute()
		{
			_cancelationTokenSource.Cancel();

			CloseRequest?.Invoke(this, false);
		}

		public RelayCommand HelpCommand =>
			Get<RelayCommand>() ?? CreateCommand(HelpExecute);

		private void HelpExecute()
		{
		}

		public RelayCommand DeleteSelectedItems =>
			Get<RelayCommand>() ?? CreateCommand(DeleteSelectedItemsExecute, DeleteSelectedItemsCanExecute);

		private bool DeleteSelectedItemsCanExecute()
		{
			return (SelectedItems?.Count ?? 0) > 0;
		}

		private void DeleteSelectedItemsExecute()
		{
			if ((SelectedItems?.Count ?? 0) > 0)
			{
				var cancelButton = Shared.Helpers.MessageBoxPredefinedButtonInfoFactory.CreateCancel();

				var result = CustomMessageBoxHelper.CreateStandardDialog(
					WorkItem.Services.Get<IFTMMessageBoxService>(),
					GlobalStrings.WindowTitleBlank,
					GlobalStrings.DeleteAWalkFromGallery,
					GlobalStrings.ThisCannotBeUndoneDescription,
					Shared.Services.MessageBoxService.Image.Question,
					new List<Shared.Services.MessageBoxService.ButtonInfo>
					{
						Shared.Helpers.MessageBoxPredefinedButtonInfoFactory.CreateDelete(),
						cancelButton
					},
					cancelButton).ShowDialog();

				// Deletion proceeds only when the dialog returns 0; Delete is the first button,
				// and Cancel is second and the default.
				if (result == 0)
				{
					// The array is a snapshot, so later changes to SelectedItems during the
					// awaited deletes don't affect the iteration.
					DeleteAndReload(SelectedItems.ToArray());
				}
			}
		}

		/// <summary>
		/// Deletes the items one at a time under a fresh token and ignores per-item failures, so
		/// one failed delete doesn't stop the rest; the final Load then cancels this token and
		/// fetches the list again.
		/// </summary>
		private async void DeleteAndReload(IEnumerable<AlbumViewModel> items)
		{
			_cancelationTokenSource?.Cancel();

			try
			{
				IsBusy = true;
				_cancelationTokenSource = new CancellationTokenSource();
				CancellationToken cancelToken = _cancelationTokenSource.Token;

				foreach (var item in items)
				{
					try
					{
						await _awgService.DeleteAlbumWalkMediaAsync(item.MediaId, cancelToken);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				IsBusy = false;
			}

			Load();
		}

		#endregion
	}
}
