/*
 * Builds the modal dialog for adding one person: a name box with surname fast-fill and
 * auto-appended surname, a sex selector, and a button that swaps in an existing person found
 * through a search dialog. Initialize must run before the form loads, because OnLoad and the text
 * handlers read the role it stores. Typed text is parsed into the shared PersonData on validation,
 * and parse problems are raised through NameParseFailure. Once a person is attached, the
 * _attaching flag turns off all name-editing handlers. A work item subscription closes the dialog
 * when the database closes, and a first-run timer shows a one-time guidance tooltip.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using FTM.Shared.Controls;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using FTM.Shared;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using FTM.Shared.Controls.WinFormsHelpers;
using Timer=System.Windows.Forms.Timer;

namespace FTM.UI.Common
{
    [ToolboxItem(false)]
    public class AddPersonDialog : Form
    {
        /// <summary>
        /// One name parser is shared by every dialog instance and used in textBoxName_Validating.
        /// </summary>
        static MyFamily.Shared.NameAuthority s_nauth = new MyFamily.Shared.NameAuthority();
        HiddenMenuManager _hiddenMenu;
        string _role;
        IPerson _selectedPerson;
        /// <summary>
        /// Re-entrancy guard, because assigning textBoxName.Text inside textBoxName_TextChanged
        /// raises TextChanged again.
        /// </summary>
        bool _updateUI;
        /// <summary>
        /// True once the suggested surname has been appended; it is cleared again only when the box
        /// is emptied.
        /// </summary>
        bool _lastNameDisplayed;
        AutoCompleteStringCollection _data;
        List<string> _surnameList;
        private string _suggestedSurname;
        /// <summary>
        /// Prefix the cached _data suggestions were built from; a longer prefix that still starts
        /// with it reuses the cache.
        /// </summary>
        private string _autoCompleteStart;
        private bool _firstTimeToolTipActive;
        private WorkItem _workItem;
        /// <summary>
        /// Counts 500 ms timer ticks, so 10 ticks is about 5 seconds, the same as the first-run
        /// tooltip's duration.
        /// </summary>
        int tickCounter = 0;
        /// <summary>
        /// Set by SetAttachPerson and never cleared, so every later name-editing handler does
        /// nothing.
        /// </summary>
        bool _attaching = false;

        private IContainer components;
        public CaptionPanel _Panel3DInlineEditPanel;
        public FastFillTextBox textBoxName;
        private Button buttonOK;
        private Button buttonCancel;
        public ComboBox comboBoxSex;
        private Button buttonSelectPerson;
        private Label labelLifespan;
        private ToolTip toolTip2;
        private Button btnHelp;

        /// <summary>
        /// Raised after a name only partly parses; the partial name is already stored in
        /// PersonData.Name.
        /// </summary>
        public event EventHandler<EventArgs<NameParseError>> NameParseFailure;

        /// <summary>
        /// Designer constructor: with no work item there is no database-closing subscription and no
        /// first-run timer.
        /// </summary>
        public AddPersonDialog()
        {
            InitializeComponent();

            // OnDispose runs when components is disposed, which removes the work item event
            // subscription.
            components.Add(new DisposerComponent(OnDispose));

            _hiddenMenu = new HiddenMenuManager(this);
            HideHelpButton();
        }

        void OnDispose(bool disposing)
        {
            UnSubscribeWorkItemEvents();
        }

        private void HideHelpButton()
        {
            btnHelp.Visible = false;
        }

        public IPerson AttachPerson {get; set;}

        /// <summary>
        /// Result of the dialog: Sex is bound to comboBoxSex in OnLoad, and Name is filled in by
        /// textBoxName_Validating.
        /// </summary>
        private PersonData _pData = new PersonData();
    
        Timer t = new Timer();

        private  void t_Tick(object sender, EventArgs e)
        {
            tickCounter++;
            // Once the guidance bit is set at tick 10, FirstTime returns false and later ticks do
            // nothing.
            if (FirstTime())
            {
                if (!_firstTimeToolTipActive)
                {
                    _firstTimeToolTipActive = true;
                    var topTip = new ToolTip() { ShowAlways = true };
                    topTip.Show(GlobalStrings.AddPersonTooltipText, buttonSelectPerson, 5000);
                }

                if (tickCounter == 10)
                {
                    _firstTimeToolTipActive = false;
                    // Sets bit 1 so that later dialogs neither start the timer nor show the
                    // guidance tooltip again.
                    Settings.Default.GuidanceSettingShown |= 1L;
                    t.Stop();
                }
            }
        }

        public PersonData PersonData
        {
            get
            {
                return _pData;
            }
        }

        public AddPersonDialog(WorkItem workItem)
        {
            // Assigned before InitializeComponent so that the setter subscribes to
            // FtmDatabaseClosing straight away.
            WorkItem = workItem;
            InitializeComponent();
            components.Add(new DisposerComponent(OnDispose));
            _hiddenMenu = new HiddenMenuManager(this);
            toolTip2.SetToolTip(buttonSelectPerson, GlobalStrings.AddPersonTooltipText);

            if (FirstTime())
            {
                t.Interval = 500;
                t.Tick += t_Tick;
                t.Start();
            }
            HideHelpButton();
        }
        public WorkItem WorkItem
        {
            private get { return _workItem; }
            set
            {
                // Subscriptions move only when the work item really changes, so setting the same
                // value twice adds no duplicate.
                if (_workItem != value)
                {
                    UnSubscribeWorkItemEvents();
                    _workItem = value;
                    SubscribeWorkItemEvents();
                }
            }
        }

        private void SubscribeWorkItemEvents()
        {
            if (WorkItem != null)
            {
                // Delivered on the UI thread, so OnFtmDatabaseClosing can call Close directly.
                WorkItem.EventTopics["FtmDatabaseClosing"].AddSubscription(this,
                    "OnFtmDatabaseClosing", WorkItem, ThreadOption.UserInterface);
            }
        }

        private void UnSubscribeWorkItemEvents()
        {
            if (WorkItem != null)
            {
                WorkItem.EventTopics["FtmDatabaseClosing"].RemoveSubscription(this, 
                    "OnFtmDatabaseClosing");
            }
        }

        public void OnFtmDatabaseClosing(object sender, EventArgs e)
        {
            Close();
        }

        private void OnNameParseError(NameParseError error)
        {
            if (NameParseFailure != null)
                NameParseFailure(this, new EventArgs<NameParseError>(error));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!DesignMode)
            {
                // Title combines the kinship role with the selected person's name, compressed to
                // fit the form's width.
                if (!_role.Equals("") && _selectedPerson!=null)
                {
                    Text = String.Format(GlobalStrings.AddCompound,
                        _role.ToKinship().ToProper(), 
                        _selectedPerson.Name.ToString( new CompressedPersonNameFormatInfo(Font, Width - 162)));
                }

                if (_role.Equals(""))
                {
                    buttonSelectPerson.Visible = false;
                    // Widens the box over the hidden button and the gap between them; e.g. box at
                    // X 10 with width 200 and button at X 215 with width 30 gives 200 + 30 + 5 =
                    // 235.
                    textBoxName.Width += buttonSelectPerson.Width + (buttonSelectPerson.Location.X - textBoxName.Location.X - textBoxName.Width);
                    t.Stop();
                }

                BindingSource dataSourceBinding = new BindingSource();
                dataSourceBinding.DataSource = _pData;

                // Lists every Sex value and binds the selection two-way to PersonData.Sex, which
                // Initialize preset from the role.
                comboBoxSex.DataSource = Enum.GetValues(typeof(Sex));
                comboBoxSex.DataBindings.Add("SelectedItem", dataSourceBinding, "Sex", true);

                textBoxName.ReadyForFastFill += textBoxName_ReadyForFastFill;
            }
        }

        private bool FirstTime()
        {
            // First time means bit 1 of the persisted guidance setting is not yet set.
            return !Settings.Default.GuidanceSettingShown.ContainsBitmapValue(1L);
        }

        public void Initialize(Task<List<string>> surnames, string role, IPerson selectedPerson, string suggestedSurname)
        {
            _pData.Sex = KinshipRole.GetSex(role);
            _role = role;
            _selectedPerson = selectedPerson;
            _suggestedSurname = suggestedSurname;
            // The surname list arrives asynchronously; until the task completes, fast-fill finds
            // no matches.
            surnames.ContinueWith(x => _surnameList = x.Result);
        }

        void textBoxName_ReadyForFastFill(object sender, EventArgs<FastFillInfo> e)
        {
            if (!_attaching)
            {
                // Fast-fill is skipped for role "C", where textBoxName_TextChanged appends a
                // surname instead.
                if (Settings.Default.DisplayFastFieldsForNames && !_role.Equals("C"))
                {
                    // Suggestions are built when none exist, no prefix was recorded, or the prefix
                    // no longer extends the recorded one. Otherwise the existing set is reused.
                    if (_data == null || _data.Count == 0 || string.IsNullOrEmpty(_autoCompleteStart)
                        || !e.Data.FillPart.StartsWith(_autoCompleteStart, StringComparison.OrdinalIgnoreCase))
                    {
                        // E.g. a recorded "Smi" followed by "Smit" reuses the set, while "Jo"
                        // clears it and rebuilds from the surname list.
                        _autoCompleteStart = e.Data.FillPart;
                        _data = new AutoCompleteStringCollection();
                        GetFastFillSurnames(e.Data, ref _data);
                    }

                    // An empty result keeps the previous custom source rather than assigning an
                    // empty list.
                    if (_data.Count > 0)
                    {
                        textBoxName.AutoCompleteCustomSource = _data;
                    }
                }
            }
        }

        void GetFastFillSurnames(FastFillInfo info, ref AutoCompleteStringCollection data)
        {
            // A local copy is needed because a ref parameter cannot be captured by the lambda.
            var myData = data;
            // FindAll is used for its side effect: each non-null surname that starts with the
            // typed part, ignoring case, adds a suggestion.
            _surnameList?.FindAll(s => {
                if (s != null && s.StartsWith(info.FillPart, StringComparison.OrdinalIgnoreCase))
                {
                    myData.Add(info.CreateFillSuggestion(s));
                    return true;
                }
                return false;
            });
        }

        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            // OK stays disabled until the box holds something other than whitespace.
            buttonOK.Enabled = textBoxName.Text.Trim().Length > 0;
            if (!_attaching)
            {
                if (KinshipRole.Match(_role, "C") || KinshipRole.Match(_role, "P"))
                {
                    int position = textBoxName.SelectionStart;
                    if (position == 0 && textBoxName.Text.Length == 0)
                    {
                        _lastNameDisplayed = false;
                    }

                    // For child or parent roles, the suggested surname is appended once after the
                    // first keystroke.
                    if (!_lastNameDisplayed && !_updateUI && Settings.Default.DisplayFastFieldsForNames)
                    {
                        _updateUI = true;

                        if (textBoxName.Text.Length > 0 && !_lastNameDisplayed)
                        {
                            // E.g. typing "J" with suggested surname "Smith" gives "J Smith", and
                            // the caret returns to position 1 so typing continues.
                            textBoxName.Select(0, position);
                            if (!string.IsNullOrEmpty(_suggestedSurname))
                            {
                                textBoxName.Text = textBoxName.SelectedText + " " + _suggestedSurname;
                            }
                            textBoxName.Select(position, 0);
                            _lastNameDisplayed = true;
                        }
                        _updateUI = false;
                    }
                }
            }
        }

        private void textBoxName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_attaching)
            {
                TextBox textBox = sender as TextBox;
                // Blank text cancels validation, which keeps focus in the box; Cancel has
                // CausesValidation off so it still closes.
                if (string.IsNullOrEmpty(textBox.Text.Trim()))
                {
                    e.Cancel = true;
                    return;
                }
                try
                {
                    _pData.Name = s_nauth.ParseName(textBox.Text);
                }
                catch (NameParseException ex)
                {
                    _pData.Name = ex.Error.ParsedName;
                    OnNameParseError(ex.Error);
                }
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The search dialog is created as a child of the currently active work item and runs
            // modally through controller.Run.
            WorkItem selectPersonWorkItem = (WorkItem.Services.Get<IWorkItemActivationService>(true) as WorkItemActivationService).ActiveWorkItem;
            var controller = selectPersonWorkItem.WorkItems.AddNew<ControlledWorkItem<FindPersonDialogController>>();

            // Search text precedence: the attached person, then the typed name as parsed on
            // validation, then the suggested surname.
            if (AttachPerson != null)
            {
                controller.Controller.FindText = AttachPerson.Name.ToString("LFM");
            }
            else if (!string.IsNullOrEmpty(textBoxName.Text.Trim()))
            {
                controller.Controller.FindText = _pData.Name.ToString("LFM");
            }
            else
            {
                controller.Controller.FindText = _suggestedSurname;
            }

            controller.Controller.Person = _selectedPerson;
            controller.Run();
            // Nothing changes if the search ends without a chosen person.
            if (controller.Controller.Person != null) SetAttachPerson(controller.Controller.Person);
        }

        private void SetAttachPerson(IPerson person)
        {
            // Set first, so that the Text assignment below does not trigger surname appending,
            // fast-fill or parsing.
            _attaching = true;

            textBoxName.Text = person.Name.ToString();
            textBoxName.Enabled = false;
            comboBoxSex.Visible = false;
            labelLifespan.Visible = true;
            labelLifespan.Text = person.ToString("ls");
            AttachPerson = person;
        }

        private void toolTip2_Popup(object sender, PopupEventArgs e)
        {
            // Holds back the ordinary tooltip while the first-run tooltip on the same button is
            // shown.
            if (_firstTimeToolTipActive)
            {
                e.Cancel = true;
            }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Any failure to open help is ignored; the button is hidden in both constructors.
            try
            {
                HelpUtility.ShowHelp(FTM.Shared.Utils.GetHelpFilePath(), HelpNavigator.Topic, "y_popups/popup__pedigree_navigation_bar_add.htm");
            }
            catch (Exception)
            {
               
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_hiddenMenu != null) _hiddenMenu.Cleanup();
                if (components != null) components.Dispose();

                // The timer is not in components, so it is stopped and disposed here separately.
                if (t != null)
                {
                    t.Stop();
                    t.Dispose();
                    t = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: OK and Cancel set DialogResult, and AutoValidate lets focus leave the
        /// name box even when validation fails.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddPersonDialog));
            toolTip2 = new ToolTip(components);
            buttonOK = new Button();
            buttonCancel = new Button();
            _Panel3DInlineEditPanel = new CaptionPanel();
            btnHelp = new Button();
            comboBoxSex = new ComboBox();
            labelLifespan = new Label();
            buttonSelectPerson = new Button();
            textBoxName = new FastFillTextBox(components);
            _Panel3DInlineEditPanel.SuspendLayout();
            SuspendLayout();
            // 
            // toolTip2
            // 
            toolTip2.Popup += toolTip2_Popup;
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Name = "buttonOK";
            buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.CausesValidation = false;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // _Panel3DInlineEditPanel
            // 
            _Panel3DInlineEditPanel.AccessibleRole = AccessibleRole.Dialog;
            _Panel3DInlineEditPanel.AnimationEnabled = true;
            _Panel3DInlineEditPanel.AnimationHeightStep = 30;
            _Panel3DInlineEditPanel.AnimationInterval = 10;
            _Panel3DInlineEditPanel.BackColor = SystemColors.Control;
            _Panel3DInlineEditPanel.BorderColor = Color.FromArgb(158, 178, 201);
            _Panel3DInlineEditPanel.BorderRoundedBottom = false;
            _Panel3DInlineEditPanel.BorderRoundedTop = false;
            _Panel3DInlineEditPanel.CaptionFont = null;
            _Panel3DInlineEditPanel.CaptionForeColor = Color.FromArgb(32, 64, 96);
            _Panel3DInlineEditPanel.CaptionGradientBegin = Color.FromArgb(158, 178, 201);
            _Panel3DInlineEditPanel.CaptionGradientEnd = Color.FromArgb(96, 116, 160);
            _Panel3DInlineEditPanel.CaptionGradientPaint = false;
            _Panel3DInlineEditPanel.CaptionHeight = 27;
            resources.ApplyResources(_Panel3DInlineEditPanel, "_Panel3DInlineEditPanel");
            _Panel3DInlineEditPanel.CaptionTextWidth = -1;
            _Panel3DInlineEditPanel.CaptionVisible = false;
            _Panel3DInlineEditPanel.Controls.Add(btnHelp);
            _Panel3DInlineEditPanel.Controls.Add(comboBoxSex);
            _Panel3DInlineEditPanel.Controls.Add(labelLifespan);
            _Panel3DInlineEditPanel.Controls.Add(buttonSelectPerson);
            _Panel3DInlineEditPanel.Controls.Add(buttonCancel);
            _Panel3DInlineEditPanel.Controls.Add(buttonOK);
            _Panel3DInlineEditPanel.Controls.Add(textBoxName);
            _Panel3DInlineEditPanel.Cursor = Cursors.Hand;
            _Panel3DInlineEditPanel.Exapandable = false;
            _Panel3DInlineEditPanel.ExpanderShiftX = -10;
            _Panel3DInlineEditPanel.ExpanderShiftY = 4;
            _Panel3DInlineEditPanel.ExpanderVisibility = false;
            _Panel3DInlineEditPanel.FixResize = false;
            _Panel3DInlineEditPanel.IsExpanded = true;
            _Panel3DInlineEditPanel.Name = "_Panel3DInlineEditPanel";
            _Panel3DInlineEditPanel.PanelGradientPaint = false;
            // 
            // btnHelp
            // 
            resources.ApplyResources(btnHelp, "btnHelp");
            btnHelp.Name = "btnHelp";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // comboBoxSex
            // 
            comboBoxSex.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxSex.DropDownWidth = 75;
            comboBoxSex.FormattingEnabled = true;
            resources.ApplyResources(comboBoxSex, "comboBoxSex");
            comboBoxSex.Name = "comboBoxSex";
            // 
            // labelLifespan
            // 
            resources.ApplyResources(labelLifespan, "labelLifespan");
            labelLifespan.Name = "labelLifespan";
            // 
            // buttonSelectPerson
            // 
            resources.ApplyResources(buttonSelectPerson, "buttonSelectPerson");
            buttonSelectPerson.Name = "buttonSelectPerson";
            buttonSelectPerson.UseVisualStyleBackColor = true;
            buttonSelectPerson.Click += button1_Click;
            // 
            // textBoxName
            // 
            resources.ApplyResources(textBoxName, "textBoxName");
            textBoxName.AutoCompleteMode = AutoCompleteMode.Append;
            textBoxName.AutoCompleteSource = AutoCompleteSource.CustomSource;
            textBoxName.FastFillLetterMinimum = 4;
            textBoxName.FastFillMode = default(FastFillMode);
            textBoxName.LeaveOnEnter = false;
            textBoxName.ReplaceNewLineWithSpaceOnPaste = true;
            textBoxName.Name = "textBoxName";
            textBoxName.ResetTextOnEscape = false;
            textBoxName.TextChanged += textBoxName_TextChanged;
            textBoxName.Validating += textBoxName_Validating;
            // 
            // AddPersonDialog
            // 
            AcceptButton = buttonOK;
            AccessibleRole = AccessibleRole.Dialog;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            AutoValidate = AutoValidate.EnableAllowFocusChange;
            CancelButton = buttonCancel;
            Controls.Add(_Panel3DInlineEditPanel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddPersonDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            _Panel3DInlineEditPanel.ResumeLayout(false);
            _Panel3DInlineEditPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
