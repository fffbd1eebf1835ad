using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.UI.Common {
	partial class SplashForm {
		/// <summary>
		///     Required designer variable.
		/// </summary>
		private IContainer components = null;

		private System.ComponentModel.BackgroundWorker backgroundWorker;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.PictureBox pictureBoxBeta;

		#region Windows Form Designer generated code
		/// <summary>
		///     Required method for Designer support - do not modify
		///     the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
			this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.labelStatus = new System.Windows.Forms.Label();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.pictureBoxBeta = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxBeta)).BeginInit();
			this.SuspendLayout();
			// 
			// backgroundWorker
			// 
			this.backgroundWorker.WorkerReportsProgress = true;
			this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
			this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
			this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.MarqueeAnimationSpeed = 16;
			this.progressBar.Name = "progressBar";
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			// 
			// labelStatus
			// 
			this.labelStatus.AutoEllipsis = true;
			this.labelStatus.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelStatus, "labelStatus");
			this.labelStatus.ForeColor = System.Drawing.Color.White;
			this.labelStatus.Name = "labelStatus";
			// 
			// pictureBox
			// 
			resources.ApplyResources(this.pictureBox, "pictureBox");
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.TabStop = false;
			// 
			// labelCopyright
			// 
			this.labelCopyright.AutoEllipsis = true;
			resources.ApplyResources(this.labelCopyright, "labelCopyright");
			this.labelCopyright.BackColor = System.Drawing.Color.White;
			this.labelCopyright.ForeColor = System.Drawing.Color.DimGray;
			this.labelCopyright.Name = "labelCopyright";
			// 
			// pictureBoxBeta
			// 
			resources.ApplyResources(this.pictureBoxBeta, "pictureBoxBeta");
			this.pictureBoxBeta.Name = "pictureBoxBeta";
			this.pictureBoxBeta.TabStop = false;
			// 
			// SplashForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.ControlBox = false;
			this.Controls.Add(this.pictureBoxBeta);
			this.Controls.Add(this.labelCopyright);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.pictureBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SplashForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxBeta)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
