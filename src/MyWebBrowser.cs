using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.Common
{
    /// <summary>
    /// The Internet Explorer control as the program drives its browsers.
    /// </summary>
    public class MyWebBrowser : WebBrowser, IMyWebBrowser
    {
    }
}
