/*
 * Shows a splash window that displays a queue of status messages posted from any thread and closes
 * itself once it is allowed to. Each EnqueueStatusText call adds an item under the lock and
 * releases the semaphore once. The background worker waits on that semaphore, takes one item,
 * sends it to the UI thread to update the label, and then sleeps for the item's minimum display
 * time. AllowToClose sets the flag and gives one extra release so the worker wakes, drains what is
 * left and exits; completion closes the form and signals SplashClosedWaitHandle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace FTM.UI.Common {
	/// <summary>
	///     Represents a splash screen form.
	/// </summary>
#pragma warning disable DesignerCategory
	[ToolboxItem(false)]
	public partial class SplashForm : System.Windows.Forms.Form {
		#region Private Fields

		/// <summary>
		/// Guards splashTextQueue; the queue is only touched inside this lock.
		/// </summary>
		private readonly object synchronisationObject = new object();
		private readonly ManualResetEvent splashClosedEvent = new ManualResetEvent(false);
		/// <summary>
		/// Counts pending wake-ups for the worker: one per queued item plus one from AllowToClose.
		/// </summary>
		private readonly Semaphore splashItemsSemaphore = new Semaphore(0, int.MaxValue);

		private readonly Queue<SplashStatusTextItem> splashTextQueue = new Queue<SplashStatusTextItem>();

		private bool allowToClose;

		/// <summary>
		/// Extended window style that keeps the splash from taking activation away from other
		/// windows.
		/// </summary>
		private const int WS_EX_NO_ACTIVATE = 0x08000000;
		#endregion


		public SplashForm() {
			InitializeComponent();
			this.labelStatus.BackColor = System.Drawing.Color.FromArgb(2, 73, 57);
			this.labelStatus.ForeColor = System.Drawing.Color.White;
			this.BackColor = System.Drawing.Color.FromArgb(97, 87, 67);
		}

		protected override System.Windows.Forms.CreateParams CreateParams {
			get {
				var cp = base.CreateParams;
				// Adds the no-activate bit to the base styles so clicking or showing the splash
				// does not steal focus.
				cp.ExStyle = cp.ExStyle | WS_EX_NO_ACTIVATE;
				return cp;
			}
		}

		public System.Drawing.Image SplashImage {
			get => this.pictureBox.Image;
			set => this.pictureBox.Image = value;
		}

		public System.Drawing.Image BetaImage {
			get => this.pictureBoxBeta.Image;
			set {
				// A null image hides the beta picture box instead of leaving an empty area.
				this.pictureBoxBeta.Visible = value != null;
				this.pictureBoxBeta.Image = value;
			}
		}

		public System.Windows.Forms.ProgressBar ProgressBar => this.progressBar;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
		public WaitHandle SplashClosedWaitHandle => this.splashClosedEvent;

		/// <summary>
		/// The extra release is what lets the worker wake when the queue is already empty and leave
		/// its loop; items queued earlier are still shown first.
		/// </summary>
		public void AllowToClose() {
			this.allowToClose = true;
			this.splashItemsSemaphore.Release();
		}

		public bool IsFormClosed { get; private set; }

		/// <summary>
		/// Ignored once closing is allowed, so no new messages appear after AllowToClose.
		/// </summary>
		public void EnqueueStatusText(string text) {
			if (this.allowToClose) {
				return;
			}

			lock (this.synchronisationObject) {
				this.splashTextQueue.Enqueue(new SplashStatusTextItem(text));
				this.splashItemsSemaphore.Release();
			}
		}

		/// <summary>
		/// The milliseconds become a TimeSpan; for example 1500 gives 1.5 seconds during which the
		/// worker will not show the next message.
		/// </summary>
		public void EnqueueStatusText(string text, int minimumTimeToDisplayInMilliseconds) {
			if (this.allowToClose) {
				return;
			}

			lock (this.synchronisationObject) {
				this.splashTextQueue.Enqueue(
					new SplashStatusTextItem(
						text,
						new TimeSpan(0, 0, 0, 0, minimumTimeToDisplayInMilliseconds)));
				this.splashItemsSemaphore.Release();
			}
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			if (!this.DesignMode) {
				// The worker is not started in the designer, where no messages are ever posted.
				this.backgroundWorker.RunWorkerAsync();
			}
		}

		protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e) {
			this.IsFormClosed = true;
			base.OnFormClosed(e);
			// Set after the base handler so waiters resume only once the form has finished
			// closing.
			this.splashClosedEvent.Set();
		}

		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e) {
			while (true) {
				this.splashItemsSemaphore.WaitOne();

				SplashStatusTextItem item = null;

				lock (this.synchronisationObject) {
					// Leaves only when closing is allowed and nothing is left to show, so every
					// queued message is displayed before the form closes.
					if (this.allowToClose && (this.splashTextQueue.Count == 0)) {
						break;
					}

					item = this.splashTextQueue.Dequeue();
				}

				// ReportProgress runs the label update on the UI thread; the percentage is unused.
				this.backgroundWorker.ReportProgress(0, item);

				// Items queued without a minimum time have TimeSpan.Zero and are replaced as soon
				// as the next item arrives.
				if (item.MinimumTimeSpanDisplayed > TimeSpan.Zero) {
					Thread.Sleep(item.MinimumTimeSpanDisplayed);
				}
			}
		}

		private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
			var item = (SplashStatusTextItem)e.UserState;
			this.labelStatus.Text = item.Text;
		}

		private void backgroundWorker_RunWorkerCompleted(
			object sender,
			RunWorkerCompletedEventArgs e) {
			// Runs on the UI thread after the loop exits; allowToClose is already true, so
			// FormClosing does not cancel this close.
			this.Close();
			this.splashClosedEvent.Set();
		}

		private void SplashForm_FormClosing(
			object sender,
			System.Windows.Forms.FormClosingEventArgs e) {
			// User closes are cancelled until AllowToClose has been called; other close reasons
			// pass through.
			if ((e.CloseReason == System.Windows.Forms.CloseReason.UserClosing)
				&& !this.allowToClose) {
				e.Cancel = true;
			}
		}

		protected override bool ShowWithoutActivation {
			get {
				return true;
			}
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData) {
			bool processed = false;

			// Alt+F4 is reported as handled, so it never reaches the form's default close
			// handling.
			if ((keyData & (System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Alt))
				== (System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Alt)) {
				processed = true;
			} else {
				processed = base.ProcessCmdKey(ref msg, keyData);
			}

			return processed;
		}

#pragma warning restore DesignerCategory
		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
