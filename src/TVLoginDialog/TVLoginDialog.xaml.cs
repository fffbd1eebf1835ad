/*
 * Shows the TreeVault login window and builds its TreeVaultVM with three callbacks from this
 * window: manage, register and close. Commands and services are looked up through the WorkItem the
 * window was given. The view model may call the register and close callbacks from another thread,
 * so both run on the window's dispatcher. Closing is cancelled while the view model reports
 * CanClose as false. After a close goes ahead for a guest account, the subscription management
 * command runs.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using FTM.Connectivity;
using FTM.Shared.Services;
using FTM.UI.Common.Services;
using FTM.UI.Common.ViewModel;
using Microsoft.Practices.CompositeUI;
using Sync.SMK;
 
namespace FTM.UI.Common.TVLoginDialog
{
    /// <summary>
    /// Interaction logic for TVLoginDialog.xaml
    /// </summary>
    [ComVisible(true)]
    public partial class TVLoginDialog: Window
    {
        WorkItem _workItem;
        /// <summary>
        /// Optional: the single-argument constructor passes null, and the value goes to the view
        /// model unchanged.
        /// </summary>
        ILoginDelegate _loginDelegate;

 
        public WorkItem WorkItem
        {
            get { return _workItem; }
            set { _workItem = value; }
        }
 
        public TVLoginDialog(WorkItem workItem)
            : this(workItem, null)
        {
        }
 
        public TVLoginDialog(WorkItem workItem, ILoginDelegate loginDelegate)
        {
            _loginDelegate = loginDelegate;
            _workItem = workItem;
            InitializeComponent();
            InitDataContext();
 
            Closing += TVLoginDialog_Closing;
        }
 
        private void InitDataContext()
        {
            var cloudSyncService = _workItem.Services.Get<ICloudSyncService>();
            var cloudSyncManagementService = _workItem.Services.Get<ICloudSyncManagementService>();
            var connectionManager = _workItem.Services.Get<IConnectionManager>();
            var messageBoxService = _workItem.Services.Get<IFTMMessageBoxService>();
            var existenceOriginalFileWatcher = _workItem.Services.Get<FTM.Shared.TreeVault.IExistenceOriginalFileWatcher>();
            var treeVaultService = (ITreeVaultSharingService)_workItem.Services.Get<MyFamily.Shared.Interfaces.ITreeVaultSharingBaseService>(); 
 
            // Each callback is a method of this window, so requests from the view model act on
            // this window and on the root work item's commands.
            DataContext = new TreeVaultVM(WorkItem, ManageExecute, RegisterExecute, CloseExecute, _loginDelegate);
        }
 
        private void ManageExecute()
        {
            // The dashboard command runs only when the root work item has a command named
            // "CloudSync"; otherwise a manage request does nothing.
            if (_workItem.RootWorkItem.Commands.Contains("CloudSync"))
            {
                _workItem.RootWorkItem.Commands["OpenTreeDashBoard"].Execute();
            }
        }
        private void RegisterExecuteImpl()
        {
            // Close raises the Closing handler, which can cancel the close when CanClose is false,
            // before the registration command runs.
            Close();
            _workItem.RootWorkItem.Commands["RegisterTreeVault"].Execute();
        }

        private void RegisterExecute()
        {
            // CheckAccess is true on the window's UI thread. From any other thread the work is
            // queued with BeginInvoke, which returns without waiting.
            if (Dispatcher.CheckAccess())
            {
                RegisterExecuteImpl();
            }
            else
            {
                Dispatcher.BeginInvoke(new System.Action(RegisterExecuteImpl));
            }
        }

        private void CloseExecute()
        {
            if (Dispatcher.CheckAccess())
            {
                Close();
            }
            else
            {
                Dispatcher.BeginInvoke(new System.Action(Close));
            }
        }
 
        private async void TVLoginDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancel is set before the first await because the event reads it as soon as the
            // handler returns. With no view model, the comparison with false fails and the close
            // is allowed.
            e.Cancel = (DataContext as TreeVaultVM)?.CanClose == false;
            if (!e.Cancel)
            {
                var loginDialogVm = DataContext as TreeVaultVM;
                if (loginDialogVm?.CloudSyncService?.GetUserProfileService()?.IsGuestAccount == true)
                {
                    // Yielding hands control back to the closing window, so the close finishes
                    // before the subscription command executes.
                    await System.Threading.Tasks.Task.Yield();
                    WorkItem.Commands["ManageTreeVaultSubscription"].Execute();
                }
            }
        }
    }
}
