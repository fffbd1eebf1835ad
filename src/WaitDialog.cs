/*
 * Shows a marquee dialog while a caller-supplied thread runs. Loading the dialog starts that
 * thread and a watcher thread; the watcher polls every 100 ms until the work ends, then waits
 * until at least four seconds have passed since it began before closing the dialog on the UI
 * thread.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;

namespace FTM.UI.Common {
#pragma warning disable DesignerCategory
	[ToolboxItem(false)]
	public partial class WaitDialog : System.Windows.Forms.Form {
		private void WaitForThread() {
			// The four seconds are counted from when the watcher starts, so short work still keeps
			// the dialog up that long.
			DateTime endTime = DateTime.Now.AddSeconds(4.0);
			while (_workThread.IsAlive) {
				Thread.Sleep(100);
			}
			while (DateTime.Now.Ticks < endTime.Ticks)//let UI catch up so the dialog is not just flying through.
			{
				Thread.Sleep(100);
			}
			// Close is marshalled to the UI thread; failures, such as a handle already gone, are
			// ignored.
			try {
				if (!IsDisposed) { Invoke((MethodInvoker)Close); }
			} catch { }
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// The work thread must not have been started by the caller, or Start throws here.
			_workThread.Start();

			var thread = new System.Threading.Thread(new ThreadStart(WaitForThread));
			thread.Start();
		}

		private Thread _workThread;

		public WaitDialog(string title, Thread workThread) {
			InitializeComponent();
			Text = title;
			_workThread = workThread;
		}
	}
}
