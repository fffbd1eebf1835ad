using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.WinForms;

namespace FTM.UI.Common
{
    partial class ProgramSettingsView
    {
        private IContainer components;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonHelp;
        public TabWorkspace tabWorkspace1;
        private HelpProvider helpProvider;
        private Button buttonSpellCheck;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_presenter != null)
                {
                    _presenter.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ProgramSettingsView));
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.buttonHelp = new Button();
            this.tabWorkspace1 = new TabWorkspace();
            this.helpProvider = new HelpProvider();
            this.buttonSpellCheck = new Button();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.helpProvider.SetShowHelp(this.buttonOK, ((bool)(resources.GetObject("buttonOK.ShowHelp"))));
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.helpProvider.SetShowHelp(this.buttonCancel, ((bool)(resources.GetObject("buttonCancel.ShowHelp"))));
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.helpProvider.SetShowHelp(this.buttonHelp, ((bool)(resources.GetObject("buttonHelp.ShowHelp"))));
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // tabWorkspace1
            // 
            resources.ApplyResources(this.tabWorkspace1, "tabWorkspace1");
            this.tabWorkspace1.Name = "tabWorkspace1";
            this.tabWorkspace1.SelectedIndex = 0;
            this.helpProvider.SetShowHelp(this.tabWorkspace1, ((bool)(resources.GetObject("tabWorkspace1.ShowHelp"))));
            this.tabWorkspace1.SelectedIndexChanged += new System.EventHandler(this.tabWorkspace1_SelectedIndexChanged);
            // 
            // buttonSpellCheck
            // 
            resources.ApplyResources(this.buttonSpellCheck, "buttonSpellCheck");
            this.buttonSpellCheck.Name = "buttonSpellCheck";
            this.helpProvider.SetShowHelp(this.buttonSpellCheck, ((bool)(resources.GetObject("buttonSpellCheck.ShowHelp"))));
            this.buttonSpellCheck.UseVisualStyleBackColor = true;
            this.buttonSpellCheck.Click += new System.EventHandler(this.buttonSpellCheck_Click);
            // 
            // ProgramSettingsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.buttonSpellCheck);
            this.Controls.Add(this.tabWorkspace1);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "ProgramSettingsView";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ResumeLayout(false);
        }

        #endregion
    }
}
