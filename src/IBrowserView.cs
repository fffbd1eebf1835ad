using FTM.Connectivity;
using FTM.Services;
using FTM.Shared;

namespace FTM.UI.Common
{
    /// <summary>
    /// The browser view as the pages it shows call it through script, and as its callers drive it.
    /// </summary>
    public interface IBrowserView
    {
        void Register();
        void Logout();
        void Login();
        void Browse(string url);
        void Browse(Endpoint ep);
        ConnectionState ConnectionState { set; }
        void Navigate(string url);
        void Wait(bool enabled);
        IMyWebBrowser Browser { get; }
    }
}
