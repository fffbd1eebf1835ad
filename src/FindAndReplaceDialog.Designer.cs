namespace FTM.UI.Common
{
    partial class FindAndReplaceDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonReplaceAll;
        private System.Windows.Forms.Label labelFind;
        private System.Windows.Forms.Label labelReplaceWith;
        private System.Windows.Forms.ComboBox comboBoxFind;
        private System.Windows.Forms.ComboBox comboBoxReplaceWith;
        private System.Windows.Forms.Button buttonFind;
        private System.Windows.Forms.Button buttonGoTo;
        private System.Windows.Forms.Button buttonReplace;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox checkBoxWildcards;
        private System.Windows.Forms.CheckBox checkBoxWholeWords;
        private System.Windows.Forms.CheckBox checkBoxMatchCase;
        private System.Windows.Forms.CheckBox checkBoxPlaces;
        private System.Windows.Forms.CheckBox checkBoxSources;
        private System.Windows.Forms.CheckBox checkBoxTasks;
        private System.Windows.Forms.CheckBox checkBoxFacts;
        private System.Windows.Forms.CheckBox checkBoxMedia;
        private System.Windows.Forms.CheckBox checkBoxNotes;
        private System.Windows.Forms.WebBrowser webBrowserWhereFound;
        private System.Windows.Forms.WebBrowser webBrowserResultDisplay;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel progressLabel;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.BindingSource bindingSource;
        private System.Windows.Forms.BindingSource findMruBindingSource;
        private System.Windows.Forms.BindingSource replaceMruBindingSource;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindAndReplaceDialog));
            this.buttonReplaceAll = new System.Windows.Forms.Button();
            this.labelFind = new System.Windows.Forms.Label();
            this.labelReplaceWith = new System.Windows.Forms.Label();
            this.comboBoxFind = new System.Windows.Forms.ComboBox();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.findMruBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.comboBoxReplaceWith = new System.Windows.Forms.ComboBox();
            this.replaceMruBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.buttonFind = new System.Windows.Forms.Button();
            this.buttonGoTo = new System.Windows.Forms.Button();
            this.buttonReplace = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxWildcards = new System.Windows.Forms.CheckBox();
            this.checkBoxWholeWords = new System.Windows.Forms.CheckBox();
            this.checkBoxMatchCase = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxPlaces = new System.Windows.Forms.CheckBox();
            this.checkBoxSources = new System.Windows.Forms.CheckBox();
            this.checkBoxTasks = new System.Windows.Forms.CheckBox();
            this.checkBoxFacts = new System.Windows.Forms.CheckBox();
            this.checkBoxMedia = new System.Windows.Forms.CheckBox();
            this.checkBoxNotes = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.webBrowserWhereFound = new System.Windows.Forms.WebBrowser();
            this.panel2 = new System.Windows.Forms.Panel();
            this.webBrowserResultDisplay = new System.Windows.Forms.WebBrowser();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.progressLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripSplitButton1 = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.findMruBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.replaceMruBindingSource)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonReplaceAll
            // 
            resources.ApplyResources(this.buttonReplaceAll, "buttonReplaceAll");
            this.helpProvider.SetHelpKeyword(this.buttonReplaceAll, resources.GetString("buttonReplaceAll.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonReplaceAll, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonReplaceAll.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonReplaceAll, resources.GetString("buttonReplaceAll.HelpString"));
            this.buttonReplaceAll.Name = "buttonReplaceAll";
            this.helpProvider.SetShowHelp(this.buttonReplaceAll, ((bool)(resources.GetObject("buttonReplaceAll.ShowHelp"))));
            this.buttonReplaceAll.UseVisualStyleBackColor = true;
            this.buttonReplaceAll.Click += new System.EventHandler(this.buttonReplaceAll_Click);
            // 
            // labelFind
            // 
            resources.ApplyResources(this.labelFind, "labelFind");
            this.helpProvider.SetHelpKeyword(this.labelFind, resources.GetString("labelFind.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelFind, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelFind.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelFind, resources.GetString("labelFind.HelpString"));
            this.labelFind.Name = "labelFind";
            this.helpProvider.SetShowHelp(this.labelFind, ((bool)(resources.GetObject("labelFind.ShowHelp"))));
            // 
            // labelReplaceWith
            // 
            resources.ApplyResources(this.labelReplaceWith, "labelReplaceWith");
            this.helpProvider.SetHelpKeyword(this.labelReplaceWith, resources.GetString("labelReplaceWith.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelReplaceWith, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelReplaceWith.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelReplaceWith, resources.GetString("labelReplaceWith.HelpString"));
            this.labelReplaceWith.Name = "labelReplaceWith";
            this.helpProvider.SetShowHelp(this.labelReplaceWith, ((bool)(resources.GetObject("labelReplaceWith.ShowHelp"))));
            // 
            // comboBoxFind
            // 
            resources.ApplyResources(this.comboBoxFind, "comboBoxFind");
            this.comboBoxFind.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "FindText", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.comboBoxFind.DataSource = this.findMruBindingSource;
            this.comboBoxFind.FormattingEnabled = true;
            this.helpProvider.SetHelpKeyword(this.comboBoxFind, resources.GetString("comboBoxFind.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.comboBoxFind, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("comboBoxFind.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.comboBoxFind, resources.GetString("comboBoxFind.HelpString"));
            this.comboBoxFind.Name = "comboBoxFind";
            this.helpProvider.SetShowHelp(this.comboBoxFind, ((bool)(resources.GetObject("comboBoxFind.ShowHelp"))));
            this.comboBoxFind.SelectedIndexChanged += new System.EventHandler(this.comboBoxFind_SelectedIndexChanged);
            this.comboBoxFind.TextChanged += new System.EventHandler(this.comboBoxFind_TextChanged);
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(FindAndReplaceViewModel);
            // 
            // findMruBindingSource
            // 
            this.findMruBindingSource.DataMember = "FindMru";
            this.findMruBindingSource.DataSource = this.bindingSource;
            // 
            // comboBoxReplaceWith
            // 
            resources.ApplyResources(this.comboBoxReplaceWith, "comboBoxReplaceWith");
            this.comboBoxReplaceWith.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "ReplaceText", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.comboBoxReplaceWith.DataSource = this.replaceMruBindingSource;
            this.comboBoxReplaceWith.FormattingEnabled = true;
            this.helpProvider.SetHelpKeyword(this.comboBoxReplaceWith, resources.GetString("comboBoxReplaceWith.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.comboBoxReplaceWith, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("comboBoxReplaceWith.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.comboBoxReplaceWith, resources.GetString("comboBoxReplaceWith.HelpString"));
            this.comboBoxReplaceWith.Name = "comboBoxReplaceWith";
            this.helpProvider.SetShowHelp(this.comboBoxReplaceWith, ((bool)(resources.GetObject("comboBoxReplaceWith.ShowHelp"))));
            // 
            // replaceMruBindingSource
            // 
            this.replaceMruBindingSource.DataMember = "ReplaceMru";
            this.replaceMruBindingSource.DataSource = this.bindingSource;
            // 
            // buttonFind
            // 
            resources.ApplyResources(this.buttonFind, "buttonFind");
            this.helpProvider.SetHelpKeyword(this.buttonFind, resources.GetString("buttonFind.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonFind, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonFind.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonFind, resources.GetString("buttonFind.HelpString"));
            this.buttonFind.Name = "buttonFind";
            this.helpProvider.SetShowHelp(this.buttonFind, ((bool)(resources.GetObject("buttonFind.ShowHelp"))));
            this.buttonFind.UseVisualStyleBackColor = true;
            this.buttonFind.Click += new System.EventHandler(this.buttonFind_Click);
            // 
            // buttonGoTo
            // 
            resources.ApplyResources(this.buttonGoTo, "buttonGoTo");
            this.helpProvider.SetHelpKeyword(this.buttonGoTo, resources.GetString("buttonGoTo.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonGoTo, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonGoTo.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonGoTo, resources.GetString("buttonGoTo.HelpString"));
            this.buttonGoTo.Name = "buttonGoTo";
            this.helpProvider.SetShowHelp(this.buttonGoTo, ((bool)(resources.GetObject("buttonGoTo.ShowHelp"))));
            this.buttonGoTo.UseVisualStyleBackColor = true;
            this.buttonGoTo.Click += new System.EventHandler(this.buttonGoTo_Click);
            // 
            // buttonReplace
            // 
            resources.ApplyResources(this.buttonReplace, "buttonReplace");
            this.helpProvider.SetHelpKeyword(this.buttonReplace, resources.GetString("buttonReplace.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonReplace, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonReplace.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonReplace, resources.GetString("buttonReplace.HelpString"));
            this.buttonReplace.Name = "buttonReplace";
            this.helpProvider.SetShowHelp(this.buttonReplace, ((bool)(resources.GetObject("buttonReplace.ShowHelp"))));
            this.buttonReplace.UseVisualStyleBackColor = true;
            this.buttonReplace.Click += new System.EventHandler(this.buttonReplace_Click);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpProvider.SetHelpKeyword(this.buttonClose, resources.GetString("buttonClose.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonClose, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonClose.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonClose, resources.GetString("buttonClose.HelpString"));
            this.buttonClose.Name = "buttonClose";
            this.helpProvider.SetShowHelp(this.buttonClose, ((bool)(resources.GetObject("buttonClose.ShowHelp"))));
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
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
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.checkBoxWildcards);
            this.groupBox1.Controls.Add(this.checkBoxWholeWords);
            this.groupBox1.Controls.Add(this.checkBoxMatchCase);
            this.helpProvider.SetHelpKeyword(this.groupBox1, resources.GetString("groupBox1.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.groupBox1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("groupBox1.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.groupBox1, resources.GetString("groupBox1.HelpString"));
            this.groupBox1.Name = "groupBox1";
            this.helpProvider.SetShowHelp(this.groupBox1, ((bool)(resources.GetObject("groupBox1.ShowHelp"))));
            this.groupBox1.TabStop = false;
            // 
            // checkBoxWildcards
            // 
            resources.ApplyResources(this.checkBoxWildcards, "checkBoxWildcards");
            this.checkBoxWildcards.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "UseWildcards", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.helpProvider.SetHelpKeyword(this.checkBoxWildcards, resources.GetString("checkBoxWildcards.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxWildcards, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxWildcards.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxWildcards, resources.GetString("checkBoxWildcards.HelpString"));
            this.checkBoxWildcards.Name = "checkBoxWildcards";
            this.helpProvider.SetShowHelp(this.checkBoxWildcards, ((bool)(resources.GetObject("checkBoxWildcards.ShowHelp"))));
            this.checkBoxWildcards.UseVisualStyleBackColor = true;
            this.checkBoxWildcards.CheckedChanged += new System.EventHandler(this.otherCheckBox_CheckedChanged);
            // 
            // checkBoxWholeWords
            // 
            resources.ApplyResources(this.checkBoxWholeWords, "checkBoxWholeWords");
            this.checkBoxWholeWords.Checked = true;
            this.checkBoxWholeWords.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxWholeWords.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "FindWholeWordsOnly", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.helpProvider.SetHelpKeyword(this.checkBoxWholeWords, resources.GetString("checkBoxWholeWords.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxWholeWords, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxWholeWords.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxWholeWords, resources.GetString("checkBoxWholeWords.HelpString"));
            this.checkBoxWholeWords.Name = "checkBoxWholeWords";
            this.helpProvider.SetShowHelp(this.checkBoxWholeWords, ((bool)(resources.GetObject("checkBoxWholeWords.ShowHelp"))));
            this.checkBoxWholeWords.UseVisualStyleBackColor = true;
            this.checkBoxWholeWords.CheckedChanged += new System.EventHandler(this.otherCheckBox_CheckedChanged);
            // 
            // checkBoxMatchCase
            // 
            resources.ApplyResources(this.checkBoxMatchCase, "checkBoxMatchCase");
            this.checkBoxMatchCase.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "MatchCase", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.helpProvider.SetHelpKeyword(this.checkBoxMatchCase, resources.GetString("checkBoxMatchCase.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxMatchCase, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxMatchCase.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxMatchCase, resources.GetString("checkBoxMatchCase.HelpString"));
            this.checkBoxMatchCase.Name = "checkBoxMatchCase";
            this.helpProvider.SetShowHelp(this.checkBoxMatchCase, ((bool)(resources.GetObject("checkBoxMatchCase.ShowHelp"))));
            this.checkBoxMatchCase.UseVisualStyleBackColor = true;
            this.checkBoxMatchCase.CheckedChanged += new System.EventHandler(this.otherCheckBox_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.checkBoxPlaces);
            this.groupBox2.Controls.Add(this.checkBoxSources);
            this.groupBox2.Controls.Add(this.checkBoxTasks);
            this.groupBox2.Controls.Add(this.checkBoxFacts);
            this.groupBox2.Controls.Add(this.checkBoxMedia);
            this.groupBox2.Controls.Add(this.checkBoxNotes);
            this.helpProvider.SetHelpKeyword(this.groupBox2, resources.GetString("groupBox2.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.groupBox2, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("groupBox2.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.groupBox2, resources.GetString("groupBox2.HelpString"));
            this.groupBox2.Name = "groupBox2";
            this.helpProvider.SetShowHelp(this.groupBox2, ((bool)(resources.GetObject("groupBox2.ShowHelp"))));
            this.groupBox2.TabStop = false;
            // 
            // checkBoxPlaces
            // 
            resources.ApplyResources(this.checkBoxPlaces, "checkBoxPlaces");
            this.checkBoxPlaces.Checked = true;
            this.checkBoxPlaces.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPlaces.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "IncludePlaces", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.helpProvider.SetHelpKeyword(this.checkBoxPlaces, resources.GetString("checkBoxPlaces.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxPlaces, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxPlaces.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxPlaces, resources.GetString("checkBoxPlaces.HelpString"));
            this.checkBoxPlaces.Name = "checkBoxPlaces";
            this.helpProvider.SetShowHelp(this.checkBoxPlaces, ((bool)(resources.GetObject("checkBoxPlaces.ShowHelp"))));
            this.checkBoxPlaces.Tag = "";
            this.checkBoxPlaces.UseVisualStyleBackColor = true;
            this.checkBoxPlaces.CheckedChanged += new System.EventHandler(this.otherCheckBox_CheckedChanged);
            // 
            // checkBoxSources
            // 
            resources.ApplyResources(this.checkBoxSources, "checkBoxSources");
            this.checkBoxSources.Checked = true;
            this.checkBoxSources.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSources.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "IncludeSources", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.helpProvider.SetHelpKeyword(this.checkBoxSources, resources.GetString("checkBoxSources.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxSources, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxSources.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxSources, resources.GetString("checkBoxSources.HelpString"));
            this.checkBoxSources.Name = "checkBoxSources";
            this.helpProvider.SetShowHelp(this.checkBoxSources, ((bool)(resources.GetObject("checkBoxSources.ShowHelp"))));
            this.checkBoxSources.Tag = "";
            this.checkBoxSources.UseVisualStyleBackColor = true;
            this.checkBoxSources.CheckedChanged += new System.EventHandler(this.otherCheckBox_CheckedChanged);
            // 
            // checkBoxTasks
            // 
            resources.ApplyResources(this.checkBoxTasks, "checkBoxTasks");
            this.checkBoxTasks.Checked = true;
            this.checkBoxTasks.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxTasks.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "IncludeTasks", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.helpProvider.SetHelpKeyword(this.checkBoxTasks, resources.GetString("checkBoxTasks.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxTasks, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxTasks.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxTasks, resources.GetString("checkBoxTasks.HelpString"));
            this.checkBoxTasks.Name = "checkBoxTasks";
            this.helpProvider.SetShowHelp(this.checkBoxTasks, ((bool)(resources.GetObject("checkBoxTasks.ShowHelp"))));
            this.checkBoxTasks.Tag = "";
            this.checkBoxTasks.UseVisualStyleBackColor = true;
            this.checkBoxTasks.CheckedChanged += new System.EventHandler(this.otherCheckBox_CheckedChanged);
            // 
            // checkBoxFacts
            // 
            resources.ApplyResources(this.checkBoxFacts, "checkBoxFacts");
            this.checkBoxFacts.Checked = true;
            this.checkBoxFacts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFacts.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "IncludeFacts", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.helpProvider.SetHelpKeyword(this.checkBoxFacts, resources.GetString("checkBoxFacts.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxFacts, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxFacts.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxFacts, resources.GetString("checkBoxFacts.HelpString"));
            this.checkBoxFacts.Name = "checkBoxFacts";
            this.helpProvider.SetShowHelp(this.checkBoxFacts, ((bool)(resources.GetObject("checkBoxFacts.ShowHelp"))));
            this.checkBoxFacts.Tag = "";
            this.checkBoxFacts.UseVisualStyleBackColor = true;
            this.checkBoxFacts.CheckedChanged += new System.EventHandler(this.checkBoxFacts_CheckedChanged);
            // 
            // checkBoxMedia
            // 
            resources.ApplyResources(this.checkBoxMedia, "checkBoxMedia");
            this.checkBoxMedia.Checked = true;
            this.checkBoxMedia.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMedia.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "IncludeMedia", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.helpProvider.SetHelpKeyword(this.checkBoxMedia, resources.GetString("checkBoxMedia.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxMedia, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxMedia.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxMedia, resources.GetString("checkBoxMedia.HelpString"));
            this.checkBoxMedia.Name = "checkBoxMedia";
            this.helpProvider.SetShowHelp(this.checkBoxMedia, ((bool)(resources.GetObject("checkBoxMedia.ShowHelp"))));
            this.checkBoxMedia.Tag = "";
            this.checkBoxMedia.UseVisualStyleBackColor = true;
            this.checkBoxMedia.CheckedChanged += new System.EventHandler(this.otherCheckBox_CheckedChanged);
            // 
            // checkBoxNotes
            // 
            resources.ApplyResources(this.checkBoxNotes, "checkBoxNotes");
            this.checkBoxNotes.Checked = true;
            this.checkBoxNotes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxNotes.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "IncludeNotes", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.helpProvider.SetHelpKeyword(this.checkBoxNotes, resources.GetString("checkBoxNotes.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxNotes, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxNotes.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxNotes, resources.GetString("checkBoxNotes.HelpString"));
            this.checkBoxNotes.Name = "checkBoxNotes";
            this.helpProvider.SetShowHelp(this.checkBoxNotes, ((bool)(resources.GetObject("checkBoxNotes.ShowHelp"))));
            this.checkBoxNotes.Tag = "";
            this.checkBoxNotes.UseVisualStyleBackColor = true;
            this.checkBoxNotes.CheckedChanged += new System.EventHandler(this.otherCheckBox_CheckedChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.Info;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.webBrowserWhereFound);
            this.helpProvider.SetHelpKeyword(this.panel1, resources.GetString("panel1.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.panel1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("panel1.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.panel1, resources.GetString("panel1.HelpString"));
            this.panel1.Name = "panel1";
            this.helpProvider.SetShowHelp(this.panel1, ((bool)(resources.GetObject("panel1.ShowHelp"))));
            // 
            // webBrowserWhereFound
            // 
            resources.ApplyResources(this.webBrowserWhereFound, "webBrowserWhereFound");
            this.webBrowserWhereFound.AllowWebBrowserDrop = false;
            this.helpProvider.SetHelpKeyword(this.webBrowserWhereFound, resources.GetString("webBrowserWhereFound.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.webBrowserWhereFound, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("webBrowserWhereFound.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.webBrowserWhereFound, resources.GetString("webBrowserWhereFound.HelpString"));
            this.webBrowserWhereFound.IsWebBrowserContextMenuEnabled = false;
            this.webBrowserWhereFound.MinimumSize = new System.Drawing.Size(15, 16);
            this.webBrowserWhereFound.Name = "webBrowserWhereFound";
            this.webBrowserWhereFound.ScriptErrorsSuppressed = true;
            this.webBrowserWhereFound.ScrollBarsEnabled = false;
            this.helpProvider.SetShowHelp(this.webBrowserWhereFound, ((bool)(resources.GetObject("webBrowserWhereFound.ShowHelp"))));
            this.webBrowserWhereFound.WebBrowserShortcutsEnabled = false;
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Controls.Add(this.webBrowserResultDisplay);
            this.helpProvider.SetHelpKeyword(this.panel2, resources.GetString("panel2.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.panel2, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("panel2.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.panel2, resources.GetString("panel2.HelpString"));
            this.panel2.Name = "panel2";
            this.helpProvider.SetShowHelp(this.panel2, ((bool)(resources.GetObject("panel2.ShowHelp"))));
            // 
            // webBrowserResultDisplay
            // 
            resources.ApplyResources(this.webBrowserResultDisplay, "webBrowserResultDisplay");
            this.webBrowserResultDisplay.AllowWebBrowserDrop = false;
            this.helpProvider.SetHelpKeyword(this.webBrowserResultDisplay, resources.GetString("webBrowserResultDisplay.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.webBrowserResultDisplay, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("webBrowserResultDisplay.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.webBrowserResultDisplay, resources.GetString("webBrowserResultDisplay.HelpString"));
            this.webBrowserResultDisplay.IsWebBrowserContextMenuEnabled = false;
            this.webBrowserResultDisplay.MinimumSize = new System.Drawing.Size(15, 16);
            this.webBrowserResultDisplay.Name = "webBrowserResultDisplay";
            this.webBrowserResultDisplay.ScriptErrorsSuppressed = true;
            this.helpProvider.SetShowHelp(this.webBrowserResultDisplay, ((bool)(resources.GetObject("webBrowserResultDisplay.ShowHelp"))));
            this.webBrowserResultDisplay.WebBrowserShortcutsEnabled = false;
            // 
            // statusStrip1
            // 
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.helpProvider.SetHelpKeyword(this.statusStrip1, resources.GetString("statusStrip1.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.statusStrip1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("statusStrip1.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.statusStrip1, resources.GetString("statusStrip1.HelpString"));
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.progressLabel,
            this.toolStripProgressBar1,
            this.toolStripSplitButton1,
            this.toolStripStatusLabel1});
            this.statusStrip1.Name = "statusStrip1";
            this.helpProvider.SetShowHelp(this.statusStrip1, ((bool)(resources.GetObject("statusStrip1.ShowHelp"))));
            this.statusStrip1.SizingGrip = false;
            // 
            // progressLabel
            // 
            resources.ApplyResources(this.progressLabel, "progressLabel");
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Spring = true;
            // 
            // toolStripProgressBar1
            // 
            resources.ApplyResources(this.toolStripProgressBar1, "toolStripProgressBar1");
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            // 
            // toolStripSplitButton1
            // 
            resources.ApplyResources(this.toolStripSplitButton1, "toolStripSplitButton1");
            this.toolStripSplitButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripSplitButton1.DropDownButtonWidth = 0;
            this.toolStripSplitButton1.Margin = new System.Windows.Forms.Padding(6, 2, 0, 0);
            this.toolStripSplitButton1.Name = "toolStripSplitButton1";
            this.toolStripSplitButton1.ButtonClick += new System.EventHandler(this.cancelFindButton_Click);
            // 
            // toolStripStatusLabel1
            // 
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            // 
            // helpProvider
            // 
            resources.ApplyResources(this.helpProvider, "helpProvider");
            // 
            // FindAndReplaceDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonReplace);
            this.Controls.Add(this.buttonGoTo);
            this.Controls.Add(this.buttonFind);
            this.Controls.Add(this.comboBoxReplaceWith);
            this.Controls.Add(this.comboBoxFind);
            this.Controls.Add(this.labelReplaceWith);
            this.Controls.Add(this.labelFind);
            this.Controls.Add(this.buttonReplaceAll);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindAndReplaceDialog";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FindAndReplaceDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.findMruBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.replaceMruBindingSource)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
