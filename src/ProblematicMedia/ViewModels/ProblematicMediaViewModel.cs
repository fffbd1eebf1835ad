/*
 * Backs a list of media whose sync download failed, wrapping each failed entity from SyncManager
 * in a ProblematicItemViewModel. While IsOpen is true it listens to SyncManager events: it marks
 * rows as downloaded and removes rows for media deleted locally, and both handlers move their work
 * onto the dispatcher captured at construction. DownloadNowCommand retries every row that is
 * neither busy nor dismissed, then closes, which detaches the event handlers. Rows whose State
 * becomes NotNow are removed from the list.
 */
using FTM.Data.DF.Sync.DataObjects;
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.Sync.Composite;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

namespace FTM.UI.Common.ProblematicMedia.ViewModels
{
    public class ProblematicMediaViewModel : ViewModelBase
    {
		/// <summary>
		/// Dispatcher of the thread that constructed the view model; both sync event handlers do
		/// their work on it.
		/// </summary>
		protected Dispatcher _dispatcher;
		public bool IsOpen
        {
            get { return Get<bool>(); }
            // Handlers are attached on each true assignment and detached on false. The constructor
            // sets true and OnDownloadNow sets false.
            set
            {
                Set(value);
                if (IsOpen)
                {
                    if (_syncManager != null)
                    {
                        _syncManager.SyncMediaItemDownloaded += _syncManager_SyncMediaItemDownloaded;
                        _syncManager.SyncMediaItemsLocalyRemoved += _syncManager_SyncMediaItemsLocalyRemoved;
                    }
                }
                else
                {
                    if (_syncManager != null)
                    {
                        _syncManager.SyncMediaItemDownloaded -= _syncManager_SyncMediaItemDownloaded;
                        _syncManager.SyncMediaItemsLocalyRemoved -= _syncManager_SyncMediaItemsLocalyRemoved;
                    }
                }
            }
        }

        public ObservableCollection<ProblematicItemViewModel> MediaItems
        {
            get { return Get<ObservableCollection<ProblematicItemViewModel>>(); }
            // The State watcher moves from the old items to the new ones; items added to the
            // collection later do not get it.
            set
            {
                if (MediaItems != null)
                {
                    foreach (var item in MediaItems)
                    {
                        item.PropertyChanged -= Item_PropertyChanged;
                    }
                }

                Set(value);

                if (MediaItems != null)
                {
                    foreach (var item in MediaItems)
                    {
                        item.PropertyChanged += Item_PropertyChanged;
                    }
                }
            }
        }

        private SyncManager _syncManager;

        public ProblematicMediaViewModel(SyncManager syncManager, MediaManager mediaContainer)
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
			_syncManager = syncManager;

            // Null entities are skipped. An item with no matching media in mediaContainer gets a
            // null Name, and a null result from GetFailedMedia becomes an empty list.
            var mediaItems = _syncManager.GetFailedMedia()?
                .Where(x => x != null)
                .Select(x => new ProblematicItemViewModel(mediaContainer.Get((MediaID)x.FtmMediaId)?.Caption, x, _syncManager))
                .ToList();

            MediaItems = new ObservableCollection<ProblematicItemViewModel>(mediaItems ?? new List<ProblematicItemViewModel>());
            IsOpen = true;
        }

        public ICommand DownloadNowCommand => new RelayCommand(OnDownloadNow);

        private void OnDownloadNow()
        {
            if (MediaItems == null)
                return;

            // The failed list is fetched again and kept only where a row with the same FtmMediaId
            // is neither downloading nor NotNow; null IDs count as 0. For example, rows 5
            // (NotDownloaded) and 7 (TryingDownload) send only 5.
            var itemsToDownload = _syncManager.GetFailedMedia()
                .Where(x => MediaItems.Any(y => (y.State != ProblematicItemStates.TryingDownload) && (y.State != ProblematicItemStates.NotNow) && (y.FtmMediaId.GetValueOrDefault() == x.FtmMediaId.GetValueOrDefault())))
                .ToList();

            _syncManager.RetryMediaItems(itemsToDownload);


            // Closing also unsubscribes from the sync events.
            IsOpen = false;
        }

        private void _syncManager_SyncMediaItemDownloaded(object sender, EventArgs<Tuple<string, long?, string>> e)
        {
            // When called on another thread, the handler reposts itself asynchronously and
            // returns; the reposted call runs on the dispatcher thread.
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.InvokeAsync(() => { _syncManager_SyncMediaItemDownloaded(sender, e); });
                return;
            }

			// On the dispatcher's own thread, Invoke runs the delegate directly.
			_dispatcher.Invoke(() =>
			{
				try
				{
					// A null Item2 is compared as 0 against the nullable FtmMediaId, so it matches
					// only rows whose FtmMediaId is 0, never rows where it is null.
					var item = MediaItems.FirstOrDefault(x => x.FtmMediaId == e.Data.Item2.GetValueOrDefault());
					if (item != null)
					{
						item.State = ProblematicItemStates.Download;
					}

				}
				catch
				{

				}
			});
		}

        /// <summary>
        /// This runs on the dispatcher thread. It matches rows on the local Id, not on
        /// FtmMediaId.
        /// </summary>
        private void _syncManager_SyncMediaItemsLocalyRemoved(object sender, EventArgs<System.Collections.Generic.IEnumerable<int>> e)
        {
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.InvokeAsync(() => { _syncManager_SyncMediaItemsLocalyRemoved(sender, e); });
                return;
            }

            // Each ID removes at most the first matching row.
            foreach (var mediaId in e.Data)
            {
                var item = MediaItems.FirstOrDefault(x => x.Id == mediaId);
                if (item != null)
                {
                    MediaItems.Remove(item);
                }
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only State changes matter; a row set to NotNow loses its handler and leaves the
            // list.
            if(e.PropertyName == nameof(ProblematicItemViewModel.State))
            {
                if(sender is ProblematicItemViewModel itemViewModel)
                {
                    if (itemViewModel.State == ProblematicItemStates.NotNow)
                    {
                        itemViewModel.PropertyChanged -= Item_PropertyChanged;
                        MediaItems.Remove(itemViewModel);
                    }
                }
            }
        }
    }
}
