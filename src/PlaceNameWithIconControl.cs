/*
 * Pairs an autocomplete place text box with a side button whose image and tooltip show whether the
 * entered place was recognised. Text is committed when the box validates: TextChangedHandler
 * resolves it, assigns it through the PlaceName setter (which picks the icon state) and then
 * raises PlaceChanged. The button opens a PlaceNameInputDialog, or a browser map in starter
 * edition. The icon is shown or hidden by shrinking or widening the text box over the button's
 * space, so DisplayIcon and HideIcon share the _iconVisible flag to avoid resizing twice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Controls;
using InstallerLib;
using MyFamily.Shared.Interfaces;
using MyFamily.Shared;

namespace FTM.UI.Common
{
    [ToolboxItem(false)]
    public class PlaceNameWithIconControl : UserControl
    {
        private IContainer components;
        private PlaceLeaveOnEnterTextBox textBox;
        private Button btnIcon;
        private ToolTip tip;

        /// <summary>
        /// _origName and _origValue hold the last assigned name and its "G" text;
        /// TextChangedHandler compares the box text against _origValue to tell whether the user
        /// edited anything.
        /// </summary>
        private IPlaceName _origName;
        private IPlaceName _name;
        private string _origValue;
        private bool _alwaysShowIcon;
        private bool _allowIgnore = true;
        private PlaceAuthority _auth;

        public event EventHandler PlaceChanged;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PlaceNameWithIconControl));
            this.btnIcon = new Button();
            this.tip = new ToolTip(this.components);
            this.textBox = new PlaceLeaveOnEnterTextBox(this.components);
            ((ISupportInitialize)(this.textBox)).BeginInit();
            this.SuspendLayout();
            // 
            // btnIcon
            // 
            resources.ApplyResources(this.btnIcon, "btnIcon");
            this.btnIcon.BackColor = SystemColors.Window;
            this.btnIcon.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnIcon.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.btnIcon.ForeColor = SystemColors.GrayText;
            this.btnIcon.Name = "btnIcon";
            this.btnIcon.TabStop = false;
            this.btnIcon.Tag = "";
            this.btnIcon.UseVisualStyleBackColor = false;
            this.btnIcon.Click += new EventHandler(this.OpenPlaceDialog);
            // 
            // tip
            // 
            this.tip.AutoPopDelay = 5000;
            this.tip.InitialDelay = 0;
            this.tip.ReshowDelay = 0;
            this.tip.ShowAlways = true;
            this.tip.UseAnimation = false;
            this.tip.UseFading = false;
            // 
            // textBox
            // 
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.EntryList = null;
            this.textBox.ForeColor = SystemColors.GrayText;
            this.textBox.HintColor = SystemColors.GrayText;
            this.textBox.HintText = "Place";
            this.textBox.LeaveOnEnter = true;
            this.textBox.Name = "textBox";
            this.textBox.PopupBorderStyle = BorderStyle.None;
            this.textBox.PopupEnabled = true;
            this.textBox.PopupOffset = new Point(0, 0);
            this.textBox.PopupSelectionBackColor = SystemColors.Highlight;
            this.textBox.PopupSelectionForeColor = SystemColors.HighlightText;
            this.textBox.PopupWidth = 300;
            this.textBox.ResetTextOnEscape = true;
            this.textBox.VisibleItems = 8;
            this.textBox.Validated += new EventHandler(this.textBox_Validated);
            this.textBox.Enter += new EventHandler(this.textBox_Enter);
            this.textBox.LocationChanged += new EventHandler(this.textBox_LocationChanged);
            this.textBox.Resize += new EventHandler(this.textBox_Resize);
            // 
            // PlaceNameWithIconControl
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.btnIcon);
            this.Name = "PlaceNameWithIconControl";
            resources.ApplyResources(this, "$this");
            this.Leave += new EventHandler(this.IconControl_Leave);
            ((ISupportInitialize)(this.textBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [always show icon].
        /// </summary>
        /// <value><c>true</c> if [always show icon]; otherwise, <c>false</c>.</value>
        public bool AlwaysShowIcon
        {
            get { return _alwaysShowIcon; }
            set
            {
                // The field is stored before HideIcon runs, because HideIcon(false) returns early
                // while AlwaysShowIcon is still true.
                _alwaysShowIcon = value;
                if (value)
                    DisplayIcon();
                else
                    HideIcon(false);
            }
        }

        /// <summary>
        /// Passed on to the dialog in OpenPlaceDialog.
        /// </summary>
        public bool AllowIgnore { get { return _allowIgnore;} set { _allowIgnore = value;} }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PlaceNameWithIconControl"/> is initializing.
        /// </summary>
        /// <value><c>true</c> if initializing; otherwise, <c>false</c>.</value>
        public bool Initializing { get; set; }

        public AutoCompleteTextBox<PlaceName> PlaceTextBox
        {
            get { return textBox; }
        }

        public void ReinitializeControl()
        {
            HideIcon(true);
        }

        public String PlaceNameString
        {
            get { return textBox.Text; }
            set
            {
                textBox.Text = value;
                // Setting _origValue here means a later validation of the same text is not treated
                // as an edit; _name is left unchanged.
                _origValue = value;
                if (String.IsNullOrEmpty(textBox.Text))
                    textBox.DisplayHint();
            }
        }

        public IPlaceName PlaceName
        {
            get { return _name; }
            set
            {
                _origName = _name = value;
                _origValue = value != null ? value.ToString("G") : String.Empty;
                textBox.Text = _origValue;
                btnIcon.Image = RegistryManager.IsStarterEdition? GlobalResources.MapLocation : GlobalResources.EditFactPencilIcon;
                tip.SetToolTip(btnIcon, RegistryManager.IsStarterEdition? GlobalStrings.PlaceNameIconHintView : GlobalStrings.PlaceNameIconHint);
                // Three cases: a name with a Code hides the icon unless it is always shown; a
                // codeless name with text shows it only when warnings are enabled; no name or
                // empty text forces it hidden.
                if (_origName != null && _origName.Code != null)
                    HideIcon(false);
                else if (_origName != null && textBox.Text != String.Empty)
                {
                    if (ShowWarningIcon)
                        DisplayIcon();
                    else 
                        HideIcon(true);
                }
                else
                    HideIcon(true);

                // IsValid treats null as valid, so the unknown-place image is used only for a
                // non-null name whose Code is null.
                if (!IsValid(_origName) && ShowWarningIcon && textBox.Text != string.Empty)
                {
                    btnIcon.Image = RegistryManager.IsStarterEdition
                                ? GlobalResources.MapLocation
                                : GlobalResources.place_unknown;
                    tip.SetToolTip(btnIcon, RegistryManager.IsStarterEdition ? GlobalStrings.PlaceNameIconHintView : GlobalStrings.PlaceNameIconWarning);
                }
            }
        }

        public PlaceNameWithIconControl()
        {
            Initializing = false;
            InitializeComponent();
            textBox.HintText = GlobalStrings.Place;
            textBox.Text = GlobalStrings.Place;
            btnIcon.Image = RegistryManager.IsStarterEdition ? GlobalResources.MapLocation : GlobalResources.EditFactPencilIcon;
            tip.SetToolTip(btnIcon, RegistryManager.IsStarterEdition? GlobalStrings.PlaceNameIconHintView : GlobalStrings.PlaceNameIconHint);
            // Forced, because _iconVisible starts false and a plain hide would return without
            // sizing the text box to reach the button's right edge.
            HideIcon(true);
            // This replaces the tooltip set just above with a blank one until a PlaceName is
            // assigned.
            tip.SetToolTip(btnIcon, " ");
            _auth = new PlaceAuthority();
            textBox.KeyUp += textBox_KeyUp;
        }

        /// <summary>
        /// While the suggestion list is open, the popup hint is disabled and hidden; once it
        /// closes, both are restored.
        /// </summary>
        void textBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (textBox.ListVisible)
            {
                textBox.PopupEnabled = false;
                textBox.HidePopupHint();
            }
            else
            {
                textBox.PopupEnabled = true;
                textBox.ShowPopupHint();
            }
        }

        public void Clear()
        {
            // The names are cleared first so that PlaceNameString resets _origValue to "" with no
            // stale name left behind.
            _origName = _name = null;
            PlaceNameString = "";
        }

        /// <summary>
        /// Switches the button to the unknown-place warning image and tooltip, except in starter
        /// edition, which keeps the map image.
        /// </summary>
        private void ParseFailureHandler(object sender, DateParseEventArgs e)
        {
            btnIcon.Image = RegistryManager.IsStarterEdition ? GlobalResources.MapLocation: GlobalResources.place_unknown;
            tip.SetToolTip(btnIcon, RegistryManager.IsStarterEdition ? GlobalStrings.PlaceNameIconHintView : GlobalStrings.PlaceNameIconWarning);
        }

        /// <summary>
        /// Warnings need both settings on; if either is off, an unrecognised name is handled like
        /// any other.
        /// </summary>
        private bool ShowWarningIcon
        {
            get { return FTM.Shared.Settings.Default.DisplayUnrecognizedPlaceNameWarning
                && FTM.Shared.Settings.Default.UsePlaceAuthority; }
        }

        private void TextChangedHandler()
        {
            bool ignore = false;

            // If the text matches the original name's "FN" form, the name is still reassigned but
            // PlaceChanged is suppressed.
            if (_origName != null && textBox.Text.Equals(_origName.ToString("FN")))
                ignore = true;

            // Example: with _origValue "Paris, France" and typed text "Paris", the texts differ,
            // so the text is resolved again.
            if (textBox.Text != _origValue)
            {
                try
                {
                    if (textBox.Text != String.Empty)
                    {
                        IPlace place = null;

                        // Resolution order: a chosen autocomplete item wins, then a PlaceAuthority
                        // parse; otherwise the raw text is wrapped as a codeless PlaceName.
                        if (textBox.SelectedItem != null)
                        {
                            PlaceName = textBox.SelectedItem;
                        }
                        else if (_auth.TryParsePlace(textBox.Text, out place))
                        {
                            PlaceName = place.Name;
                        }
                        else if (textBox.Text != String.Empty && ShowWarningIcon)
                        {
                            PlaceName = new PlaceName(textBox.Text);
                            btnIcon.Image = RegistryManager.IsStarterEdition ? GlobalResources.MapLocation : GlobalResources.place_unknown;
                        }
                        else
                        {
                            PlaceName = new PlaceName(textBox.Text);
                        }
                    }
                    else
                    {
                        // Both setters run; the PlaceName setter with null forces the icon hidden
                        // and sets _origValue to empty.
                        PlaceNameString = String.Empty;
                        PlaceName = null;
                    }

                    if (PlaceChanged != null && !ignore)
                        PlaceChanged(this, null);
                }
                catch (Exception)
                {
                    // Any exception restores the last committed text and shows the warning image;
                    // _name keeps its previous value.
                    textBox.Text = _origValue;
                    btnIcon.Image = RegistryManager.IsStarterEdition ? GlobalResources.MapLocation : GlobalResources.place_unknown;
                }
            }
            else if (String.IsNullOrEmpty(textBox.Text) 
                && String.IsNullOrEmpty(_origValue))
                textBox.Text = textBox.HintText;
        }

        private void OpenPlaceDialog(object sender, EventArgs e)
        {
            // Starter edition only opens a map for the current text; no dialog is shown and
            // PlaceChanged is not raised.
            if (RegistryManager.IsStarterEdition)
            {
                // open map
                FTM.Shared.Utils.OpenBingMapsInBrowser(PlaceNameString);
                textBox.Focus();
                return;
            }
            Cursor = Cursors.WaitCursor;

            using (var dialog = new PlaceNameInputDialog())
            {
                // The dialog gets a copy, so edits made in it reach _name only when the result is
                // accepted.
                dialog.PlaceName = (PlaceName != null) ? new PlaceName(PlaceName) : 
                                                            new PlaceName(String.Empty);
                dialog.AllowIgnore = AllowIgnore;
                dialog.SetupPlaceOptions();
                if (DialogResult.OK == dialog.ShowDialog())
                {
                    // if ignore was checked, the place name is now just the name string we had with a
                    //code of -1
                    if (dialog.Ignore) dialog.PlaceName = new PlaceName(dialog.PlaceName.ToString()) { Code = -1 };

                    // Assigning through the setter refreshes the icon; PlaceChanged fires only
                    // when the dialog returned a different name.
                    if (!dialog.PlaceName.Equals(PlaceName))
                    {
                        PlaceName = dialog.PlaceName;
                        if (PlaceChanged != null) PlaceChanged(this, null);
                    }
                }
                textBox.Focus();
                Cursor = Cursors.Default;
            }
        }

        private bool _iconVisible = false;
        /// <summary>
        /// Displays the icon.
        /// </summary>
        private void DisplayIcon()
        {
            // Starter edition never shrinks the text box, so its map button stays alongside at
            // full width.
            if (RegistryManager.IsStarterEdition)
                return;
            // The guard stops a second shrink: a 200-wide box with a 20-wide button becomes 180
            // once, not 160.
            if (_iconVisible) return;
            textBox.Size = new Size(textBox.Size.Width - btnIcon.Width, textBox.Size.Height);
            _iconVisible = true;
        }

        /// <summary>
        /// Hides the icon.
        /// </summary>
        private void HideIcon(bool force)
        {
            // Unless forced, nothing happens when the icon must stay or is already hidden; a
            // forced call always resizes and clears the flag.
            if (AlwaysShowIcon || !_iconVisible)
                if (!force) return;
            // Width runs from the box's left edge to the button's right edge, e.g. box at X 0 and
            // button at X 180, 20 wide, gives 200.
            textBox.Size = new Size(btnIcon.Location.X + btnIcon.Width - textBox.Location.X, textBox.Size.Height);
            _iconVisible = false;
        }

        private void textBox_Enter(object sender, EventArgs e)
        {
            DisplayIcon();
        }

        private void textBox_LocationChanged(object sender, EventArgs e)
        {
        }

        private void textBox_Resize(object sender, EventArgs e)
        {
            // Keeps the button as tall as the text box whenever the box resizes.
            btnIcon.Size = new Size(btnIcon.Size.Width, textBox.Size.Height);
        }

        /// <summary>
        /// A null name counts as valid; a non-null name is valid only when it carries a Code.
        /// </summary>
        private bool IsValid(IPlaceName name)
        {
            if (name != null)
                return name.Code != null;
            return true;
        }

        private void IconControl_Leave(object sender, EventArgs e)
        {
            // The icon stays on leave only for an unrecognised name while warnings are on, so the
            // warning stays visible.
            if (IsValid(_name) || !ShowWarningIcon)
                HideIcon(false);
        }

        private void textBox_Validated(object sender, EventArgs e)
        {
            // Validation, not each keystroke, is what commits the text as a place.
            TextChangedHandler();
        }
    }
}
