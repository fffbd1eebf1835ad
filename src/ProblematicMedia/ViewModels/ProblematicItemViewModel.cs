/*
 * Represents one media item whose download failed and lets the user retry or dismiss it. A retry
 * runs the sync manager's download command on a cancellable background task, and the task sets
 * State from the media's resulting status. Every State assignment recomputes Status, which falls
 * back to the last HTTP status code recorded for the item. Retry and cancel share a lock so their
 * state checks and token source changes do not interleave.
 */
using FTM.Data.DF.Sync.DataObjects;
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.Sync.Composite;
using System.Net;
using System.Threading;
using System.Windows.Input;
using System.Threading.Tasks;

namespace FTM.UI.Common.ProblematicMedia.ViewModels
{
    public class ProblematicItemViewModel : ViewModelBase
    {
        private SyncManager _syncManager;
        private CancellationTokenSource _cancellationTokenSource;

        private object _lock = new object();

        private MediaEntity _model;
        public long Id => _model.Id;

        public long? FtmMediaId => _model?.FtmMediaId;

        public string MediaName { get; internal set; }

        public string Name
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }

        public string Status
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }

        /// <summary>
        /// Can be assigned from the download task's thread, and SetStatus then runs on that thread.
        /// </summary>
        public ProblematicItemStates State
        {
            get
            {
                return Get<ProblematicItemStates>();
            }
            set
            {
                Set(value);
                SetStatus();
            }
        }

        public ProblematicItemViewModel(string name, MediaEntity model, SyncManager syncManager)
        {
            _model = model;
            _syncManager = syncManager;
            Name = name;
            // Fills Status before any State has been assigned.
            SetStatus();
        }

        /// <summary>
        /// Each read creates a new RelayCommand instance.
        /// </summary>
        public ICommand RetryDownloadCommand => new RelayCommand(OnDownloadNow);

        public ICommand CancelCommand => new RelayCommand(OnCancel);

        private void OnDownloadNow()
        {
            // The cheap check outside the lock skips busy or dismissed items; NotNow items can
            // never be retried.
            if ((State == ProblematicItemStates.TryingDownload) || (State == ProblematicItemStates.NotNow))
                return;

            lock (_lock)
            {
                // Repeated inside the lock because another call may have changed State since the
                // first check.
                if ((State == ProblematicItemStates.TryingDownload) || (State == ProblematicItemStates.NotNow))
                    return;

                // An earlier download's token is cancelled before a new source replaces it.
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();

                // Set before the task starts, so repeated clicks return early.
                State = ProblematicItemStates.TryingDownload;

                // The token is also given to the task, so a cancel before it starts keeps the body
                // from running. LongRunning hints that the scheduler should use a dedicated
                // thread.
                Task taskDownload = new Task(() =>
                {
                    try
                    {
                        var downloadCommand = _syncManager.CreateDownloadMediaCommand(_model, _cancellationTokenSource.Token);
                        downloadCommand?.Execute();

                        // If no command is created, the result depends only on the status the
                        // model already has.
                        State = _model.Status == MediaStatus.Downloaded ? ProblematicItemStates.Download : ProblematicItemStates.NotDownloaded;
                    }
                    catch
                    {
                        // Any exception from creating or running the command ends as
                        // NotDownloaded.
                        State = ProblematicItemStates.NotDownloaded;
                    }
                    
                }, _cancellationTokenSource.Token, TaskCreationOptions.LongRunning);
                taskDownload.Start();
            }
        }

        private void OnCancel()
        {
            lock (_lock)
            {
                if (State == ProblematicItemStates.TryingDownload)
                {
                    // Cancelling a running download marks it NotDownloaded at once.
                    _cancellationTokenSource?.Cancel();
                    State = ProblematicItemStates.NotDownloaded;
                }
                else
                {
                    // Any other state becomes NotNow, which makes ProblematicMediaViewModel drop
                    // the row and blocks further retries here.
                    State = ProblematicItemStates.NotNow;
                }
            }
        }

        private void SetStatus()
        {
            // The two fixed states take priority over any stored HTTP code.
            if (State == ProblematicItemStates.TryingDownload)
            {
                Status = GlobalStrings.Downloading + "...";
                return;
            }

            if (State == ProblematicItemStates.Download)
            {
                Status = GlobalStrings.DownloadComplete;
                return;
            }

            // A null FtmMediaId is looked up as 0.
            var statusCode = _syncManager.GetLastHttpStatusCode(FtmMediaId.GetValueOrDefault());
            if (statusCode != null)
            {
                // Codes 408, 500, 502, 503 and 504 give the connection message, 400 and 404 give
                // the missing-file message, and any other code or none leaves Status empty.
                switch (statusCode)
                {
                    case HttpStatusCode.RequestTimeout:
                    case HttpStatusCode.InternalServerError:
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
                    case HttpStatusCode.GatewayTimeout:
                        Status = GlobalStrings.CannotConnectToFenbera;
                        return;
                    case HttpStatusCode.BadRequest:
                    case HttpStatusCode.NotFound:
                        Status = GlobalStrings.FileCannotBeFound;
                        return;
                }
            }

            Status = string.Empty;
        }
    }
}
