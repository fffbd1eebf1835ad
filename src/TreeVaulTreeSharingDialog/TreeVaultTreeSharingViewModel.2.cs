/*
 * Supplies the tree-sharing page with its URL, the app version and a cloud access token, and
 * refreshes that token on request. After a successful refresh it raises InvokeScriptReqested
 * naming a page script. The hosting window forwards that request to its browser, so the page
 * learns the new token is ready.
 */
using System;
using Sync.JALTALOR;
using System.Windows.Controls.Primitives;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.LocationConfiguration;

namespace FTM.UI.Common.TreeVaulTreeSharingDialog
{
    public class TreeVaultTreeSharingViewModel : ViewModelBase
    {
        private readonly ICloudSyncManagementService _cloudSyncManagementService;

        public event EventHandler<InvokeScriptEventArgs> InvokeScriptReqested;

        public TreeVaultTreeSharingViewModel(WorkItem workItem) 
        {
            _cloudSyncManagementService = workItem.Services.Get<ICloudSyncManagementService>();
        }


        public Uri Url
        {
            get
            {
                // Any configured server other than production gets the stage URL.
                if (global::Sync.JALTALOR.SSO.Client.HttpConfiguration.Default.UsedServerId != FTM.Shared.Utils.FtmCloudServiceId.Production)
                {
                    return LocationProvider.Current.TreeVaultTreeSharingStageURL;
                }

                return LocationProvider.Current.TreeVaultTreeSharingURL;
            }
        }

        public string GetAppVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public string GetToken()
        {
            return _cloudSyncManagementService?.GetToken();
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. A missing service or a failed
        /// UpdateToken ends it silently, without notifying the page.
        /// </summary>
        public async void NeedRefreshToken()
        {
            if(_cloudSyncManagementService == null) return;
            try
            {
                await _cloudSyncManagementService.UpdateToken();
            }
            catch { return; }
            

            if (System.Windows.Threading.Dispatcher.CurrentDispatcher.CheckAccess())
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(Refresh);
            }
            else
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            try
            {
                // With no subscriber the event is null and Invoke throws. The catch swallows that,
                // along with any handler exception.
                InvokeScriptReqested.Invoke(this, new InvokeScriptEventArgs { ScriptName = "window.tokenIsReady" });
            }
            catch (Exception )
            {
                // ignored
            }

        }
    }

    public class InvokeScriptEventArgs : EventArgs
    {
        public string ScriptName { get; set; }
        /// <summary>
        /// Refresh leaves this null and passes no arguments to the script.
        /// </summary>
        public object[] Arguments { get; set; }
    }
}
