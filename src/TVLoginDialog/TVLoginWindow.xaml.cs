/*
 * Runs the TreeVault login window. The constructor builds a TreeVaultVM and hands it three
 * callbacks (manage, register, close) plus an optional login delegate, so the view model drives
 * the window's navigation. Closing is refused while the view model's CanClose is false. A guest
 * account that does close the window is sent on to the subscription command.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using FTM.Connectivity;
using FTM.Shared.TreeVault;
using FTM.UI.Common.Services;
using FTM.UI.Common.ViewModel;
using FTM.UI.Common.Wizards;
using Microsoft.Practices.CompositeUI;
using Sync.SMK;

namespace FTM.UI.Common.TVLoginDialog
{
    /// <summary>
    /// Interaction logic for TVLoginDialog.xaml
    /// </summary>
    [ComVisible(true)]
    public partial class TVLoginDialog
    {
        #region Members        
        /// <summary>
        /// This is optional, and the single-argument constructor passes null. The value is only
        /// forwarded to the view model.
        /// </summary>
        private readonly ILoginDelegate _loginDelegate;

        #endregion Members

        #region Properties
        public WorkItem WorkItem { get; set; }        
        #endregion Properties

        #region Constructor
        public TVLoginDialog(WorkItem workItem) : this(workItem, null)
        {
        }

        public TVLoginDialog(WorkItem workItem, ILoginDelegate loginDelegate)
        {
            _loginDelegate = loginDelegate;
            // WorkItem must be assigned before InitDataContext, which resolves services from it
            // and passes it to the view model.
            this.WorkItem = workItem;
            InitializeComponent();
            this.InitDataContext();
            this.Closing += this.TVLoginDialog_Closing;
        }

        #endregion Constructor

        #region Private methods

        private void InitDataContext()
        {
            var cloudSyncService = this.WorkItem.Services.Get<ICloudSyncService>();
            var cloudSyncManagementService = this.WorkItem.Services.Get<ICloudSyncManagementService>();
            var connectionManager = this.WorkItem.Services.Get<IConnectionManager>();
            var messageBoxService = this.WorkItem.Services.Get<IFTMMessageBoxService>();
            var existenceOriginalFileWatcher = this.WorkItem.Services.Get<IExistenceOriginalFileWatcher>();
            var treeVaultSharingService = this.WorkItem.Services.Get<ITreeVaultSharingService>();

            // The view model calls back into ManageExecute, RegisterExecute and CloseExecute
            // rather than closing or navigating the window itself.
            var viewModel = new TreeVaultVM(WorkItem, this.ManageExecute, this.RegisterExecute, this.CloseExecute, _loginDelegate);

            this.DataContext = viewModel;
        }

        private void ManageExecute()
        {
            // The dashboard command runs only when the root work item has a command named
            // CloudSync; otherwise the call does nothing.
            if (this.WorkItem.RootWorkItem.Commands.Contains("CloudSync"))
            {
                this.WorkItem.RootWorkItem.Commands["OpenTreeDashBoard"].Execute();
            }
        }

        private void RegisterExecuteImpl()
        {
            // The window is asked to close before the registration command runs. The command still
            // executes if the Closing handler cancels the close.
            this.Close();
            this.WorkItem.RootWorkItem.Commands["RegisterTreeVault"].Execute();
        }

        private void RegisterExecute()
        {
            // The callback may arrive off the UI thread, so the work is marshalled with
            // BeginInvoke, which returns without waiting.
            if (Dispatcher.CheckAccess())
            {
                this.RegisterExecuteImpl();
            }
            else
            {
                this.Dispatcher.BeginInvoke(new System.Action(this.RegisterExecuteImpl));
            }
        }

        private void CloseExecute()
        {
            if (Dispatcher.CheckAccess())
            {
                base.Close();
            }
            else
                this.Dispatcher.BeginInvoke(new System.Action(this.Close));

        }

        private async void TVLoginDialog_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled only when the data context is a TreeVaultVM whose CanClose is
            // false; any other data context lets the window close.
            e.Cancel = this.DataContext is TreeVaultVM treeVaultVm && !treeVaultVm.CanClose;
            if (!e.Cancel)
            {
                if (this.DataContext is TreeVaultVM vm)
                {
                    var userService = vm?.CloudSyncService?.GetUserProfileService();

                    if (userService != null)
                    {
                        if (userService.IsGuestAccount == true)
                        {
                            // Yielding lets this Closing handler return first, and the
                            // subscription command runs later from the continuation.
                            await Task.Yield();

                            WorkItem.Commands["ManageTreeVaultSubscription"].Execute();
                        }
                    }
                }
            }
        }
        #endregion Private methods
    }
}
