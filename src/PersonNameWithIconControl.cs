/*
 * Hosts a text box for a person's full name beside an icon button that opens a name-editing dialog
 * and shows parse problems. When the user presses Enter or the control is validated,
 * TextChangedHandler compares the text with the last accepted value. If they differ, it reparses
 * through a NameAuthority whose ParseFailure handler records errors in _parseError, then either
 * publishes through OnNameChanged or routes the error to HandleParseError. HandleParseError
 * applies the user's settings for quoted text and titles: auto-fix turns them into new facts on
 * the current person, auto-allow publishes the name as-is, and warn opens the dialog. The icon
 * image, tooltip and text box width all follow the shared error fields, so ResetValues must run
 * before each parse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using FTM.Shared;
using FTM.Shared.Controls;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using MyFamily.Shared.DataChecker;
using FTM.Data;
using FTM.Data.Commands.Fact;
using FTM.Data.Commands.CommandCreators;
using FTM.UI.PersonNameEditing;

namespace FTM.UI.Common
{
    /// <summary>
    /// Composite UI smart part; the icon is normally hidden and the text box spans the full width
    /// until the box gains focus or an error must be shown.
    /// </summary>
    [ToolboxItem(false)]
    [SmartPart]
    public class PersonNameWithIconControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components = null;

        private FastFillTextBox textBox;
        private System.Windows.Forms.Button btnIcon;
        private System.Windows.Forms.ToolTip tip;
        /// <summary>
        /// Fact text per fact type, split out of a name by auto-fix or by the dialog; it is the
        /// only record of dialog fixes when no person is set.
        /// </summary>
        private Dictionary<FactTypeID, string> _fixesToMake = null;
        /// <summary>
        /// True once CreateAutoFixes has added at least one fact for the current parse; ResetValues
        /// clears it.
        /// </summary>
        private bool _autoFixesCreated = false;
        private IFact _lastFactCreated = null;
        private IPersonName _origName = null;
        private IPersonName _name = null;
        /// <summary>
        /// Text of the last accepted name; TextChangedHandler only reparses when the box differs
        /// from it, and a failed parse restores it.
        /// </summary>
        private string _origValue = null;
        private NameAuthority _auth = null;
        private bool _alwaysShowIcon = false;
        private bool _allowEmptyName = false;
        private bool _shiftFocus = true;
        /// <summary>
        /// Set only for an empty name while empty names are disallowed; it blocks publishing and
        /// makes TextChangedHandler put the previous text back.
        /// </summary>
        private bool _parseFailed = false;
        /// <summary>
        /// Recorded by ParseFailureHandler when non-critical warnings are enabled or the parse
        /// failed; drives the icon, tooltip and HandleParseError.
        /// </summary>
        private NameParseError _parseError = null;
        private IPerson _person = null;
        private ImprobableName? _improbableName = null;
        private string _improbableDesc = null;
        /// <summary>
        /// Lets Control_Validated skip reparsing once the hosting parent has gone.
        /// </summary>
        private bool _parentDisposed = false;
        private bool _autoShowErrorDialog = false;
        private bool _publishNameChangedOnError = true;
        /// <summary>
        /// Records that OnNameChanged withheld NameChanged because of an error, so choosing Ignore
        /// in the dialog can raise it later.
        /// </summary>
        private bool _nameHasChanged = false;
        /// <summary>
        /// Set only while the Warn path has the dialog open, so Cancel counts as Ignore;
        /// OpenNameInputDialog clears it on exit.
        /// </summary>
        private bool _treatCancelDialogResultAsIgnore = false;
        /// <summary>
        /// True while the text box is narrowed to make room for the icon, so DisplayIcon and
        /// HideIcon change the width only once each.
        /// </summary>
        private bool _wideText = false;

        #region properties & delegates

        /// <summary>
        /// Published through the event broker to the work item; raised with null arguments from the
        /// Ctrl+S keyboard shortcut.
        /// </summary>
        [EventPublication("CreateNameSource", PublicationScope.WorkItem)]
        public event System.EventHandler<System.EventArgs> CreateNameSource;

        [EventPublication("LinkToNameSource", PublicationScope.WorkItem)]
        public event System.EventHandler<System.EventArgs> LinkToNameSource;

        [EventPublication("PersonFactAdded", PublicationScope.WorkItem)]
        public event System.EventHandler<FTM.Shared.EventArgs<IFact>> PersonFactAdded;

        /// <summary>
        /// Raised with null arguments after a new name is accepted, unless
        /// PublishNameChangedOnError holds it back while an error stands.
        /// </summary>
        public event System.EventHandler NameChanged;

        /// <summary>
        /// Raised when a reparse finds both the box and the last accepted value empty.
        /// </summary>
        public event System.EventHandler NameIsEmpty;

        /// <summary>
        /// When true, HandleParseError skips its Warn branch, so a warned error falls through to
        /// the empty-name check or is published by TextChangedHandler.
        /// </summary>
        public bool IgnorePromptMeSettings { get; set; }

        public bool AutoFixesCreated
        {
            get { return _autoFixesCreated; }
        }

        public IFact LastFactCreated
        {
            get { return _lastFactCreated; }
        }

        public Dictionary<FactTypeID, string> FixesToMake 
        { 
            get { return _fixesToMake; } 
        }

        private bool ShowNonCritcalErrors
        {
            get
            {
                return FTM.Shared.Settings.Default.DisplayNonCriticalWarnings;
            }
        }

        private bool ShowImprobableErrors
        {
            get
            {
                return FTM.Shared.Settings.Default.DisplayImprobableDataWarnings;
            }
        }

        /// <summary>
        /// Setting false calls HideIcon, which leaves the icon visible while a parse error or
        /// improbable-name error is recorded.
        /// </summary>
        public bool AlwaysShowIcon
        {
            get { return _alwaysShowIcon; }
            set
            {
                _alwaysShowIcon = value;
                if (value)
                {
                    DisplayIcon();
                }
                else
                {
                    HideIcon(false);
                }
            }
        }

        /// <summary>
        /// Mirrored into LeaveOnEnter; when true, the Enter handling in the KeyPress and KeyUp
        /// handlers is skipped.
        /// </summary>
        public bool AllowEmptyName
        {
            get { return _allowEmptyName; }
            set
            {
                _allowEmptyName = value;
                textBox.LeaveOnEnter = value;
            }
        }

        public bool AutoShowErrorDialog
        {
            get { return _autoShowErrorDialog; }
            set { _autoShowErrorDialog = value; }
        }

        /// <summary>
        /// When false, OnNameChanged withholds NameChanged while _parseError is set and may open
        /// the dialog instead.
        /// </summary>
        public bool PublishNameChangedOnError
        {
            get { return _publishNameChangedOnError; }
            set { _publishNameChangedOnError = value; }
        }

        public static bool IsSourceIDCopied { get; set; }

        public NameParseError ParseError
        {
            get { return _parseError; }
        }

        public IPerson Person
        {
            set { _person = value; }
        }

        /// <summary>
        /// Replaces the text and the baseline without touching _name or the error state.
        /// </summary>
        public string PersonNameString
        {
            get { return textBox.Text; }
            set 
            {
                // Do not call Reset here
                textBox.ResetText(value);
                _origValue = value;
            }
        }

        /// <summary>
        /// Sets the current and original name plus the baseline text, so the next
        /// TextChangedHandler sees no change and does not reparse.
        /// </summary>
        public IPersonName PersonName
        {
            get
            {
                return _name;
            }

            set
            {
                _origName = _name = value;
                _origValue = value != null ? value.ToString() : string.Empty;
                textBox.ResetText(_origValue);
            }
        }

        public FastFillTextBox FastFillBox
        {
            get { return this.textBox; }
        }

        public bool ParentDisposed
        {
            set { _parentDisposed = value; }
        }

        public  int TextFieldHeight
        {
            get { return this.textBox.Height; }
        }

        #endregion

        #region constructors, initializers and dispose

        public PersonNameWithIconControl()
        {
            // This call is required by the Windows.Forms Form Designer.
            InitializeComponent();
            textBox.LeaveOnEnter = false;
            // Forcing is needed because _wideText starts false and HideIcon would otherwise return
            // early, leaving the designer width in place.
            HideIcon(true);
            _auth = new NameAuthority();
            // Parse errors reach this control only through this event, which fills _parseError
            // during _auth.ParseName.
            _auth.ParseFailure += new EventHandler<NameParseEventArgs>(this.ParseFailureHandler);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
  
                // Clearing the name and text before the container disposes its components drops
                // the held name and resets the baseline.
                PersonName = null;
                PersonNameString = string.Empty;
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion
 
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PersonNameWithIconControl));
            this.btnIcon = new System.Windows.Forms.Button();
            this.tip = new System.Windows.Forms.ToolTip(this.components);
            this.textBox = new FastFillTextBox(this.components);
            this.textBox.ReplaceNewLineWithSpaceOnPaste = true;
            this.SuspendLayout();
            // 
            // btnIcon
            // 
            resources.ApplyResources(this.btnIcon, "btnIcon");
            this.btnIcon.BackColor = System.Drawing.SystemColors.Window;
            this.btnIcon.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnIcon.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnIcon.ForeColor = System.Drawing.SystemColors.GrayText;
            this.btnIcon.Name = "btnIcon";
            this.btnIcon.TabStop = false;
            this.btnIcon.Tag = "";
            this.btnIcon.UseVisualStyleBackColor = false;
            this.btnIcon.Click += new System.EventHandler(this.btnIcon_Click);
            this.btnIcon.MouseEnter += new System.EventHandler(this.btnIcon_MouseEnter);
            this.btnIcon.MouseLeave += new System.EventHandler(this.btnIcon_MouseLeave);
            this.btnIcon.MouseHover += new System.EventHandler(this.btnIcon_MouseHover);
            // 
            // tip
            // 
            this.tip.AutoPopDelay = 5000;
            this.tip.InitialDelay = 0;
            this.tip.ReshowDelay = 0;
            this.tip.ShowAlways = true;
            this.tip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Warning;
            this.tip.ToolTipTitle = "Name Error";
            this.tip.UseAnimation = false;
            this.tip.UseFading = false;
            // 
            // textBox
            // 
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.textBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.textBox.FastFillLetterMinimum = 4;
            this.textBox.FastFillMode = FTM.Shared.Controls.FastFillMode.None;
            this.textBox.LeaveOnEnter = false;
            this.textBox.Name = "textBox";
            this.textBox.ResetTextOnEscape = true;
            this.textBox.Enter += new System.EventHandler(this.textBox_Enter);
            this.textBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            this.textBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyUp);
            this.textBox.Resize += new System.EventHandler(this.textBox_Resize);
            // 
            // PersonNameWithIconControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.btnIcon);
            this.Name = "PersonNameWithIconControl";
            resources.ApplyResources(this, "$this");
            this.Validated += new System.EventHandler(this.Control_Validated);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Public methods

        public void Clear()
        {
            // Both names are cleared first; the string setter below only resets text and baseline.
            _origName = _name = null;
            this.PersonNameString = "";
            ResetValues();
        }

        public void ShowNewPerson(IPerson person)
        {
            _person = person;
            // Dereferences person, so a null argument throws here.
            PersonName = _person.Name;
            ResetValues();
        }

        // This needs to be called after a name has been persisted so name will
        // know about it's person for AutoLinking
        public void ReparseName()
        {
            // Passing force reparses unchanged text; publishChange is false, yet the auto-allow
            // branch of HandleParseError still calls OnNameChanged.
            TextChangedHandler(true, false); // This will update the icon regardless of name errors
        }


        public void SetImprobableNameError(ImprobableName? error, string errorDescription)
        {
            _improbableName = error;
            _improbableDesc = errorDescription;
            // An improbable-name error is kept only when the improbable-data setting is on;
            // otherwise both fields are cleared, the pencil icon returns and the icon may hide.
            if (_improbableName.HasValue && ShowImprobableErrors)
            {
                btnIcon.Image = GlobalResources.EditFactErrorIcon;
            }
            else
            {
                _improbableName = null;
                _improbableDesc = null;
                btnIcon.Image = GlobalResources.EditFactPencilIcon;
            }
            // Shows the icon while an error is kept and asks to hide it otherwise.
            AlwaysShowIcon = _improbableName != null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Clears every per-parse result and restores the pencil icon and the plain tooltip;
        /// TextChangedHandler calls it before each parse so stale errors never leak into the new
        /// one.
        /// </summary>
        private void ResetValues()
        {
            _autoFixesCreated = false;
            _lastFactCreated = null;
            _fixesToMake = null;
            _improbableDesc = null;
            _improbableName = null;
            _parseFailed = false;
            _parseError = null;
            AlwaysShowIcon = false;
            this.btnIcon.Image = GlobalResources.EditFactPencilIcon;
            SetTooltip();
        }

        /// <summary>
        /// Precedence is parse error, then improbable description, then the plain edit hint; only
        /// the last branch clears the warning icon and title.
        /// </summary>
        private void SetTooltip()
        {
            tip.RemoveAll();
            if (_parseError != null)
            {
                string tipText;
                if (_parseError.Reason == NameParseErrorType.EmptyName)
                {
                    tipText = GlobalStrings.NameIsEmptyError;
                }
                else
                {
                    tipText = GlobalStrings.NameHasErrorsToolTip;
                }
                tip.SetToolTip(this.btnIcon, tipText);
                tip.Active = true;
            }
            else if (_improbableName.HasValue && !string.IsNullOrEmpty(_improbableDesc))
            {
                tip.SetToolTip(this.btnIcon, _improbableDesc);
                tip.Active = true;
            }
            else
            {
                tip.ToolTipIcon = ToolTipIcon.None;
                tip.ToolTipTitle = "";
                tip.SetToolTip(this.btnIcon, GlobalStrings.EditNameParts);
                tip.Active = true;
            }

        }

        /// <summary>
        /// Example: with AllowEmptyName false an EmptyName failure sets _parseFailed, so it is
        /// recorded even when non-critical warnings are off; any other error is dropped in that
        /// case and the name is published as parsed.
        /// </summary>
        private void ParseFailureHandler(object sender, NameParseEventArgs e)
        {
            if (!_allowEmptyName && e.Error.Reason == NameParseErrorType.EmptyName)
            {
                _parseFailed = true;
            }
            if (ShowNonCritcalErrors || _parseFailed)
            {
                _parseError = e.Error;
                btnIcon.Image = GlobalResources.EditFactErrorIcon;
                AlwaysShowIcon = true;
            }
            SetTooltip();
        }

        private IPersonName ParseName()
        {
            // Also clears _parseError so only failures raised for the current text remain.
            _parseFailed = false; // need to do this or else screen stays empty when focus lost b/c of na names
            _parseError = null;
            IPersonName newName = null;
            // With empty names allowed, empty text yields a null name without calling the
            // authority, so no EmptyName failure is raised.
            if (_allowEmptyName && string.IsNullOrEmpty(textBox.Text))
            {
                // if empty name is explicitly allowed, don't let it throw an error
                newName = null;
            }
            else
            {
                newName = _auth.ParseName(textBox.Text);
            }
            return newName;
        }

        private void TextChangedHandler()
        {
            TextChangedHandler(false, true);
        }

        /// <summary>
        /// force reparses even when the text equals the baseline; publishChange decides whether the
        /// result is published.
        /// </summary>
        private void TextChangedHandler(bool force, bool publishChange)
        {
            if (force || textBox.Text != _origValue)
            {
                _shiftFocus = true;
                ResetValues();
                IPersonName newName = ParseName();

                // A blocked empty name puts back the previous text, warns, clears the state and
                // returns focus with the cursor at the end.
                if (_parseFailed)
                {
                    // Reset to original text
                    textBox.Text = _origValue;
                    // Position Cursor at End of Text:
                    textBox.SelectionLength = 0;
                    textBox.SelectionStart = textBox.Text.Length; // move to the end of the text
                    // Write the error out:
                    MessageBox.Show(GlobalStrings.NameIsEmptyError, GlobalStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // reset the values
                    ResetValues();
                    // The selection is set again after Focus, since moving focus can change it.
                    textBox.Focus();
                    textBox.SelectionStart = textBox.Text.Length;
                }
                else
                {
                    if (_parseError != null)
                    {
                        // HandleParseError returns false when no setting matched, so the name is
                        // still published despite the error, and OnNameChanged decides whether
                        // NameChanged fires.
                        if (!HandleParseError(newName, publishChange, 1) && publishChange)
                        {
                            // Because HandleParseError
                            // only returns true if it has handled the data
                            OnNameChanged(newName);
                        }
                    }
                    else if (publishChange)
                    {
                        OnNameChanged(newName);
                    }
                }
            }
            else
            {
                // Unchanged text: NameIsEmpty fires only when there is a subscriber, and nothing
                // else runs afterwards.
                if (string.IsNullOrEmpty(textBox.Text) && string.IsNullOrEmpty(_origValue) && NameIsEmpty != null)
                {
                    NameIsEmpty(this, null);
                    return;
                }

                // A non-empty selection that does not start at position 0 keeps focus in the box
                // on Enter; any other state lets Enter move on.
                if (textBox.SelectionStart == 0 || textBox.SelectionLength == 0)
                {
                    _shiftFocus = true;
                }
                else
                {
                    _shiftFocus = false;
                }

                // A stale failure flag from an earlier parse is cleared when the text has not
                // changed.
                if (_parseFailed)
                {
                    ResetValues();
                }
            }
        }

        // Returns true if the NameChanged event was handled and the new data
        // published to subscribers
        private bool HandleParseError(IPersonName newName, bool publishChange, int cycles)
        {
            // Checks the error against the settings in a fixed order: auto-fix, auto-allow, warn,
            // then empty name; returns true when one of them took charge of publishing or
            // prompting.
            bool returnValue = false;

            // Each reparse after an auto-fix adds one to cycles; past ten nested attempts this
            // returns false and the error is left as is.
            if (cycles > 10)
            {
                // Too much recursion in handling parseerrors.  Bail
                return returnValue;
            }
            // Reason is a flag set, so an error carrying both quoted text and a title matches when
            // either setting is AutoFix.
            if (_parseError != null && (((_parseError.Reason & NameParseErrorType.TextInQuotes) == NameParseErrorType.TextInQuotes &&
                FTM.Shared.Settings.Default.TextInQuotes == TextInQuotesWarning.AutoFix) ||
                ((_parseError.Reason & NameParseErrorType.TitleInName) == NameParseErrorType.TitleInName &&
                FTM.Shared.Settings.Default.TitleInNameFact == TitleInNameFactWarning.AutoFix)))
            {
                returnValue = true;
                string updatedName = _parseError.OriginalNameParsed;
                // GenerateNameFixes may rewrite updatedName through the ref parameter and returns
                // the fact text to create for each fact type.
                _fixesToMake = PersonNameInputViewModel.GenerateNameFixes(
                    ref updatedName,
                    _parseError,
                    FTM.Shared.Settings.Default.TitleInNameFact == TitleInNameFactWarning.AutoFix,
                    FTM.Shared.Settings.Default.TextInQuotes == TextInQuotesWarning.AutoFix);

                // If the fixed name would be blank, the user is warned and the previous text is
                // restored without publishing.
                if (!_allowEmptyName && string.IsNullOrEmpty(updatedName.Trim()))
                {
                    MessageBox.Show(GlobalStrings.NameWillBeEmptyIfAutoFix,
                        GlobalStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    textBox.Text = _origValue;
                }
                else
                {
                    if (_person != null)
                    {
                        // When no facts are created the user resolves the error in the dialog
                        // instead.
                        _autoFixesCreated = CreateAutoFixes(_person, _fixesToMake);
                        if (_autoFixesCreated)
                        {
                            // Re-parse all fields and re-submit
                            _parseError = null;
                            _parseFailed = false;
                            // The fixed text is reparsed; any new error recurses with a higher
                            // cycle count, otherwise the clean name is published.
                            textBox.Text = updatedName;
                            newName = ParseName();
                            if (_parseFailed || _parseError != null)
                            {
                                HandleParseError(newName, publishChange, ++cycles);
                            }
                            else
                            {
                                if (publishChange)
                                {
                                    OnNameChanged(newName);
                                }
                            }
                        }
                        else
                        {
                            OpenNameInputDialog();
                        }
                    }
                    else
                    {
                        // Without a person the fixes stay in FixesToMake for the caller, and the
                        // original parse is published.
                        if (publishChange)
                        {
                            OnNameChanged(newName);
                        }
                    }
                }

            }
            else if (_parseError != null && (((_parseError.Reason & NameParseErrorType.TextInQuotes) == NameParseErrorType.TextInQuotes &&
                FTM.Shared.Settings.Default.TextInQuotes == TextInQuotesWarning.AutoAllow) ||
                ((_parseError.Reason & NameParseErrorType.TitleInName) == NameParseErrorType.TitleInName &&
                FTM.Shared.Settings.Default.TitleInNameFact == TitleInNameFactWarning.AutoAllow)))
            {
                // additional invalid characters saved with the Person Name
                returnValue = true;
                // Publishing is forced on so NameChanged fires despite the error, then the
                // caller's setting is restored.
                bool origPubSetting = _publishNameChangedOnError;
                _publishNameChangedOnError = true;
                OnNameChanged(newName);
                _publishNameChangedOnError = origPubSetting;
            }
            else if (_parseError != null && !IgnorePromptMeSettings &&
                (((_parseError.Reason & NameParseErrorType.TextInQuotes) == NameParseErrorType.TextInQuotes &&
                FTM.Shared.Settings.Default.TextInQuotes == TextInQuotesWarning.Warn) ||
                ((_parseError.Reason & NameParseErrorType.TitleInName) == NameParseErrorType.TitleInName &&
                FTM.Shared.Settings.Default.TitleInNameFact == TitleInNameFactWarning.Warn)))
            {
                returnValue = true;
                // Cancel in the dialog opened below counts as Ignore for this prompt.
                _treatCancelDialogResultAsIgnore = true;
                bool changePub = false;

                if (publishChange)
                {
                    // OnNameChanged returns true only when it withheld NameChanged and opened the
                    // dialog itself, which avoids opening it twice.
                    changePub = OnNameChanged(newName);
                }

                if (!changePub)
                {
                    OpenNameInputDialog();
                }
            }
            else if (_parseError != null && (_parseError.Reason & NameParseErrorType.EmptyName) == NameParseErrorType.EmptyName)
            {
                returnValue = true;
                // On the first pass an empty name is claimed but not published; only after an
                // auto-fix reparse (cycles above one) is the error cleared and the name published.
                if(publishChange && cycles > 1)
                {
                    _parseFailed = false;
                    _parseError = null;
                    OnNameChanged(newName);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Accepts the name: the box is rewritten with the name's string form, which becomes the
        /// new baseline, so a later TextChangedHandler sees no change. Returns true only when the
        /// error dialog was opened here.
        /// </summary>
        private bool OnNameChanged(IPersonName newName)
        {
            bool checkResult = false;
            _name = newName;
            textBox.Text = _name != null ? _name.ToString() : "";
            _origName = _name;
            _origValue = textBox.Text;
            if (NameChanged != null)
            {
                if (_parseError == null || _publishNameChangedOnError)
                {
                    NameChanged(this, null);
                }
                else
                {
                    _nameHasChanged = true;
                    if (_autoShowErrorDialog)
                    {
                        checkResult = true;
                        btnIcon_Click(null, null);
                    }
                }
            }
            return checkResult;
        }

        /// <summary>
        /// Creates one fact per key through a create-fact command and applies it to the person;
        /// only the last fact created is reported. Returns false for null arguments or no keys.
        /// </summary>
        public bool CreateAutoFixes(IPerson person, Dictionary<FactTypeID,string> fixes)
        {
            bool factCreated = false;
            if (fixes == null || person == null)
            {
                return factCreated;
            }
            IFact newFact = null;
            foreach (FactTypeID factTypeID in fixes.Keys)
            {
                FactData data = new FactData(new FactTypeData(factTypeID));
                using (ICreateFactCommand cmd = FactCommandCreator.Create<CommandCreateFact>(data))
                {
                    newFact = person.Facts.Create(data);
                    newFact.Text = fixes[factTypeID];
                    cmd.Update(person);
                }
                factCreated = true;
            }
            if (factCreated && newFact != null)
            {
                if (this.PersonFactAdded != null)
                {
                    PersonFactAdded(this, new FTM.Shared.EventArgs<IFact>(newFact));
                }
                else
                {
                    // With no subscriber the fact is kept for callers to read through
                    // LastFactCreated.
                    _lastFactCreated = newFact; // This is needed when used from FacE
                }
            }
            return factCreated;
        }

        private void OpenNameInputDialog()
        {
            PersonNameInputDialog pneDlg = new PersonNameInputDialog();
            // The view model's result callback sets the dialog's DialogResult to true for OK and
            // false otherwise, which closes the dialog.
            PersonNameInputViewModel pneVM = new PersonNameInputViewModel(_improbableDesc, result => pneDlg.DialogResult = result == System.Windows.Forms.DialogResult.OK);
            pneDlg.DataContext = pneVM;

            pneVM.AllowEmptyName = _allowEmptyName;
            // Use the original text here for the text box control, unless person already has errors
            pneVM.ParseName(IsSlashedFormRequired() ? _name.Text : textBox.Text);
            pneDlg.ShowDialog(); // Use ShowDialog for WPF as it autocenters on parent
            if (pneVM.Result == System.Windows.Forms.DialogResult.Ignore ||
                (_treatCancelDialogResultAsIgnore && pneVM.Result == System.Windows.Forms.DialogResult.Cancel))
            {
                // User doesn't care about parse error that may have prompted this dialog
                _parseFailed = false;
                _parseError = null;

                AlwaysShowIcon = false;
                SetImprobableNameError(null, null);
                // A NameChanged held back because of the error is released now that the user
                // ignored it.
                if (NameChanged != null && !_publishNameChangedOnError && _nameHasChanged)
                {
                    _nameHasChanged = false;
                    NameChanged(this, null);
                }
            }
            else if (pneVM.Result == System.Windows.Forms.DialogResult.OK)
            {
                // Clean up errors left over (if any)
                _parseFailed = false;
                _parseError = null;

                // Reason equality is exact, so only no error or a single TitleInName or
                // TextInQuotes reason takes the view model's name directly; anything else is
                // reparsed from text.
                if (pneVM.PersonName != null && 
                    (pneVM.ParseError == null || 
                     pneVM.ParseError.Reason == NameParseErrorType.TitleInName || 
                     pneVM.ParseError.Reason == NameParseErrorType.TextInQuotes))
                {
                    // Call the name changed handler with the new name object, calling the name
                    // changed handler with textBox.Text also parses, but doesn't retain source
                    // info
                    OnNameChanged(pneVM.PersonName);
                }
                else
                {
                    textBox.Text = pneVM.PersonName != null ? pneVM.PersonName.ToString() : string.Empty;
                    // Goes through the full parse and publish path, including HandleParseError,
                    // for the edited text.
                    this.TextChangedHandler();
                }

                // Dialog fixes become facts when a person is set; otherwise they wait in
                // FixesToMake.
                if (pneVM.Fixes != null)
                {
                    if (_person != null)
                    {
                        _autoFixesCreated = CreateAutoFixes(_person, pneVM.Fixes);
                    }
                    else
                    {
                        _fixesToMake = pneVM.Fixes;
                    }
                }

                // Clear out anything left over (if any)
                SetImprobableNameError(null, null);

            }

            // Focus moves to the next control whatever the dialog result, and the cancel-as-ignore
            // flag is cleared for the next opening.
            System.Windows.Forms.SendKeys.Send("{TAB}");
            _treatCancelDialogResultAsIgnore = false;
        }

        /// <summary>
        /// True only when no improbable error other than SlashedSurnameOmitted exists, the parse
        /// error (if any) has none of the four structural flags, and the box still shows the
        /// accepted name's text.
        /// </summary>
        private bool IsSlashedFormRequired()
        {
            if (_improbableName != null && _improbableName != ImprobableName.SlashedSurnameOmitted)
            {
                return false;
            }

            if (_parseError != null)
            {
                if (_parseError.Reason.HasFlag(NameParseErrorType.ParenthesesError) ||
                    _parseError.Reason.HasFlag(NameParseErrorType.BracketsError) ||
                    _parseError.Reason.HasFlag(NameParseErrorType.EmptyName) ||
                    _parseError.Reason.HasFlag(NameParseErrorType.ReplacesSemicolon))
                {
                    return false;
                }
            }

            return _name != null && _name.ToString() == textBox.Text;
        }

        private void DisplayIcon()
        {
            // Already narrowed, so the width is not reduced twice.
            if (_wideText)
            {
                return;
            }
            if (_parseFailed || ((_parseError != null && ShowNonCritcalErrors) ||
                (_improbableName != null && ShowImprobableErrors)))
            {
                btnIcon.Image = GlobalResources.EditFactErrorIcon;
            }
            else
            {
                btnIcon.Image = GlobalResources.EditFactPencilIcon;
            }
            // Example: a 200-pixel box beside a 20-pixel icon shrinks to 180 pixels.
            textBox.Size = new Size(textBox.Size.Width - btnIcon.Width, textBox.Size.Height);
            _wideText = true;
        }

        private void HideIcon(bool force)
        {
            // While an error is recorded the icon stays; otherwise it hides only when the box is
            // narrowed, AlwaysShowIcon is off, or force is set.
            if (_parseError != null || _improbableName != null || (!_alwaysShowIcon && !_wideText && !force))
            {
                return;
            }
            // Widens the box to reach the icon's right edge, covering the icon area.
            textBox.Size = new Size(btnIcon.Location.X + btnIcon.Width
                - textBox.Location.X, textBox.Size.Height);
            _wideText = false;
        }

        #endregion

        #region Event Handlers

        private void textBox_Enter(object sender, System.EventArgs e)
        {
            DisplayIcon();
        }

        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter is handled here and again in KeyUp; the second call sees unchanged text and
            // only updates _shiftFocus.
            if (e.KeyChar == '\r' && !textBox.LeaveOnEnter)
            {
                TextChangedHandler();

                if (!_parseFailed)
                {
                    if (_shiftFocus)
                    {
                        e.Handled = true;
                        SendKeys.Send("{TAB}");
                    }
                }
            }
        }

        private void textBox_KeyUp(object sender, KeyEventArgs e)
        {
            // WARNING: Keys.Shift and Keys.Control and arguably Keys.None are numbered
            // incorrectly.  You have to use one of the modifier properties below.
            if (InstallerLib.RegistryManager.IsStarterEdition 
                && Utils.CurrentLangIsEnglish("de") 
                && e.Control && !e.Alt && e.KeyValue == 'Q')
            {
                if(e.Shift)
                {
                    OnLinkToNameSource(null);
                }
                else
                {
                    OnCreateNameSource(null);
                }
            }
            if (e.Control && !e.Alt && e.KeyValue == 'S')
            {
                if (e.Shift)
                {
                    OnLinkToNameSource(null);
                }
                else
                {
                    OnCreateNameSource(null);
                }
            }
            // Below - Ctrl+E is reserved for textboxes to open the marriage edit dialog
            // so Ctrl+N is used for the name fix edit dialog
            if (e.Control && !e.Alt && !e.Shift && e.KeyValue == 'N')
            {
                OpenNameInputDialog();
            }
            // KeyData equal to Return means Enter was pressed with no modifier keys.
            if (e.KeyData == Keys.Return && !textBox.LeaveOnEnter)
            {
                TextChangedHandler();

                if (!_parseFailed)
                {
                    if (_shiftFocus)
                    {
                        e.Handled = true;
                        // Need to suppress event, otherwise the return
                        // is processed by the control with focus
                        e.SuppressKeyPress = true;
                        SendKeys.Send("{TAB}");
                    }
                }
            }
        }

        protected virtual void OnCreateNameSource(System.EventArgs eventArgs)
        {
            // Raised with the given arguments, which the keyboard shortcuts pass as null.
            if (this.CreateNameSource != null)
            {
                this.CreateNameSource(this, eventArgs);
            }
        }

        protected virtual void OnLinkToNameSource(System.EventArgs eventArgs)
        {
            if (this.LinkToNameSource != null)
            {
                this.LinkToNameSource(this, eventArgs);
            }
        }




        private void Control_Validated(object sender, System.EventArgs e)
        {
            if (!IsDisposed && !_parentDisposed)
            {
                // Clearing the selection makes the unchanged-text path set _shiftFocus to true.
                textBox.SelectionStart = 0;
                textBox.SelectionLength = 0;
                TextChangedHandler(); // Check to see if text changed though;
            }
            // Runs even after disposal so the box regains its full width when focus leaves.
            HideIcon(false);
        }

        private void btnIcon_Click(object sender, EventArgs e)
        {
            // Typed text not yet accepted is parsed and published first; the dialog then opens
            // unless OnNameChanged already opened it.
            if (!_nameHasChanged && _origValue != textBox.Text && !string.IsNullOrEmpty(textBox.Text))
            {
                IPersonName name = ParseName();
                if (!OnNameChanged(name))
                {
                    OpenNameInputDialog();
                }
            }
            else
            {
                OpenNameInputDialog();
            }
        }


        private void btnIcon_MouseEnter(object sender, EventArgs e)
        {
            base.Cursor = System.Windows.Forms.Cursors.Hand;
        }

        private void btnIcon_MouseLeave(object sender, EventArgs e)
        {
            base.Cursor = System.Windows.Forms.Cursors.Default;
        }

        private void btnIcon_MouseHover(object sender, EventArgs e)
        {
            // Refreshed on hover because error state may change after the tooltip was last set.
            SetTooltip();
        }

        private void textBox_Resize(object sender, System.EventArgs e)
        {
            // Keeps the icon button as tall as the text box.
            this.btnIcon.Size = new Size(this.btnIcon.Size.Width, textBox.Size.Height);
        }


        #endregion
    }
}
