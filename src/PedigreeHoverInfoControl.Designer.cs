namespace FTM.UI.Common
{
	partial class PedigreeHoverInfoControl
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PedigreeHoverInfoControl));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.labelBirth = new System.Windows.Forms.Label();
			this.labelBirthDate = new System.Windows.Forms.Label();
			this.labelDeath = new System.Windows.Forms.Label();
			this.labelDeathDate = new System.Windows.Forms.Label();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			//
			// tableLayoutPanel1
			//
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.labelBirth, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.labelBirthDate, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.labelDeath, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.labelDeathDate, 1, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			//
			// labelBirth
			//
			resources.ApplyResources(this.labelBirth, "labelBirth");
			this.labelBirth.Name = "labelBirth";
			//
			// labelBirthDate
			//
			this.labelBirthDate.AutoEllipsis = true;
			resources.ApplyResources(this.labelBirthDate, "labelBirthDate");
			this.labelBirthDate.Name = "labelBirthDate";
			//
			// labelDeath
			//
			resources.ApplyResources(this.labelDeath, "labelDeath");
			this.labelDeath.Name = "labelDeath";
			//
			// labelDeathDate
			//
			resources.ApplyResources(this.labelDeathDate, "labelDeathDate");
			this.labelDeathDate.Name = "labelDeathDate";
			//
			// PedigreeHoverInfoControl
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "PedigreeHoverInfoControl";
			resources.ApplyResources(this, "$this");
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		public System.Windows.Forms.Label labelBirth;
		public System.Windows.Forms.Label labelDeath;
		public System.Windows.Forms.Label labelDeathDate;
		public System.Windows.Forms.Label labelBirthDate;
	}
}
