using System.Windows.Forms;

namespace FTM.UI.Common
{
	/// <summary>
	/// The one browser view of the process. The module controller shows it in the main workspace
	/// and hides it at once, so the browser it holds is created once and kept for the life of the
	/// process without ever being visible.
	/// </summary>
	public class HiddenBrowserView : UserControl
	{
		private static HiddenBrowserView _instance;

		private HiddenBrowserView()
		{
			Browser = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
			Controls.Add(Browser);
		}

		public static HiddenBrowserView Instance
		{
			get { return _instance ?? (_instance = new HiddenBrowserView()); }
		}

		public WebBrowser Browser { get; }
	}
}
