namespace FTM.UI.Common {
  partial class SoundexCalculatorDialog {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label labelName;
    private System.Windows.Forms.Label labelSoundexValue;
    private System.Windows.Forms.TextBox textBoxName;
    private System.Windows.Forms.Button buttonChoose;
    private System.Windows.Forms.Label labelSoundexValueText;
    private System.Windows.Forms.Button buttonClose;
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.HelpProvider helpProvider;

    protected override void Dispose(bool disposing) {
      if(disposing) {
        if(_presenter != null)
          _presenter.Dispose();

        if(components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoundexCalculatorDialog));
      this.labelName = new System.Windows.Forms.Label();
      this.labelSoundexValue = new System.Windows.Forms.Label();
      this.textBoxName = new System.Windows.Forms.TextBox();
      this.buttonChoose = new System.Windows.Forms.Button();
      this.labelSoundexValueText = new System.Windows.Forms.Label();
      this.buttonClose = new System.Windows.Forms.Button();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.helpProvider = new System.Windows.Forms.HelpProvider();
      this.SuspendLayout();
      // 
      // labelName
      // 
      resources.ApplyResources(this.labelName, "labelName");
      this.helpProvider.SetHelpKeyword(this.labelName, resources.GetString("labelName.HelpKeyword"));
      this.helpProvider.SetHelpNavigator(this.labelName, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelName.HelpNavigator"))));
      this.helpProvider.SetHelpString(this.labelName, resources.GetString("labelName.HelpString"));
      this.labelName.Name = "labelName";
      this.helpProvider.SetShowHelp(this.labelName, ((bool)(resources.GetObject("labelName.ShowHelp"))));
      // 
      // labelSoundexValue
      // 
      resources.ApplyResources(this.labelSoundexValue, "labelSoundexValue");
      this.helpProvider.SetHelpKeyword(this.labelSoundexValue, resources.GetString("labelSoundexValue.HelpKeyword"));
      this.helpProvider.SetHelpNavigator(this.labelSoundexValue, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelSoundexValue.HelpNavigator"))));
      this.helpProvider.SetHelpString(this.labelSoundexValue, resources.GetString("labelSoundexValue.HelpString"));
      this.labelSoundexValue.Name = "labelSoundexValue";
      this.helpProvider.SetShowHelp(this.labelSoundexValue, ((bool)(resources.GetObject("labelSoundexValue.ShowHelp"))));
      // 
      // textBoxName
      // 
      resources.ApplyResources(this.textBoxName, "textBoxName");
      this.helpProvider.SetHelpKeyword(this.textBoxName, resources.GetString("textBoxName.HelpKeyword"));
      this.helpProvider.SetHelpNavigator(this.textBoxName, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("textBoxName.HelpNavigator"))));
      this.helpProvider.SetHelpString(this.textBoxName, resources.GetString("textBoxName.HelpString"));
      this.textBoxName.Name = "textBoxName";
      this.helpProvider.SetShowHelp(this.textBoxName, ((bool)(resources.GetObject("textBoxName.ShowHelp"))));
      this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
      // 
      // buttonChoose
      // 
      resources.ApplyResources(this.buttonChoose, "buttonChoose");
      this.helpProvider.SetHelpKeyword(this.buttonChoose, resources.GetString("buttonChoose.HelpKeyword"));
      this.helpProvider.SetHelpNavigator(this.buttonChoose, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonChoose.HelpNavigator"))));
      this.helpProvider.SetHelpString(this.buttonChoose, resources.GetString("buttonChoose.HelpString"));
      this.buttonChoose.Name = "buttonChoose";
      this.helpProvider.SetShowHelp(this.buttonChoose, ((bool)(resources.GetObject("buttonChoose.ShowHelp"))));
      this.buttonChoose.UseVisualStyleBackColor = true;
      this.buttonChoose.Click += new System.EventHandler(this.buttonChoose_Click);
      // 
      // labelSoundexValueText
      // 
      resources.ApplyResources(this.labelSoundexValueText, "labelSoundexValueText");
      this.helpProvider.SetHelpKeyword(this.labelSoundexValueText, resources.GetString("labelSoundexValueText.HelpKeyword"));
      this.helpProvider.SetHelpNavigator(this.labelSoundexValueText, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelSoundexValueText.HelpNavigator"))));
      this.helpProvider.SetHelpString(this.labelSoundexValueText, resources.GetString("labelSoundexValueText.HelpString"));
      this.labelSoundexValueText.Name = "labelSoundexValueText";
      this.helpProvider.SetShowHelp(this.labelSoundexValueText, ((bool)(resources.GetObject("labelSoundexValueText.ShowHelp"))));
      // 
      // buttonClose
      // 
      resources.ApplyResources(this.buttonClose, "buttonClose");
      this.helpProvider.SetHelpKeyword(this.buttonClose, resources.GetString("buttonClose.HelpKeyword"));
      this.helpProvider.SetHelpNavigator(this.buttonClose, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonClose.HelpNavigator"))));
      this.helpProvider.SetHelpString(this.buttonClose, resources.GetString("buttonClose.HelpString"));
      this.buttonClose.Name = "buttonClose";
      this.helpProvider.SetShowHelp(this.buttonClose, ((bool)(resources.GetObject("buttonClose.ShowHelp"))));
      this.buttonClose.UseVisualStyleBackColor = true;
      // 
      // buttonHelp
      // 
      resources.ApplyResources(this.buttonHelp, "buttonHelp");
      this.helpProvider.SetHelpKeyword(this.buttonHelp, resources.GetString("buttonHelp.HelpKeyword"));
      this.helpProvider.SetHelpNavigator(this.buttonHelp, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonHelp.HelpNavigator"))));
      this.helpProvider.SetHelpString(this.buttonHelp, resources.GetString("buttonHelp.HelpString"));
      this.buttonHelp.Name = "buttonHelp";
      this.helpProvider.SetShowHelp(this.buttonHelp, ((bool)(resources.GetObject("buttonHelp.ShowHelp"))));
      this.buttonHelp.UseVisualStyleBackColor = true;
      this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
      // 
      // helpProvider
      // 
      resources.ApplyResources(this.helpProvider, "helpProvider");
      // 
      // SoundexCalculatorDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.buttonHelp);
      this.Controls.Add(this.buttonClose);
      this.Controls.Add(this.labelSoundexValueText);
      this.Controls.Add(this.buttonChoose);
      this.Controls.Add(this.textBoxName);
      this.Controls.Add(this.labelSoundexValue);
      this.Controls.Add(this.labelName);
      this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
      this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
      this.helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
      this.Name = "SoundexCalculatorDialog";
      this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
  }
}
