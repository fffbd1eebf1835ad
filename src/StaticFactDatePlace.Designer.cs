using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.UI.Common {
	partial class StaticFactDatePlace {
		/// <summary>
		///     Required designer variable.
		/// </summary>
		private IContainer components = null;

		private System.Windows.Forms.Label lblFactType;
		private System.Windows.Forms.Label lblFactDate;
		private System.Windows.Forms.Label lblFactPlace;

		/// <summary>
		///     Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		///     Required method for Designer support - do not modify
		///     the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StaticFactDatePlace));
			this.lblFactType = new System.Windows.Forms.Label();
			this.lblFactDate = new System.Windows.Forms.Label();
			this.lblFactPlace = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblFactType
			// 
			resources.ApplyResources(this.lblFactType, "lblFactType");
			this.lblFactType.AutoEllipsis = true;
			this.lblFactType.Name = "lblFactType";
			// 
			// lblFactDate
			// 
			resources.ApplyResources(this.lblFactDate, "lblFactDate");
			this.lblFactDate.AutoEllipsis = true;
			this.lblFactDate.Name = "lblFactDate";
			// 
			// lblFactPlace
			// 
			resources.ApplyResources(this.lblFactPlace, "lblFactPlace");
			this.lblFactPlace.AutoEllipsis = true;
			this.lblFactPlace.Name = "lblFactPlace";
			// 
			// StaticFactDatePlace
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.lblFactPlace);
			this.Controls.Add(this.lblFactDate);
			this.Controls.Add(this.lblFactType);
			this.Name = "StaticFactDatePlace";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
