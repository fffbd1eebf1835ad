/*
 * Implements ITreeVaultService, the service type the BaseTreeVaultVM family takes, by resolving
 * the cloud sync service, connection manager and message box service from a CompositeUI work item.
 * It keeps IsConnected in step with the connection manager's events. It hands itself, the handlers
 * and those services to a TreeVaultNavigatedService. Content holds the current child view model.
 * CanClose and Dispose forward to the navigation service, and CancelOperations forwards to that
 * child.
 */
using FTM.Connectivity;
using FTM.Shared.Services;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using System;
using Sync.SMK;
using IMessageBoxService = FTM.Shared.Services.IMessageBoxService;

namespace FTM.UI.Common.ViewModel
{
    /// <summary>
    /// TreeVault VM to manage login/setting/etc
    /// </summary>
    public class TreeVaultVM : ViewModelBase, ITreeVaultService, IDisposable
    {
        private TreeVaultNavigatedService _navigatedService;
        private BaseTreeVaultVM _content;
        private WorkItem _workItem;
        private IntPtr _ownerHandle;
        private bool _isConnected;
        private IConnectionManager _connectionManager;
        private bool _isEnabledView = true;

        /// <summary>
        /// Tree Vault VM constructor
        /// </summary>
        /// <param name="workItem"></param>
        /// <param name="manageHandler"></param>
        /// <param name="registerHandler"></param>
        /// <param name="closeHandler"></param>
        /// <param name="loginDelegate"></param>
        public TreeVaultVM(WorkItem workItem, Action manageHandler, Action registerHandler, 
            Action closeHandler = null, ILoginDelegate loginDelegate = null)
        {
            _workItem = workItem;
            _connectionManager = _workItem.Services.Get<IConnectionManager>();
            // Without a connection manager, IsConnected stays false and no event is subscribed;
            // Dispose skips the unsubscribe for the same reason.
            if (_connectionManager != null)
            {
                // Seeds the flag from the current state, so it is correct before the first change
                // event.
                IsConnected = _connectionManager.ConnectionState == ConnectionState.Connected;
                _connectionManager.ConnectionStateChangedEvent += ConnectionManager_ConnectionStateChangedEvent;
            }
            // The connection manager is resolved again from the work item for this call, so a
            // missing manager is passed on as null.
            _navigatedService = new TreeVaultNavigatedService(this, manageHandler, registerHandler,
                closeHandler, _workItem.Services.Get<IConnectionManager>(), _workItem.Services.Get<IFTMMessageBoxService>(), loginDelegate);
        }

        /// <summary>
        /// CanClose
        /// </summary>
        public bool CanClose => _navigatedService?.CanClose ?? true;

        /// <summary>
        /// Owner Handle
        /// </summary>
        public IntPtr OwnerHandle { get => _ownerHandle; set => _ownerHandle = value; }

        /// <summary>
        /// Work Item
        /// </summary>
        public WorkItem WorkItem => _workItem;

        /// <summary>
        /// Content
        /// </summary>
        public BaseTreeVaultVM Content
        {
            get => _content;
            set { _content = value; RaisePropertyChanged("Content"); }
        }
        /// <summary>
        /// Is enabled view 
        /// </summary>
        public bool IsEnabledView
        {
            get => _isEnabledView;
            set
            {
                _isEnabledView = value;
                RaisePropertyChanged("IsEnabledView");
            }
        }

        /// <summary>
        /// Is connected?
        /// </summary>
        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                _isConnected = value;
                RaisePropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// Cloud Sync Service IOC component
        /// </summary>
        public ICloudSyncService CloudSyncService
        {
            get
            {
                // Looked up on every read rather than cached; null when there is no work item.
                return _workItem?.Services.Get<ICloudSyncService>();
            }
        }

        public IConnectionManager ConnectionManager
        {
            get
            {
                return _connectionManager;
            }
        }

        /// <summary>
        /// Resolved by the IFTMMessageBoxService type and returned through the IMessageBoxService
        /// interface; null when there is no work item.
        /// </summary>
        public FTM.Shared.Services.IMessageBoxService MessageBoxService => _workItem?.Services.Get<IFTMMessageBoxService>();

        private void ConnectionManager_ConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs e)
        {
            // Any state other than Connected sets IsConnected to false.
            IsConnected = e.CurrentState == ConnectionState.Connected;
        }

        /// <summary>
        /// Cancel current opeations
        /// </summary>
        public void CancelOperations()
        {
            // Only the child view model currently shown is asked to cancel; nothing happens when
            // no content is set.
            _content?.CancelOperations();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Disposes the navigation service, then detaches the connection handler so the
            // connection manager no longer references this instance.
            _navigatedService?.Dispose();
            if (_connectionManager != null)
            {
                _connectionManager.ConnectionStateChangedEvent -= ConnectionManager_ConnectionStateChangedEvent;
            }
        }
    }
}
