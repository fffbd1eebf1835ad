using System;
using System.Threading;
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
			// The splash runs its own message loop on its own thread: it draws and shows its status
			// lines while this thread builds the main window and opens the tree.
			Thread splashThread = new Thread(() => Application.Run(splash));
			splashThread.SetApartmentState(ApartmentState.STA);
			splashThread.Start();
			splash.EnqueueStatusText("Loading the library...");
			using (MainForm form = new MainForm())
			{
				Application.ThreadException += (s, e) => form.ReportFailure(e.Exception);
				splash.EnqueueStatusText("Opening the tree...");
				form.OpenTree(args.Length > 0 ? args[0] : null);
				form.Shown += (s, e) =>
				{
					// The queued lines are shown before its worker ends; then it closes on its thread.
					splash.AllowToClose();
					splash.SplashClosedWaitHandle.WaitOne();
				};
				Application.Run(form);
			}
		}
	}
}
