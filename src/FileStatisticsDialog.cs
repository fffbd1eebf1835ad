/*
 * Shows statistics about one family file in a modal dialog whose values come from a
 * FileStatisticsDialogPresenter. Setting Presenter links the presenter's View back to this form,
 * and FileStatInit stores the file name that the Load handler shows and passes to Activating, so
 * both must happen before the form loads. The presenter pushes results through LoadFileStatistics,
 * where -1 or null values show a loading text, and through FinalizeStatistics, which replaces what
 * is still missing with a no-data text and enables the navigation buttons. A navigation click
 * records the chosen person in NavPerson and NavToPerson for the caller to read after the dialog
 * closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using FTM.Shared;

namespace FTM.UI.Common
{
  [ToolboxItem(false)]
  [SmartPart]
  public class FileStatisticsDialog : Form, IFileStatisticsDialog
  {
    private string _filename = "";
    /// <summary>
    /// True only after a navigation button was clicked; the OK handler resets it to false.
    /// </summary>
    private bool _navToPerson;
    private MyFamily.Shared.Interfaces.IPerson _navPerson;
    /// <summary>
    /// Cached by DisplayFileStatistics only when the presenter has a person, so the navigation
    /// handlers can read it without going back to the presenter.
    /// </summary>
    private MyFamily.Shared.Interfaces.IPerson _earliestPerson;
    private MyFamily.Shared.Interfaces.IPerson _mostRecentPerson;

    /// <summary>
    /// Targets for BeginInvoke; FinalizeStatistics also uses LoadFileStatisticsCallback because
    /// both delegates have the same empty signature.
    /// </summary>
    public delegate void LoadFileStatisticsCallback();
    public delegate void FinalizeStatisticsCallback();

    private FileStatisticsDialogPresenter _presenter;

    #region Controls
    private IContainer components;
    private HelpProvider helpProvider;
    private Button buttonOK;
    private Button buttonHelp;
    private PictureBox picSurname;
    private PictureBox picGenerations;
    private Label valueSurnames;
    private Label labelGenerationCount;
    private Label labelSurnameCount;
    private Label valueGenerations;
    private PictureBox picFileSize;
    private PictureBox picMarriage;
    private PictureBox picPeople;
    private Label labelPeopleCount;
    private Label valuePeopleCount;
    private Label labelMarriageCount;
    private Label valueMarriageCount;
    private Label valueFileSize;
    private Label labelFileSize;
    private Label labelTitle;
    private Label label1;
    private Label label2;
    private Label label3;
    private Label valueAverageLifespan;
    private Label label5;
    private Label valueEarliestBirthdate;
    private Label valueSourcesCount;
    private Label label10;
    private Label label11;
    private Label valuePlacesCount;
    private Label valueMediaCount;
    private Label label8;
    private Label label4;
    private Label valueMostRecentBirthdate;
    private Button NavToEarliest;
    private Button NavToMostRecent;
    private Label valueEarliestDate;
    private Label valueMostRecentDate;
    private Label label6;
    private Label valueCitationsCount;
    private Label valueSourceTemplateCount;
    private Label label7;
    private Label valueFactCount;
    private Label labelFileTitle;
    #endregion

    #region Constructor
    public FileStatisticsDialog()
    {
      InitializeComponent();

      picPeople.Image = GlobalResources.people_sm;
      picMarriage.Image = GlobalResources.marriage_sm;
      picFileSize.Image = GlobalResources.publish_saveChartReport;
      picGenerations.Image = GlobalResources.generations;
      picSurname.Image = GlobalResources.surnames;

      helpProvider.HelpNamespace = Utils.GetHelpFilePath();
    }
    #endregion
    /// <summary>
    /// F1 opens help whatever the base class returned, and the key is then reported as handled.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      bool rV = base.ProcessCmdKey(ref msg, keyData);
      if (keyData == Keys.F1)
      {
        buttonHelp_Click(null, null);
        rV = true;
      }
      return rV;
    }

    #region Public Properties
    /// <summary>
    /// ObjectBuilder injects a new presenter here; the setter gives the presenter its View so it
    /// can call back, and this must happen before Load, which uses _presenter.
    /// </summary>
    [CreateNew]
    public FileStatisticsDialogPresenter Presenter
    {
      set
      {
        _presenter = value;
        _presenter.View = this;
      }
    }

    public bool NavToPerson
    {
      get { return _navToPerson; }
    }

    public MyFamily.Shared.Interfaces.IPerson NavPerson
    {
      get { return _navPerson; }
    }
    #endregion

    #region IFileStatisticsDialog Members
    /// <summary>
    /// When called off the UI thread, BeginInvoke queues the update without waiting, so the labels
    /// may change after this method returns.
    /// </summary>
    void IFileStatisticsDialog.LoadFileStatistics()
    {
      if (InvokeRequired)
      {
        BeginInvoke(new LoadFileStatisticsCallback(DisplayFileStatistics));
      }
      else
      {
        DisplayFileStatistics();
      }
    }

    /// <summary>
    /// A value of -1 means the presenter has not computed that figure yet; for example PersonCount
    /// 12345 shows as "12,345" under an en-US culture, and AverageLifespan 71.84 shows as "71.8"
    /// with N1.
    /// </summary>
    private void DisplayFileStatistics()
    {
      if (_presenter.PersonCount != -1)
        valuePeopleCount.Text = _presenter.PersonCount.ToString("N0");
      else
        valuePeopleCount.Text = GlobalStrings.Loading;

      if (_presenter.GenerationCount != -1)
        valueGenerations.Text = _presenter.GenerationCount.ToString("N0");
      else
        valueGenerations.Text = GlobalStrings.Loading;

      if (_presenter.MarriageCount != -1)
        valueMarriageCount.Text = _presenter.MarriageCount.ToString("N0");
      else
        valueMarriageCount.Text = GlobalStrings.Loading;

      if (_presenter.SurnameCount != -1)
        valueSurnames.Text = _presenter.SurnameCount.ToString("N0");
      else
        valueSurnames.Text = GlobalStrings.Loading;

      if (_presenter.PlacesCount != -1)
        valuePlacesCount.Text = _presenter.PlacesCount.ToString("N0");
      else
        valuePlacesCount.Text = GlobalStrings.Loading;

      if (_presenter.MediaCount != -1)
        valueMediaCount.Text = _presenter.MediaCount.ToString("N0");
      else
        valueMediaCount.Text = GlobalStrings.Loading;

      if (_presenter.FactCount != -1)
        valueFactCount.Text = _presenter.FactCount.ToString("N0");
      else
        valueFactCount.Text = GlobalStrings.Loading;

      if (_presenter.SourcesCount != -1)
        valueSourcesCount.Text = _presenter.SourcesCount.ToString("N0");
      else
        valueSourcesCount.Text = GlobalStrings.Loading;

      if (_presenter.SourceTemplateCount != -1)
        valueSourceTemplateCount.Text = String.Format(GlobalStrings.StatsTemplatesUsed, _presenter.SourceTemplateCount.ToString("N0"));
      else
        valueSourceTemplateCount.Text = String.Format(GlobalStrings.StatsTemplatesUsed, GlobalStrings.Loading);

      if (_presenter.CitationsCount != -1)
        valueCitationsCount.Text = _presenter.CitationsCount.ToString("N0");
      else
        valueCitationsCount.Text = GlobalStrings.Loading;

      if (_presenter.AverageLifespan != -1)
        valueAverageLifespan.Text = _presenter.AverageLifespan.ToString("N1");
      else
        valueAverageLifespan.Text = GlobalStrings.Loading;

      if (_presenter.EarliestBirthdate != null)
      {
        _earliestPerson = _presenter.EarliestBirthdate;

        valueEarliestBirthdate.Text = _earliestPerson.Name.ToString();
        // A person without a birth date keeps the loading text until DoFinalize runs.
        valueEarliestDate.Text = _earliestPerson.Birth?.Date?.ToString() ?? GlobalStrings.Loading;
      }
      else
      {
        valueEarliestBirthdate.Text = GlobalStrings.Loading;
        valueEarliestDate.Text = GlobalStrings.Loading;
      }

      if (_presenter.MostRecentBirthdate != null)
      {
        _mostRecentPerson = _presenter.MostRecentBirthdate;

        valueMostRecentBirthdate.Text = _mostRecentPerson.Name.ToString();
        valueMostRecentDate.Text = _mostRecentPerson.Birth?.Date?.ToString() ?? GlobalStrings.Loading;
      }
      else
      {
        valueMostRecentBirthdate.Text = GlobalStrings.Loading;
        valueMostRecentDate.Text = GlobalStrings.Loading;
      }
    }

    /// <summary>
    /// Marshalled to the UI thread the same way as LoadFileStatistics.
    /// </summary>
    void IFileStatisticsDialog.FinalizeStatistics()
    {
      if (InvokeRequired)
      {
        BeginInvoke(new LoadFileStatisticsCallback(DoFinalize));
      }
      else
      {
        DoFinalize();
      }
    }

    private void DoFinalize()
    {
      // NaN passes the -1 test in DisplayFileStatistics and is shown as a formatted NaN, so it is
      // replaced here along with -1.
      if (_presenter.AverageLifespan == -1 || Double.IsNaN(_presenter.AverageLifespan))
      {
        valueAverageLifespan.Text = GlobalStrings.NoDataAvailable;
      }

      if (_presenter.EarliestBirthdate == null)
      {
        valueEarliestBirthdate.Text = GlobalStrings.NoDataAvailable;
        // The date label is cleared because the name label already carries the no-data text.
        valueEarliestDate.Text = "";
        NavToEarliest.Enabled = false;
      }
      else
        NavToEarliest.Enabled = true;

      if (_presenter.MostRecentBirthdate == null)
      {
        valueMostRecentBirthdate.Text = GlobalStrings.NoDataAvailable;
        valueMostRecentDate.Text = "";
        NavToMostRecent.Enabled = false;
      }
      else
        NavToMostRecent.Enabled = true;
    }

    void IFileStatisticsDialog.DisplayFtmFilename(string ftmFilename)
    {
    }

    /// <summary>
    /// Integer division truncates: a 1,535-byte file shows "1 KB", and a file under 1,024 bytes
    /// shows "0 KB".
    /// </summary>
    void IFileStatisticsDialog.DisplayFileInfo(FileInfo fi)
    {
      valueFileSize.Text = String.Format("{0:N0} KB", fi.Length / 1024);
    }
    #endregion

    #region Public methods
    public void FileStatInit(String fileName)
    {
      _filename = fileName;
    }
    #endregion

    #region UI Events
    /// <summary>
    /// Escape also runs this handler, because CancelButton is set to buttonOK in
    /// InitializeComponent.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
      _navToPerson = false;
      _presenter.Deactivating();
      DialogResult = DialogResult.OK;
      Close();
    }

    private void buttonHelp_Click(object sender, EventArgs e)
    {
      HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
    }

    /// <summary>
    /// There is no Close call here; the dialog closes because InitializeComponent gives this button
    /// DialogResult.OK, so the caller still gets OK and must check NavToPerson.
    /// </summary>
    private void NavToMostRecent_Click(object sender, EventArgs e)
    {
      _navPerson = _mostRecentPerson;
      _navToPerson = true;
      _presenter.Deactivating();
    }

    private void NavToEarliest_Click(object sender, EventArgs e)
    {
      _navPerson = _earliestPerson;
      _navToPerson = true;
      _presenter.Deactivating();
    }

    /// <summary>
    /// Activating starts loading the statistics for the name given to FileStatInit; an empty name
    /// is passed on when FileStatInit was never called.
    /// </summary>
    private void FileStatisticsDialog_Load(object sender, EventArgs e)
    {
      labelFileTitle.Text = Utils.FileNameWithoutExtension(_filename);
      _presenter.Activating(_filename);
    }
    #endregion

    #region Designer
    /// <summary>
    /// The dialog disposes the presenter it was given, so the presenter must not be reused after
    /// the form is disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (_presenter != null)
          _presenter.Dispose();
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Layout, text and per-control ShowHelp flags come from the form's resources; the form's help
    /// keyword and navigator set at the end are what buttonHelp_Click reads.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(FileStatisticsDialog));
      helpProvider = new HelpProvider();
      buttonOK = new Button();
      buttonHelp = new Button();
      labelTitle = new Label();
      label1 = new Label();
      label2 = new Label();
      label3 = new Label();
      valueAverageLifespan = new Label();
      label5 = new Label();
      valueEarliestBirthdate = new Label();
      valueSourcesCount = new Label();
      label10 = new Label();
      label11 = new Label();
      valuePlacesCount = new Label();
      valueMediaCount = new Label();
      label8 = new Label();
      valueSurnames = new Label();
      valueGenerations = new Label();
      valuePeopleCount = new Label();
      valueMarriageCount = new Label();
      valueFileSize = new Label();
      label4 = new Label();
      valueMostRecentBirthdate = new Label();
      NavToEarliest = new Button();
      NavToMostRecent = new Button();
      valueEarliestDate = new Label();
      valueMostRecentDate = new Label();
      label6 = new Label();
      valueCitationsCount = new Label();
      valueSourceTemplateCount = new Label();
      picSurname = new PictureBox();
      picGenerations = new PictureBox();
      labelGenerationCount = new Label();
      labelSurnameCount = new Label();
      picFileSize = new PictureBox();
      picMarriage = new PictureBox();
      picPeople = new PictureBox();
      labelPeopleCount = new Label();
      labelMarriageCount = new Label();
      labelFileSize = new Label();
      label7 = new Label();
      valueFactCount = new Label();
      labelFileTitle = new Label();
      ((ISupportInitialize)picSurname).BeginInit();
      ((ISupportInitialize)picGenerations).BeginInit();
      ((ISupportInitialize)picFileSize).BeginInit();
      ((ISupportInitialize)picMarriage).BeginInit();
      ((ISupportInitialize)picPeople).BeginInit();
      SuspendLayout();
      // 
      // buttonOK
      // 
      resources.ApplyResources(buttonOK, "buttonOK");
      buttonOK.DialogResult = DialogResult.OK;
      buttonOK.Name = "buttonOK";
      helpProvider.SetShowHelp(buttonOK, (bool)resources.GetObject("buttonOK.ShowHelp"));
      buttonOK.UseVisualStyleBackColor = true;
      buttonOK.Click += new EventHandler(buttonOK_Click);
      // 
      // buttonHelp
      // 
      resources.ApplyResources(buttonHelp, "buttonHelp");
      buttonHelp.Name = "buttonHelp";
      helpProvider.SetShowHelp(buttonHelp, (bool)resources.GetObject("buttonHelp.ShowHelp"));
      buttonHelp.UseVisualStyleBackColor = true;
      buttonHelp.Click += new EventHandler(buttonHelp_Click);
      // 
      // labelTitle
      // 
      resources.ApplyResources(labelTitle, "labelTitle");
      labelTitle.Name = "labelTitle";
      helpProvider.SetShowHelp(labelTitle, (bool)resources.GetObject("labelTitle.ShowHelp"));
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      helpProvider.SetShowHelp(label1, (bool)resources.GetObject("label1.ShowHelp"));
      // 
      // label2
      // 
      label2.BackColor = Color.Black;
      resources.ApplyResources(label2, "label2");
      label2.Name = "label2";
      helpProvider.SetShowHelp(label2, (bool)resources.GetObject("label2.ShowHelp"));
      // 
      // label3
      // 
      resources.ApplyResources(label3, "label3");
      label3.Name = "label3";
      helpProvider.SetShowHelp(label3, (bool)resources.GetObject("label3.ShowHelp"));
      // 
      // valueAverageLifespan
      // 
      valueAverageLifespan.AutoEllipsis = true;
      resources.ApplyResources(valueAverageLifespan, "valueAverageLifespan");
      valueAverageLifespan.Name = "valueAverageLifespan";
      helpProvider.SetShowHelp(valueAverageLifespan, (bool)resources.GetObject("valueAverageLifespan.ShowHelp"));
      // 
      // label5
      // 
      resources.ApplyResources(label5, "label5");
      label5.Name = "label5";
      helpProvider.SetShowHelp(label5, (bool)resources.GetObject("label5.ShowHelp"));
      // 
      // valueEarliestBirthdate
      // 
      valueEarliestBirthdate.AutoEllipsis = true;
      resources.ApplyResources(valueEarliestBirthdate, "valueEarliestBirthdate");
      valueEarliestBirthdate.Name = "valueEarliestBirthdate";
      helpProvider.SetShowHelp(valueEarliestBirthdate, (bool)resources.GetObject("valueEarliestBirthdate.ShowHelp"));
      // 
      // valueSourcesCount
      // 
      valueSourcesCount.AutoEllipsis = true;
      resources.ApplyResources(valueSourcesCount, "valueSourcesCount");
      valueSourcesCount.Name = "valueSourcesCount";
      helpProvider.SetShowHelp(valueSourcesCount, (bool)resources.GetObject("valueSourcesCount.ShowHelp"));
      // 
      // label10
      // 
      resources.ApplyResources(label10, "label10");
      label10.Name = "label10";
      helpProvider.SetShowHelp(label10, (bool)resources.GetObject("label10.ShowHelp"));
      // 
      // label11
      // 
      resources.ApplyResources(label11, "label11");
      label11.Name = "label11";
      helpProvider.SetShowHelp(label11, (bool)resources.GetObject("label11.ShowHelp"));
      // 
      // valuePlacesCount
      // 
      valuePlacesCount.AutoEllipsis = true;
      resources.ApplyResources(valuePlacesCount, "valuePlacesCount");
      valuePlacesCount.Name = "valuePlacesCount";
      helpProvider.SetShowHelp(valuePlacesCount, (bool)resources.GetObject("valuePlacesCount.ShowHelp"));
      // 
      // valueMediaCount
      // 
      valueMediaCount.AutoEllipsis = true;
      resources.ApplyResources(valueMediaCount, "valueMediaCount");
      valueMediaCount.Name = "valueMediaCount";
      helpProvider.SetShowHelp(valueMediaCount, (bool)resources.GetObject("valueMediaCount.ShowHelp"));
      // 
      // label8
      // 
      resources.ApplyResources(label8, "label8");
      label8.Name = "label8";
      helpProvider.SetShowHelp(label8, (bool)resources.GetObject("label8.ShowHelp"));
      // 
      // valueSurnames
      // 
      resources.ApplyResources(valueSurnames, "valueSurnames");
      valueSurnames.Name = "valueSurnames";
      helpProvider.SetShowHelp(valueSurnames, (bool)resources.GetObject("valueSurnames.ShowHelp"));
      // 
      // valueGenerations
      // 
      resources.ApplyResources(valueGenerations, "valueGenerations");
      valueGenerations.Name = "valueGenerations";
      helpProvider.SetShowHelp(valueGenerations, (bool)resources.GetObject("valueGenerations.ShowHelp"));
      // 
      // valuePeopleCount
      // 
      resources.ApplyResources(valuePeopleCount, "valuePeopleCount");
      valuePeopleCount.Name = "valuePeopleCount";
      helpProvider.SetShowHelp(valuePeopleCount, (bool)resources.GetObject("valuePeopleCount.ShowHelp"));
      // 
      // valueMarriageCount
      // 
      resources.ApplyResources(valueMarriageCount, "valueMarriageCount");
      valueMarriageCount.Name = "valueMarriageCount";
      helpProvider.SetShowHelp(valueMarriageCount, (bool)resources.GetObject("valueMarriageCount.ShowHelp"));
      // 
      // valueFileSize
      // 
      resources.ApplyResources(valueFileSize, "valueFileSize");
      valueFileSize.Name = "valueFileSize";
      helpProvider.SetShowHelp(valueFileSize, (bool)resources.GetObject("valueFileSize.ShowHelp"));
      // 
      // label4
      // 
      resources.ApplyResources(label4, "label4");
      label4.Name = "label4";
      helpProvider.SetShowHelp(label4, (bool)resources.GetObject("label4.ShowHelp"));
      // 
      // valueMostRecentBirthdate
      // 
      valueMostRecentBirthdate.AutoEllipsis = true;
      resources.ApplyResources(valueMostRecentBirthdate, "valueMostRecentBirthdate");
      valueMostRecentBirthdate.Name = "valueMostRecentBirthdate";
      helpProvider.SetShowHelp(valueMostRecentBirthdate, (bool)resources.GetObject("valueMostRecentBirthdate.ShowHelp"));
      // 
      // NavToEarliest
      // 
      resources.ApplyResources(NavToEarliest, "NavToEarliest");
      NavToEarliest.DialogResult = DialogResult.OK;
      NavToEarliest.Name = "NavToEarliest";
      helpProvider.SetShowHelp(NavToEarliest, (bool)resources.GetObject("NavToEarliest.ShowHelp"));
      NavToEarliest.UseVisualStyleBackColor = true;
      NavToEarliest.Click += new EventHandler(NavToEarliest_Click);
      // 
      // NavToMostRecent
      // 
      resources.ApplyResources(NavToMostRecent, "NavToMostRecent");
      NavToMostRecent.DialogResult = DialogResult.OK;
      NavToMostRecent.Name = "NavToMostRecent";
      helpProvider.SetShowHelp(NavToMostRecent, (bool)resources.GetObject("NavToMostRecent.ShowHelp"));
      NavToMostRecent.UseVisualStyleBackColor = true;
      NavToMostRecent.Click += new EventHandler(NavToMostRecent_Click);
      // 
      // valueEarliestDate
      // 
      valueEarliestDate.AutoEllipsis = true;
      resources.ApplyResources(valueEarliestDate, "valueEarliestDate");
      valueEarliestDate.Name = "valueEarliestDate";
      helpProvider.SetShowHelp(valueEarliestDate, (bool)resources.GetObject("valueEarliestDate.ShowHelp"));
      // 
      // valueMostRecentDate
      // 
      valueMostRecentDate.AutoEllipsis = true;
      resources.ApplyResources(valueMostRecentDate, "valueMostRecentDate");
      valueMostRecentDate.Name = "valueMostRecentDate";
      helpProvider.SetShowHelp(valueMostRecentDate, (bool)resources.GetObject("valueMostRecentDate.ShowHelp"));
      // 
      // label6
      // 
      resources.ApplyResources(label6, "label6");
      label6.Name = "label6";
      helpProvider.SetShowHelp(label6, (bool)resources.GetObject("label6.ShowHelp"));
      // 
      // valueCitationsCount
      // 
      valueCitationsCount.AutoEllipsis = true;
      resources.ApplyResources(valueCitationsCount, "valueCitationsCount");
      valueCitationsCount.Name = "valueCitationsCount";
      helpProvider.SetShowHelp(valueCitationsCount, (bool)resources.GetObject("valueCitationsCount.ShowHelp"));
      // 
      // valueSourceTemplateCount
      // 
      valueSourceTemplateCount.AutoEllipsis = true;
      resources.ApplyResources(valueSourceTemplateCount, "valueSourceTemplateCount");
      valueSourceTemplateCount.Name = "valueSourceTemplateCount";
      helpProvider.SetShowHelp(valueSourceTemplateCount, (bool)resources.GetObject("valueSourceTemplateCount.ShowHelp"));
      // 
      // picSurname
      // 
      resources.ApplyResources(picSurname, "picSurname");
      picSurname.Name = "picSurname";
      helpProvider.SetShowHelp(picSurname, (bool)resources.GetObject("picSurname.ShowHelp"));
      picSurname.TabStop = false;
      // 
      // picGenerations
      // 
      resources.ApplyResources(picGenerations, "picGenerations");
      picGenerations.Name = "picGenerations";
      helpProvider.SetShowHelp(picGenerations, (bool)resources.GetObject("picGenerations.ShowHelp"));
      picGenerations.TabStop = false;
      // 
      // labelGenerationCount
      // 
      resources.ApplyResources(labelGenerationCount, "labelGenerationCount");
      labelGenerationCount.Name = "labelGenerationCount";
      helpProvider.SetShowHelp(labelGenerationCount, (bool)resources.GetObject("labelGenerationCount.ShowHelp"));
      // 
      // labelSurnameCount
      // 
      resources.ApplyResources(labelSurnameCount, "labelSurnameCount");
      labelSurnameCount.Name = "labelSurnameCount";
      helpProvider.SetShowHelp(labelSurnameCount, (bool)resources.GetObject("labelSurnameCount.ShowHelp"));
      // 
      // picFileSize
      // 
      resources.ApplyResources(picFileSize, "picFileSize");
      picFileSize.Name = "picFileSize";
      helpProvider.SetShowHelp(picFileSize, (bool)resources.GetObject("picFileSize.ShowHelp"));
      picFileSize.TabStop = false;
      // 
      // picMarriage
      // 
      resources.ApplyResources(picMarriage, "picMarriage");
      picMarriage.Name = "picMarriage";
      helpProvider.SetShowHelp(picMarriage, (bool)resources.GetObject("picMarriage.ShowHelp"));
      picMarriage.TabStop = false;
      // 
      // picPeople
      // 
      resources.ApplyResources(picPeople, "picPeople");
      picPeople.Name = "picPeople";
      helpProvider.SetShowHelp(picPeople, (bool)resources.GetObject("picPeople.ShowHelp"));
      picPeople.TabStop = false;
      // 
      // labelPeopleCount
      // 
      resources.ApplyResources(labelPeopleCount, "labelPeopleCount");
      labelPeopleCount.Name = "labelPeopleCount";
      helpProvider.SetShowHelp(labelPeopleCount, (bool)resources.GetObject("labelPeopleCount.ShowHelp"));
      // 
      // labelMarriageCount
      // 
      resources.ApplyResources(labelMarriageCount, "labelMarriageCount");
      labelMarriageCount.Name = "labelMarriageCount";
      helpProvider.SetShowHelp(labelMarriageCount, (bool)resources.GetObject("labelMarriageCount.ShowHelp"));
      // 
      // labelFileSize
      // 
      resources.ApplyResources(labelFileSize, "labelFileSize");
      labelFileSize.Name = "labelFileSize";
      helpProvider.SetShowHelp(labelFileSize, (bool)resources.GetObject("labelFileSize.ShowHelp"));
      // 
      // label7
      // 
      resources.ApplyResources(label7, "label7");
      label7.Name = "label7";
      helpProvider.SetShowHelp(label7, (bool)resources.GetObject("label7.ShowHelp"));
      // 
      // valueFactCount
      // 
      valueFactCount.AutoEllipsis = true;
      resources.ApplyResources(valueFactCount, "valueFactCount");
      valueFactCount.Name = "valueFactCount";
      helpProvider.SetShowHelp(valueFactCount, (bool)resources.GetObject("valueFactCount.ShowHelp"));
      // 
      // labelFileTitle
      // 
      labelFileTitle.AutoEllipsis = true;
      resources.ApplyResources(labelFileTitle, "labelFileTitle");
      labelFileTitle.Name = "labelFileTitle";
      helpProvider.SetShowHelp(labelFileTitle, (bool)resources.GetObject("labelFileTitle.ShowHelp"));
      // 
      // FileStatisticsDialog
      // 
      AcceptButton = buttonOK;
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      CancelButton = buttonOK;
      Controls.Add(labelFileTitle);
      Controls.Add(valueMostRecentDate);
      Controls.Add(valueEarliestDate);
      Controls.Add(NavToMostRecent);
      Controls.Add(NavToEarliest);
      Controls.Add(label4);
      Controls.Add(valueMostRecentBirthdate);
      Controls.Add(valueMediaCount);
      Controls.Add(label8);
      Controls.Add(label3);
      Controls.Add(valueAverageLifespan);
      Controls.Add(label5);
      Controls.Add(valueEarliestBirthdate);
      Controls.Add(valueCitationsCount);
      Controls.Add(valueSourceTemplateCount);
      Controls.Add(valueSourcesCount);
      Controls.Add(label10);
      Controls.Add(label6);
      Controls.Add(label11);
      Controls.Add(valuePlacesCount);
      Controls.Add(label2);
      Controls.Add(label1);
      Controls.Add(labelTitle);
      Controls.Add(picFileSize);
      Controls.Add(picMarriage);
      Controls.Add(picPeople);
      Controls.Add(labelPeopleCount);
      Controls.Add(valuePeopleCount);
      Controls.Add(labelMarriageCount);
      Controls.Add(valueMarriageCount);
      Controls.Add(valueFileSize);
      Controls.Add(labelFileSize);
      Controls.Add(picSurname);
      Controls.Add(picGenerations);
      Controls.Add(valueSurnames);
      Controls.Add(labelGenerationCount);
      Controls.Add(labelSurnameCount);
      Controls.Add(valueGenerations);
      Controls.Add(buttonOK);
      Controls.Add(buttonHelp);
      Controls.Add(label7);
      Controls.Add(valueFactCount);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
      helpProvider.SetHelpNavigator(this, (HelpNavigator)resources.GetObject("$this.HelpNavigator"));
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "FileStatisticsDialog";
      helpProvider.SetShowHelp(this, (bool)resources.GetObject("$this.ShowHelp"));
      ShowIcon = false;
      ShowInTaskbar = false;
      Load += new EventHandler(FileStatisticsDialog_Load);
      ((ISupportInitialize)picSurname).EndInit();
      ((ISupportInitialize)picGenerations).EndInit();
      ((ISupportInitialize)picFileSize).EndInit();
      ((ISupportInitialize)picMarriage).EndInit();
      ((ISupportInitialize)picPeople).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
    #endregion
  }
}
