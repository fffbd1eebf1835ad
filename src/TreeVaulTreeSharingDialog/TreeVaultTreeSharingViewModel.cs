/*
 * Serves as the object that page script calls: the page can read the app version, get a session
 * token and ask for a token refresh. After a successful refresh, it raises InvokeScriptReqested
 * with the script name "window.tokenIsReady". The dialog turns that event into a call into the
 * page. Url picks the production or stage sharing address from the configured server id. The sync
 * service is fetched once from the work item's services and may be null; the token methods then
 * return null or do nothing.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.LocationConfiguration;
using Sync.SMK;
using Sync.SMK.SSO.Client;
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;

namespace FTM.UI.Common.TreeVaulTreeSharingDialog
{
    /// <summary>
    /// Carries a script name and optional arguments; NeedRefreshToken sets only the name, so
    /// Arguments stays null.
    /// </summary>
    public class InvokeScriptEventArgs : EventArgs
    {
        public string ScriptName { get; set; }
        public object[] Arguments { get; set; }
    }

    public class TreeVaultTreeSharingViewModel : ViewModelBase
    {
        public event EventHandler<InvokeScriptEventArgs> InvokeScriptReqested;
        private ICloudSyncManagementService _cloudSyncManagementService;
        public TreeVaultTreeSharingViewModel(WorkItem workItem)
        {
            _cloudSyncManagementService = workItem.Services.Get<ICloudSyncManagementService>();
        }

        /// <summary>
        /// Only the Production server id gives the production address; any other id gives the stage
        /// address.
        /// </summary>
        public Uri Url => HttpConfiguration.Default.UsedServerId == Utils.FtmCloudServiceId.Production ? LocationProvider.Current.TreeVaultTreeSharingURL : LocationProvider.Current.TreeVaultTreeSharingStageURL;

        public string GetAppVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        public string GetToken()
        {
            // Null when the service was not found.
            return _cloudSyncManagementService?.GetToken();
        }

        /// <summary>
        /// async void, so the page's call returns at the first await; a failed token update ends
        /// the method silently, and the page is told only on success.
        /// </summary>
        public async void NeedRefreshToken()
        {
            if (_cloudSyncManagementService == null)
                return;
            try
            {
                await _cloudSyncManagementService.UpdateSessionToken(CancellationToken.None);
            }
            catch
            {
                return;
            }

            // Both branches raise the same event with the same script name; any exception from the
            // handlers is swallowed, including the one thrown when no handler is attached.
            if (Dispatcher.CurrentDispatcher.CheckAccess())
                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    try
                    {
                        this.InvokeScriptReqested.Invoke(this, new InvokeScriptEventArgs { ScriptName = "window.tokenIsReady" });
                    }
                    catch (Exception)
                    {
                        /*ignored*/
                    }
                });
            else
                try
                {
                    this.InvokeScriptReqested.Invoke(this, new InvokeScriptEventArgs { ScriptName = "window.tokenIsReady" });
                }
                catch (Exception)
                {
                    /*ignored*/
                }
        }
    }
}
