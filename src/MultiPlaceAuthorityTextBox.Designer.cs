namespace FTM.UI.Common
{
	partial class MultiPlaceAuthorityTextBox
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiPlaceAuthorityTextBox));
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.textBox1 = new PlaceAuthorityTextBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			//
			// listBox1
			//
			resources.ApplyResources(this.listBox1, "listBox1");
			this.listBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listBox1.FormattingEnabled = true;
			this.listBox1.Name = "listBox1";
			this.listBox1.Enter += new System.EventHandler(this.listBox1_Enter);
			this.listBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseMove);
			//
			// textBox1
			//
			this.textBox1.AllowIgnore = false;
			this.textBox1.AlwaysShowIcon = false;
			resources.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.Initializing = false;
			this.textBox1.Name = "textBox1";
			this.textBox1.PlaceName = null;
			this.textBox1.PlaceNameString = "";
			this.textBox1.PlaceChanged += new System.EventHandler(this.textBox1_PlaceChanged);
			this.textBox1.Enter += new System.EventHandler(this.textBox1_Enter);
			//
			// MultiPlaceAuthorityTextBox
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.textBox1);
			this.Name = "MultiPlaceAuthorityTextBox";
			this.ResumeLayout(false);
		}

		#endregion

		private PlaceAuthorityTextBox textBox1;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.ToolTip toolTip1;
	}
}
