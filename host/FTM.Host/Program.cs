using System;
using System.Windows.Forms;
using FTM.Shared;
using FTM.UI.Common;

namespace FTM.Host
{
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			SplashForm splash = new SplashForm();
			FTMApplicationContext.Instance.SplashWindow = new WeakReference(splash);
			splash.Show();
			splash.EnqueueStatusText("Loading the library...");
			using (MainForm form = new MainForm())
			{
				Application.ThreadException += (s, e) => form.ReportFailure(e.Exception);
				splash.EnqueueStatusText("Opening the tree...");
				form.OpenTree(args.Length > 0 ? args[0] : null);
				form.Shown += (s, e) =>
				{
					splash.AllowToClose();
					splash.Close();
				};
				Application.Run(form);
			}
		}
	}
}
