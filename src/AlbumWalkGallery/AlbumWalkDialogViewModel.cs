/*
 * Backs the gallery dialog that lists cloud albums and their stories. Load fetches the albums once
 * and wraps each one in an item view model, handing it the thumbnail and tap-file loaders as
 * callbacks. Choosing an album rebuilds three things: the story list, its sorted view, and a list
 * of tap-file tasks indexed like that list. Choosing a story loads its tap file at once only when
 * its server id is already in CachedTaps. The three selection properties assign each other, and
 * Set's unchanged check stops that loop. One dialog-wide cancellation source stops pending
 * downloads when Import or Cancel closes the dialog.
 */
#region Usings

using FTM.Shared;
using FTM.Shared.AlbumWalk;
using FTM.Shared.AlbumWalk.Interfaces;
using FTM.Shared.Controls;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using Sync.SMK;
using Sync.SMK.AlbumWalk;
using Sync.SMK.Services.GeneralClient;
using Sync.SMK.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http.Handlers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FTM.UI.Common.TreeVault;
using FTM.UI.Common.CustomMessageBoxes;

#endregion // Usings

namespace FTM.UI.Common.AlbumWalkGallery
{
    public class AlbumWalkDialogViewModel : ViewModelBase, ICloseable
    {
        #region Events

        /// <summary>
        /// Raised by Import with true and by Cancel with false, after the dialog-wide token has
        /// been cancelled.
        /// </summary>
        public event EventHandler<bool> CloseRequest;

        #endregion // Events

        #region Private Properties

        private WorkItem WorkItem { get; }

        /// <summary>
        /// Null when no ICloudSyncService is registered, and so is _syncId.
        /// </summary>
        private readonly IAlbumWalkGalleryCloudService _awgService;
        private readonly string _syncId;
        /// <summary>
        /// Dialog-wide source; cancelling it also cancels _loadTokenSource through the callback
        /// registered in the constructor.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Replaced for every tap download, so only the newest one can finish; the previous source
        /// is cancelled and disposed first.
        /// </summary>
        private CancellationTokenSource _loadTokenSource;
        private readonly AlbumWalkThumbnailCache _thumbnailCache;
        /// <summary>
        /// One tap-file task slot per entry of StoryItemsList. It is rebuilt on each album change
        /// so that an index always refers to the current story list.
        /// </summary>
        private LazyReadOnlyList<Task<IAlbumWalkTapFile>> _lazyTaps;

        #endregion // Private Properties

        #region Public Properties

        /// <summary>
        /// True only once the selected story's tap file has finished loading; it is raised again
        /// after each selection change and each finished load.
        /// </summary>
        public bool ShowAwPlayer => SelectedStoryItem?.State == AWGalleryStoryItemState.TapLoaded;

        public SortingType SortingType
        {
            get => Get<SortingType>();

            set
            {
                Set(value);
                // Re-sorting the existing views is enough here; the items themselves are not
                // rebuilt.
                SortItems(value);
            }
        }

        public IReadOnlyList<AWGalleryAlbumItemVM> AlbumItemsList
        {
            get;
            private set;
        }

        public IReadOnlyList<AWGalleryStoryItemVM> StoryItemsList
        {
            get;
            private set;
        }

        /// <summary>
        /// Maps a tap's server id to the media id of its downloaded copy, so a story selected again
        /// reuses that copy instead of downloading it.
        /// </summary>
        public IDictionary<string, string> CachedTaps { get; } = new Dictionary<string, string>();

        public ListCollectionView AlbumItemsCollectionView
        {
            get => Get<ListCollectionView>();
            private set => Set(value);
        }

        public ListCollectionView StoryItemsCollectionView
        {
            // Falls back to a view over the current StoryItemsList, so this getter never returns
            // null.
            get => Get<ListCollectionView>() ?? new ListCollectionView(StoryItemsList.ToList());
            private set => Set(value);
        }

        public AWGalleryItemVM SelectedGalleryItem
        {
            get => Get<AWGalleryItemVM>();
            set
            {
                // Set returns false for an unchanged value. That early return ends the round trip
                // in which SelectedAlbumItem assigns this property and this setter assigns
                // SelectedAlbumItem back.
                if (!Set(value))
                {
                    return;
                }

                // Items of any other type only update this property and leave the album and story
                // selections as they were.
                if (value?.Type == AWGalleryItemType.Album)
                {
                    SelectedAlbumItem = value as AWGalleryAlbumItemVM;
                }
                else if (value?.Type == AWGalleryItemType.Story)
                {
                    SelectedStoryItem = value as AWGalleryStoryItemVM;
                }
                // Import depends on the selected album, so its enabled state is refreshed after
                // each change.
                ImportCommand.RaiseCanExecuteChanged();
            }
        }

        public AWGalleryAlbumItemVM SelectedAlbumItem
        {
            get => Get<AWGalleryAlbumItemVM>();
            set
            {
                if (!Set(value))
                {
                    return;
                }

                SelectedGalleryItem = value;

                try
                {
                    // This story-list busy flag is also raised by IsBusy. It is cleared only by
                    // the finally block below and by Load when there are no albums.
                    IsBusyStoryList = true;
                    // An album with null Stories gives an empty list, which in turn gives a
                    // tap-file list of count 0.
                    StoryItemsList = SelectedAlbumItem?.Stories ?? new List<AWGalleryStoryItemVM>();

                    _lazyTaps = new LazyReadOnlyList<Task<IAlbumWalkTapFile>>(
                        index => GetTapFileByIndex(index),
                        StoryItemsList.Count);

                    // The new view starts with CreateListCollectionView's name-then-index order
                    // rather than the order set by SortingType.
                    StoryItemsCollectionView = CreateListCollectionView(StoryItemsList.ToList());
                }
                finally
                {
                    IsBusyStoryList = false;
                }
            }
        }

        public AWGalleryStoryItemVM SelectedStoryItem
        {
            get => Get<AWGalleryStoryItemVM>();
            set
            {
                if (!Set(value))
                {
                    return;
                }

                SelectedGalleryItem = SelectedStoryItem;

                // cancel previous load tap file
                _loadTokenSource?.Cancel();

                // Only a tap already downloaded into CachedTaps starts loading on selection; other
                // stories are left to the LoadTapFile callback handed to the item view models in
                // Load.
                if (SelectedStoryItem != null && CachedTaps.ContainsKey(SelectedStoryItem.AWTapData.TapFile.ServerId))
                {
                    LoadTapFile(SelectedStoryItem);
                }

                RaisePropertyChanged(nameof(ShowAwPlayer));
            }
        }

        public bool IsBusy
        {
            get => Get<bool>();
            private set
            {
                Set(value);
                // Dependency for a story tree loading status
                if (value)
                {
                    // Only the true case propagates. Clearing IsBusy leaves the story list busy
                    // until an album selection or Load's empty-list check clears it.
                    IsBusyStoryList = true;
                }
            }
        }

        public bool IsBusyStoryList
        {
            get => Get<bool>();
            private set => Set(value);
        }

        /// <summary>
        /// Each command falls back to CreateCommand when Get returns null for it.
        /// </summary>
        public RelayCommand ImportCommand => Get<RelayCommand>() ??
                                             CreateCommand(ImportExecute, ImportCanExecute);

        public RelayCommand CancelCommand => Get<RelayCommand>() ??
                                             CreateCommand(CancelExecute);

        public RelayCommand HelpCommand => Get<RelayCommand>() ??
                                           CreateCommand(HelpExecute);

        #endregion // Public Properties

        #region Constructor

        public AlbumWalkDialogViewModel(WorkItem workItem)
        {
            WorkItem = workItem;
            // Both the gallery service and the sync id stay null if no ICloudSyncService is
            // registered.
            var cloudService = WorkItem.RootWorkItem.Services.Get<ICloudSyncService>();
            _awgService = cloudService?.AlbumWalkGallery;
            _syncId = cloudService?.Id;
            _thumbnailCache = new AlbumWalkThumbnailCache();

            _cancellationTokenSource = new CancellationTokenSource();
            // Chains the tokens: cancelling the dialog, as Import and Cancel do, also stops
            // whichever tap download currently owns _loadTokenSource.
            _cancellationTokenSource.Token.Register(() =>
            {
                _loadTokenSource?.Cancel();
            });

            // Starts with an empty list, so the story view fallback has something to wrap before
            // any album is chosen.
            StoryItemsList = new List<AWGalleryStoryItemVM>();
        }

        /// <summary>
        /// Async void, so callers cannot await it. Failures from the fetch are handled inside, and
        /// the finally block clears the busy flags.
        /// </summary>
        public async void Load()
        {
            try
            {
                // Also sets IsBusyStoryList through the IsBusy setter.
                IsBusy = true;

                IList<IAWTapAlbum> albums = null;
                try
                {
                    albums = await _awgService.GetAlbums(_cancellationTokenSource.Token);
                }
                catch (HttpApiException e) when (e.IsServerUnavailableFromException())
                {
                    // Server-unavailable errors only produce a user message; albums stays null and
                    // the dialog shows an empty list.
                    ExceptionToUserMessageAdapter.Process(e);
                }
                catch (Exception e)
                {
                    // Any other failure goes through the tree-vault handler, and the third flag of
                    // its result decides whether the cannot-open dialog is shown.
                    var expirationHandler = new ExpirationHandler(WorkItem);
                    var exceptionHandler = new TreeVaultExceptionHandler(WorkItem, () => Task.FromResult(false), expirationHandler);
                    var exceptionResult =
                        await exceptionHandler.ProcessTreeVaultException(e, _syncId, false, true, false);
                    if (exceptionResult.Item3)
                    {
                        CustomMessageBoxHelper.CreateSimpleDialog(WorkItem.Services.Get<FTM.Shared.Services.IFTMMessageBoxService>(),
                            GlobalStrings.CannotOpenAlbumWALKGalleryTitle,
                            GlobalStrings.CannotOpenAlbumWALKGalleryBody).ShowDialog();
                    }
                }

                // Each album view model receives the thumbnail and tap-file loaders as callbacks.
                // A null result becomes an empty array, so AlbumItemsList is never null after this
                // point.
                AlbumItemsList = albums?
                    .Select(a => new AWGalleryAlbumItemVM(a,
                        LoadThumbnail,
                        LoadTapFile))
                    .Cast<AWGalleryAlbumItemVM>()
                    .ToArray() ?? Enumerable.Empty<AWGalleryAlbumItemVM>().ToArray();

                AlbumItemsCollectionView = CreateListCollectionView(AlbumItemsList?.ToList());

                // Applies the current sort now that the album view exists.
                SortItems(SortingType);

                AlbumItemsCollectionView?.MoveCurrentToFirst();
            }
            finally
            {
                IsBusy = false;

                // With no albums, no album selection runs to clear the story-list flag that IsBusy
                // raised, so it is cleared here.
                if (AlbumItemsList == null || AlbumItemsList?.Count <= 0)
                {
                    IsBusyStoryList = false;
                }
            }
        }

        #endregion // Constructor

        #region Private

        /// <summary>
        /// Replaces the sort on both views rather than adding to it. Creation and Modification sort
        /// newest first by the original dates; any other value sorts by DisplayName A to Z. Does
        /// nothing while either view is null.
        /// </summary>
        private void SortItems(SortingType sortType)
        {
            if (AlbumItemsCollectionView?.SortDescriptions == null || StoryItemsCollectionView?.SortDescriptions == null)
            {
                return;
            }

            AlbumItemsCollectionView.SortDescriptions.Clear();
            StoryItemsCollectionView.SortDescriptions.Clear();

            string propertyName;
            ListSortDirection direction;

            switch (sortType)
            {
                case SortingType.Creation:
                    propertyName = "CreatedDateOriginal";
                    direction = ListSortDirection.Descending;
                    break;
                case SortingType.Modification:
                    propertyName = "ModifiedDateOriginal";
                    direction = ListSortDirection.Descending;
                    break;
                default:
                    propertyName = "DisplayName";
                    direction = ListSortDirection.Ascending;
                    break;
            }

            AlbumItemsCollectionView.SortDescriptions.Add(new SortDescription(propertyName, direction));
            StoryItemsCollectionView.SortDescriptions.Add(new SortDescription(propertyName, direction));
        }

        /// <summary>
        /// Async void callback that never throws to its caller. Any failure is swallowed, and the
        /// outcome is reported only through the story's State.
        /// </summary>
        private async void LoadTapFile(AWGalleryItemVM item)
        {
            var storyItem = item as AWGalleryStoryItemVM;

            if (storyItem != null)
            {
                try
                {
                    // Set before the await, so State reads TapLoading for the whole download.
                    storyItem.State = AWGalleryStoryItemState.TapLoading;
                    ImportCommand.RaiseCanExecuteChanged();

                    // The tap-task list is indexed like StoryItemsList, so the story's position
                    // there picks its task.
                    var storyIndex = StoryItemsList.ToList().IndexOf(storyItem);
                    var task = _lazyTaps[storyIndex];
                    var result = await task;

                    storyItem.AlbumWalkTapFile = result;
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Decided by the property, not by this load. A null result from a cancelled
                    // download gives TapNotLoaded, while a load that throws keeps any tap file
                    // from an earlier load and reports TapLoaded.
                    storyItem.State = storyItem.AlbumWalkTapFile != null
                        ? AWGalleryStoryItemState.TapLoaded
                        : AWGalleryStoryItemState.TapNotLoaded;

                    RaisePropertyChanged(nameof(ShowAwPlayer));
                    ImportCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private object _playerLock = new object();

        /// <summary>
        /// Factory for _lazyTaps entries: it selects the story at the given index, then starts its
        /// download.
        /// </summary>
        private Task<IAlbumWalkTapFile> GetTapFileByIndex(int index)
        {
            var selectedItem = StoryItemsList[index];
            // Writes the backing value directly, skipping the SelectedStoryItem setter so no
            // cancel or second LoadTapFile runs. The SelectedGalleryItem setter then assigns
            // SelectedStoryItem, finds it unchanged and returns early.
            Set(selectedItem, "SelectedStoryItem");
            SelectedGalleryItem = selectedItem;

            return CreateTempTapFileAsync(selectedItem);
        }

        /// <summary>
        /// Returns a temporary tap file from the pool for the story, or null if the download is
        /// cancelled or anything throws.
        /// </summary>
        private async Task<IAlbumWalkTapFile> CreateTempTapFileAsync(AWGalleryStoryItemVM storyItem)
        {
            // Starting a new download cancels the previous one, whose token then reports
            // cancellation so it returns null without caching.
            _loadTokenSource?.Cancel();
            _loadTokenSource?.Dispose();
            _loadTokenSource = new CancellationTokenSource();

            try
            {
                var token = _loadTokenSource.Token;
                var tapFilePool = WorkItem.RootWorkItem.Services.Get<IAlbumWalkTapFilePool>();
                var isDownloaded = false;

                // Example: server id s1, not yet in CachedTaps, is downloaded and stored as s1
                // mapped to its media id with AutoPlay true. Selecting s1 again finds the entry
                // and creates the pool file with AutoPlay false.
                if (!CachedTaps.TryGetValue(storyItem.AWTapData.TapFile.ServerId, out var mediaId))
                {
                    mediaId = await AlbumWalkUtils.CreateTapFileFromAWTapData(storyItem.AWTapData, DownloadMediaAction, null, 0, token);
                    // A cancelled download is not cached, so the next selection downloads again.
                    if (token.IsCancellationRequested)
                    {
                        return null;
                    }

                    isDownloaded = true;
                    CachedTaps[storyItem.AWTapData.TapFile.ServerId] = mediaId;
                }

                // The pool receives the album, the whole tap list and this story's index in it.
                var tapFile = tapFilePool.CreateTemporary(mediaId, storyItem.AlbumItem?.AWTapAlbum, _lazyTaps, StoryItemsList.ToList().IndexOf(storyItem));
                tapFile.AutoPlay = isDownloaded;

                // the cached tap is outdated, download it again
                if (storyItem.AWTapData.TapFile.ModificationDate > tapFile.TapData.TapFile.ModificationDate)
                {
                    // A server copy newer than the cached one drops the thumbnail file, the
                    // CachedTaps entry and the pool entry, then downloads again so the stale copy
                    // is not reused.
                    _thumbnailCache.Delete(storyItem.ThumbnailServerMediaId);
                    CachedTaps.Remove(storyItem.AWTapData.TapFile.ServerId);
                    tapFilePool.Clear(mediaId);

                    mediaId = await AlbumWalkUtils.CreateTapFileFromAWTapData(storyItem.AWTapData, DownloadMediaAction, null, 0, token);
                    if (token.IsCancellationRequested)
                    {
                        return null;
                    }

                    CachedTaps[storyItem.AWTapData.TapFile.ServerId] = mediaId;
                    tapFile = tapFilePool.CreateTemporary(mediaId, storyItem.AlbumItem?.AWTapAlbum, _lazyTaps, StoryItemsList.ToList().IndexOf(storyItem));
                }

                return tapFile;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Download delegate passed to CreateTapFileFromAWTapData. It ignores the progress dialog
        /// and counter and passes back the parallel download's result tuple unchanged.
        /// </summary>
        private async Task<ValueTuple<bool, bool>> DownloadMediaAction(
            IList<(string mediaId, string fileName, bool isVideo)> mediaIds,
            IProgressCallback progressDlg,
            int current,
            CancellationToken token)
        {
            var cloudSrv =
                WorkItem.RootWorkItem.Services.Get<ICloudSyncService>();

            // These exceptions reach CreateTempTapFileAsync's catch, which turns them into a null
            // tap file.
            if (cloudSrv?.AlbumWalkGallery == null)
                throw new ArgumentNullException(nameof(cloudSrv) + "/" + nameof(cloudSrv.AlbumWalkGallery) + " does not exist");

            if (!cloudSrv.IsLoggedIn)
                throw new ArgumentException(nameof(cloudSrv) + " does not login");

            var pathOrError = await cloudSrv.AlbumWalkGallery
                .DownloadMediaParallel(mediaIds, token);

            return pathOrError;
        }

        /// <summary>
        /// Returns null for a null list. Otherwise it returns a live-filtering view ordered by
        /// name, then by story index within the album.
        /// </summary>
        private ListCollectionView CreateListCollectionView(IList list)
        {
            if (list == null)
            {
                return null;
            }

            var cw = new ListCollectionView(list)
            {
                IsLiveFiltering = true
            };

            cw.SortDescriptions.Clear();
            cw.SortDescriptions.Add(new SortDescription(nameof(AWGalleryItemVM.UserEnteredName), ListSortDirection.Ascending));
            cw.SortDescriptions.Add(new SortDescription(nameof(AWGalleryStoryItemVM.StoryIndexInAlbum), ListSortDirection.Ascending));

            return cw;
        }

        /// <summary>
        /// Returns null for albums and on any failure. For stories it tries the disk cache first,
        /// then downloads the image into memory, decodes it and stores it.
        /// </summary>
        private async Task<ImageSource> LoadThumbnail(AWGalleryItemVM item)
        {
            try
            {
                if (item.Type == AWGalleryItemType.Album)
                {
                    return null;
                }

                if (item.Type == AWGalleryItemType.Story)
                {
                    if (item is AWGalleryStoryItemVM storyItem)
                    {
                        var mediaId = storyItem.ThumbnailServerMediaId;

                        // A cache hit also fills in the tap's thumbnail path if it is still unset.
                        if (_thumbnailCache.TryGet(mediaId, out var cachedThumbnail))
                        {
                            if (storyItem.AWTapData.TapFile.CachedThumbnailFilePath == null)
                            {
                                storyItem.AWTapData.TapFile.CachedThumbnailFilePath = _thumbnailCache.GetFileNameByMediaId(mediaId);
                            }
                            return cachedThumbnail;
                        }

                        using (var stream = new MemoryStream())
                        {
                            IProgress<HttpProgressEventArgs> progress = null;
                            var bitmapImage = new BitmapImage();
                            try
                            {
                                // The catch below retries the same media id with the flag set to
                                // false.
                                await _awgService.DownloadAlbumWalkMediaAsync(mediaId, true, stream, progress,
                                    _cancellationTokenSource.Token);

                                stream.Seek(0, SeekOrigin.Begin);

                                bitmapImage.BeginInit();
                                bitmapImage.StreamSource = stream;
                                // OnLoad decodes the whole stream during EndInit, and Freeze lets
                                // the image be used from other threads.
                                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                bitmapImage.EndInit();
                                bitmapImage.Freeze();
                            }
                            // try again, maybe it is used as thumbnail originally
                            catch (Exception)
                            {
                                // The retry reuses the same stream with a new BitmapImage; if it
                                // also fails, the outer catch returns null.
                                await _awgService.DownloadAlbumWalkMediaAsync(mediaId, false, stream, progress,
                                    _cancellationTokenSource.Token);

                                stream.Seek(0, SeekOrigin.Begin);
                                bitmapImage = new BitmapImage();
                                bitmapImage.BeginInit();
                                bitmapImage.StreamSource = stream;
                                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                bitmapImage.EndInit();
                                bitmapImage.Freeze();
                            }

                            // Must run inside the using block, because Add rewinds and copies the
                            // bitmap's StreamSource, which is this memory stream.
                            _thumbnailCache.Add(mediaId, bitmapImage);
                            if (storyItem.AWTapData.TapFile.CachedThumbnailFilePath == null)
                            {
                                storyItem.AWTapData.TapFile.CachedThumbnailFilePath = _thumbnailCache.GetFileNameByMediaId(mediaId);
                            }
                            return bitmapImage;
                        }
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        #endregion // Private

        #region Commands

        private bool ImportCanExecute()
        {
            // Import needs an album with at least one story; a null album or null Stories gives
            // false.
            return SelectedAlbumItem?.Stories?.Any() ?? false;
        }

        private void ImportExecute()
        {
            // Cancels the album fetch, thumbnail downloads and, through the registered callback,
            // the current tap download before closing.
            _cancellationTokenSource.Cancel();
            CloseRequest?.Invoke(this, true);
        }

        private void CancelExecute()
        {
            _cancellationTokenSource.Cancel();
            CloseRequest?.Invoke(this, false);
        }

        private void HelpExecute()
        {
            try
            {
                // Any failure to open help is swallowed.
                HelpUtility.ShowHelp(
                    Utils.GetHelpFilePath(),
                    System.Windows.Forms.HelpNavigator.Topic,
                    "z_CS_Help" + Path.DirectorySeparatorChar + "AlbumWALK_Gallery.htm");
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
