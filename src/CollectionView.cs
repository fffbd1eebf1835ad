/*
 * Hosts six DeckWorkspace regions in nested split containers inside a gradient panel, with two tab
 * buttons and a nav-stack control above them. The constructor names the workspaces and applies
 * colors from the shared settings, and PreferencesChanged reapplies them when the color flag
 * changes. Keyboard shortcuts in ProcessCmdKey do not move focus themselves; they raise globally
 * scoped EventBroker publications through the On* helpers. Size events recompute the top-center
 * workspace width from the control width. The Panel1 paint handler draws a border whose gaps come
 * from the tab and enlarge-button sizes set through the public properties.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.EventBroker;
using System.Drawing;
using FTM.Shared;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace FTM.UI.Common
{
    /// <summary>
    /// The Person master view
    /// </summary>
    [ToolboxItem(false), SmartPart]
    public partial class CollectionView : UserControl
    {
        /// <summary>
        /// Sizes of the tab and enlarge-button cut-outs read by SplitContainerPanel1_onPaint; a
        /// zero tab width or height makes it draw full top and left edges.
        /// </summary>
        private int _tabWidth;
        private int _tabHeight;
        private int _enlargeButtonWidth;
        private int _enlargeButtonHeight;

        #region Constructors ------------------------------------------------
        public CollectionView()
        {
            InitializeComponent();
            // Names are assigned after InitializeComponent, so they replace the designer names;
            // four come from WorkSpaceName member names and the two top ones are literal strings.
            this.deckWorkspaceCenter.Name = WorkSpaceName.DeckWorkspaceCenter.ToString();
            this.deckWorkspaceCenterBottom.Name = WorkSpaceName.DeckWorkspaceCenterBottom.ToString();
            this.deckWorkspaceLeft.Name = WorkSpaceName.DeckWorkspaceLeft.ToString();
            this.deckWorkspaceRight.Name = WorkSpaceName.DeckWorkspaceRight.ToString();
            this.deckWorkspaceTopRight.Name = "DeckWorkspaceTopRight";
            this.deckWorkspaceTopCenter.Name = "DeckWorkspaceTopCenter";

            // Runs after InitializeComponent so the settings colors override those set by the
            // designer and resources, such as the _Panel3D BackColor.
            SetDisplayColors();

            if (this.Width == 1008 && this.TabHeight == 694)
            {
                this.TabHeight = 695;
            }
        }
        #endregion

        #region Public Methods ----------------------------------------------
        public void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            // Flag test on the changed-settings value: colors are reapplied only when Color is
            // among the flags, and other changes are ignored here.
            if ((info & ProgramSettingsInfoChanged.SettingsChanged.Color) != 0)
            {
                SetDisplayColors();
            }
        }
        #endregion

        #region Private Methods ---------------------------------------------
        /// <summary>
        /// Sets the background colors of first level navigation panels and
        /// Tab buttons based on the settings.
        /// </summary>
        private void SetDisplayColors()
        {
            // Workspaces, split containers, the 3D panel and both tab buttons take
            // ControlLightColor, while the two top workspaces and the view's own background take
            // BackgroundPanel.
            this.deckWorkspaceCenter.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            this.deckWorkspaceCenterBottom.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            this.deckWorkspaceLeft.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            this.deckWorkspaceRight.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            this.deckWorkspaceTopRight.BackColor = FTM.Shared.Settings.Default.BackgroundPanel;
            this.deckWorkspaceTopCenter.BackColor = FTM.Shared.Settings.Default.BackgroundPanel;
            this.BackColor = FTM.Shared.Settings.Default.BackgroundPanel;

            splitContainer1.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            splitContainer1.Panel1.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            splitContainer2.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            splitContainer2.Panel2.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            splitContainer3.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            splitContainer3.Panel1.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            _Panel3D.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            _TabButtonPrimary.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
            _TabButtonSecondary.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
        }
        #endregion
        /// <summary>
        /// Windows key-press message id; the shortcut handling below runs only for this message.
        /// </summary>
        const int WM_KEYDOWN = 0x100;

        /// <summary>
        /// Only branches that return true consume the key; every other path, including unmatched
        /// keys, reaches base.ProcessCmdKey so normal processing continues.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            //Move focus between workspaces
            if (msg.Msg == WM_KEYDOWN)
            {
                // keyData is compared as a whole, so an extra modifier such as Shift makes the
                // combination miss every case.
                switch (keyData)
                {
                    //Cycle through the workspaces use Ctrl + Tab action from the CollectionView Task
                    case (Keys.Control | Keys.Tab):
                        // Ctrl+Tab order is center, right, bottom (skipped when splitContainer3's
                        // Panel2 is collapsed), top center (skipped when it has no controls),
                        // left, then center again; focus outside all of these goes to left.
                        if (this.deckWorkspaceCenter.ContainsFocus)
                        {
                            OnFocusCollectionWorkspaceRight(null);
                            return true;
                        }
                        else if (this.deckWorkspaceCenterBottom.ContainsFocus)
                        {
                            if (0 < this.deckWorkspaceTopCenter.Controls.Count)
                            {
                                // Selects the next tab-stop control in tab order starting from the
                                // top-center workspace, descending into nested children and
                                // wrapping at the end.
                                this.SelectNextControl(this.deckWorkspaceTopCenter, true, true, true, true);
                            }
                            else
                            {
                                OnFocusCollectionWorkspaceLeft(null);
                            }
                            return true;
                        }
                        else if (this.deckWorkspaceTopCenter.ContainsFocus)
                        {
                            OnFocusCollectionWorkspaceLeft(null);
                            return true;
                        }
                        else if (this.deckWorkspaceLeft.ContainsFocus)
                        {
                            // This branch and the final else do not return, so the key is also
                            // passed to base.ProcessCmdKey.
                            OnFocusCollectionWorkspaceCenter(null);
                        }
                        else if (this.deckWorkspaceRight.ContainsFocus)
                        {
                            if (splitContainer3.Panel2Collapsed)
                            {
                                if (0 < this.deckWorkspaceTopCenter.Controls.Count)
                                {
                                    this.SelectNextControl(this.deckWorkspaceTopCenter, true, true, true, true);
                                }
                                else
                                {
                                    OnFocusCollectionWorkspaceLeft(null);
                                }
                            }
                            else
                            {
                                OnFocusCollectionWorkspaceBottom(null);
                            }
                            return true;
                        }
                        else
                        {
                            OnFocusCollectionWorkspaceLeft(null);
                        }
                        break;
                    //Right workspace use Ctrl + Right action from the CollectionView Task
                    case (Keys.Control | Keys.Right):
                        // Ctrl+Right goes from left to center and from center or bottom to right;
                        // from right nothing is raised.
                        if (this.deckWorkspaceLeft.ContainsFocus)
                        {
                            OnFocusCollectionWorkspaceCenter(null);
                        }
                        else if (this.deckWorkspaceCenter.ContainsFocus || this.deckWorkspaceCenterBottom.ContainsFocus)
                        {
                            OnFocusCollectionWorkspaceRight(null);
                        }
                        break;
                    //Bottom workspace use Ctrl + Down action from the CollectionView Task
                    case (Keys.Control | Keys.Down):
                        // Ctrl+Down and Ctrl+Up only switch between center and bottom.
                        if (this.deckWorkspaceCenter.ContainsFocus)
                        {
                            OnFocusCollectionWorkspaceBottom(null);
                        }
                        break;
                    //Center workspace use Ctrl + Up action from the CollectionView Task
                    case (Keys.Control | Keys.Up):
                        if (this.deckWorkspaceCenterBottom.ContainsFocus)
                        {
                            OnFocusCollectionWorkspaceCenter(null);
                        }
                        break;
                    //Left workspace use Ctrl + Left action from the CollectionView Task
                    case (Keys.Control | Keys.Left):
                        // Ctrl+Left is raised only from center or bottom, never from right.
                        if (this.deckWorkspaceCenter.ContainsFocus || this.deckWorkspaceCenterBottom.ContainsFocus)
                        {
                            OnFocusCollectionWorkspaceLeft(null);
                        }
                        break;
                    case (Keys.Control | Keys.PageUp):
                    case (Keys.Control | Keys.PageDown):
                        // Ctrl+PageUp and Ctrl+PageDown both act as a click on the secondary tab,
                        // only while it is visible, and the key is not consumed.
                        if (_TabButtonSecondary.Visible)
                        {
                        _TabButtonSecondary_Click(_TabButtonSecondary, EventArgs.Empty);
                        }
                        break;
                }
            }
            
            return base.ProcessCmdKey(ref msg, keyData);
        }
        
        /// <summary>
        /// Handles SizeChanged; Resize runs the same recalculation, so one size change can run it
        /// twice.
        /// </summary>
        private void CollectionSplitterPanel_onSize(object sender, EventArgs e)
        {
            splitContainer1.Visible = true;
            RecalculateDeckWorkspaceToCenterWidth();
        }

        /// <summary>
        /// Fraction of the control width given to the area right of the top-center workspace;
        /// subclasses can override it, and the recalculation caps that area at 400 pixels.
        /// </summary>
        protected virtual double TopRightDeckWorkspaceRelativeSize
        {
            get { return .45; }
        }

        private void RecalculateDeckWorkspaceToCenterWidth()
        {
            // The right share is width × fraction, capped at 400. With 0.45, width 1000 gives 450
            // > 400, so 1000 − 400 = 600; width 800 gives 360, so 800 × 0.55 = 440.
            // Convert.ToInt16 rounds and throws OverflowException beyond 32767.
            var deckWorkspaceToCenterWidth = Convert.ToInt16(this.Width * this.TopRightDeckWorkspaceRelativeSize > 400 ? this.Width - 400 : this.Width * (1.0 - this.TopRightDeckWorkspaceRelativeSize));

            // Places the right edge (Left + Width) at the computed value plus 26; for 600 with
            // Left 10 the width is 616, ending at 626.
            deckWorkspaceTopCenter.Width = deckWorkspaceToCenterWidth - deckWorkspaceTopCenter.Left + 26;
        }

        private void CollectionView_Resize(object sender, EventArgs e)
        {
            RecalculateDeckWorkspaceToCenterWidth();
        }

        private void SplitContainerPanel1_onPaint(object sender, PaintEventArgs e)
        {
            // Points come from splitContainer2.Panel1 bounds: the top edge stops short of the
            // enlarge-button width and the right edge starts below its height, leaving a gap for
            // that button.
            Pen borderPen = new Pen(FTM.Shared.Settings.Default.GrayTextColor);
            Point tabTopLeft = new Point(splitContainer2.Panel1.Left, splitContainer2.Panel1.Top + _tabHeight - 2);
            Point tabTopRight = new Point(splitContainer2.Panel1.Left + _tabWidth - 2, splitContainer2.Panel1.Top);
            Point containerTopLeft = new Point(splitContainer2.Panel1.Left, splitContainer2.Panel1.Top);
            Point containerTopRight = new Point(splitContainer2.Panel1.Right - _enlargeButtonWidth - 1, splitContainer2.Panel1.Top);
            Point containerBottomRight = new Point(splitContainer2.Panel1.Right - 1, splitContainer2.Panel1.Top + _enlargeButtonHeight);
            Point containerBottomLeft = new Point(splitContainer2.Panel1.Left, splitContainer2.Panel1.Bottom - 1);
            Point containerBottomRight2 = new Point(splitContainer2.Panel1.Right - 1, splitContainer2.Panel1.Bottom - 1);

            // With a tab set, e.g. 100 × 30, the top line starts at Left + 98 and the left line
            // ends at Top + 28, opening a gap for the tab; otherwise full top and left edges are
            // drawn.
            if (_tabWidth != 0 && _tabHeight != 0) //If tab size has been set
            {
                e.Graphics.DrawLine(borderPen, tabTopRight, containerTopRight);
            }
            else
            {
                e.Graphics.DrawLine(borderPen, containerTopLeft, containerTopRight);
            }

            e.Graphics.DrawLine(borderPen, containerBottomRight, containerBottomRight2);
            e.Graphics.DrawLine(borderPen, containerBottomRight2, containerBottomLeft);

            if (_tabWidth != 0 && _tabHeight != 0) //If tab size has been set
            {
                e.Graphics.DrawLine(borderPen, containerBottomLeft, tabTopLeft);
            }
            else
            {
                e.Graphics.DrawLine(borderPen, containerBottomLeft, containerTopLeft);
            }

        }

        /// <summary>
        /// Each of the four cut-out setters stores the value and invalidates the view so the border
        /// is repainted.
        /// </summary>
        [DefaultValue(0)]
        public int TabWidth
        {
            get { return _tabWidth; }
            set
            {
                _tabWidth = value;
                Invalidate();
            }
        }

        [DefaultValue(0)]
        public int TabHeight
        {
            get { return _tabHeight; }
            set
            {
                _tabHeight = value;
                Invalidate();
            }
        }

        [DefaultValue(0)]
        public int EnlargeButtonWidth
        {
            get { return _enlargeButtonWidth; }
            set
            {
                _enlargeButtonWidth = value;
                Invalidate();
            }
        }
        [DefaultValue(0)]
        public int EnlargeButtonHeight
        {
            get { return _enlargeButtonHeight; }
            set
            {
                _enlargeButtonHeight = value;
                Invalidate();
            }
        }

        #region Public Events -----------------------------------------------
        /// <summary>
        /// Each event is published through the CAB EventBroker under its topic with global scope,
        /// so subscribers across the application can receive it; the On* methods below raise them
        /// with this view as sender.
        /// </summary>
        [EventPublication("FocusCollectionWorkspaceLeft", PublicationScope.Global)] //EVENT-ESCALATION
        public event EventHandler<EventArgs> FocusCollectionWorkspaceLeft;

        [EventPublication("FocusCollectionWorkspaceBottom", PublicationScope.Global)] //EVENT-ESCALATION
        public event EventHandler<EventArgs> FocusCollectionWorkspaceBottom;

        [EventPublication("FocusCollectionWorkspaceRight", PublicationScope.Global)] //EVENT-ESCALATION
        public event EventHandler<EventArgs> FocusCollectionWorkspaceRight;

        [EventPublication("FocusCollectionWorkspaceCenter", PublicationScope.Global)] //EVENT-ESCALATION
        public event EventHandler<EventArgs> FocusCollectionWorkspaceCenter;

        [EventPublication("PersonNavEvent", PublicationScope.Global)] //EVENT-ESCALATION
        public event EventHandler<EventArgs> PersonNavEvent;

        [EventPublication("PersonNavReverseEvent", PublicationScope.Global)] //EVENT-ESCALATION
        public event EventHandler<EventArgs> PersonNavReverseEvent;

        /// <summary>
        /// Raises only when a subscriber is attached; keyboard paths pass null as the event args.
        /// </summary>
        protected virtual void OnFocusCollectionWorkspaceCenter(EventArgs eventArgs)
        {
            if (FocusCollectionWorkspaceCenter != null)
            {
                FocusCollectionWorkspaceCenter(this, eventArgs);
            }
        }

        protected virtual void OnFocusCollectionWorkspaceRight(EventArgs eventArgs)
        {
            if (FocusCollectionWorkspaceRight != null)
            {
                FocusCollectionWorkspaceRight(this, eventArgs);
            }
        }

        protected virtual void OnFocusCollectionWorkspaceBottom(EventArgs eventArgs)
        {
            if (FocusCollectionWorkspaceBottom != null)
            {
                FocusCollectionWorkspaceBottom(this, eventArgs);
            }
        }

        protected virtual void OnFocusCollectionWorkspaceLeft(EventArgs eventArgs)
        {
            if (FocusCollectionWorkspaceLeft != null)
            {
                FocusCollectionWorkspaceLeft(this, eventArgs);
            }
        }

        protected virtual void OnPersonNavEvent(EventArgs eventArgs)
        {
            if (PersonNavEvent != null)
            {
                PersonNavEvent(this, eventArgs);
            }
        }

        protected virtual void OnPersonNavReverseEvent(EventArgs eventArgs)
        {
            if (PersonNavReverseEvent != null)
            {
                PersonNavReverseEvent(this, eventArgs);
            }
        }

        /// <summary>
        /// Runs the ViewDetails hook, records ShowPersonTab as true in the shared settings, and
        /// sets the button back to the Normal state; Ctrl+PageUp and Ctrl+PageDown reach it too.
        /// </summary>
        private void _TabButtonSecondary_Click(object sender, EventArgs e)
        {
            ViewDetails();
            FTM.Shared.Settings.Default.ShowPersonTab = true;
            _TabButtonSecondary.State = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
        }

        /// <summary>
        /// Virtual with no body here, so the secondary tab only changes the setting and button
        /// state unless a derived class overrides it.
        /// </summary>
        protected virtual void ViewDetails()
        {
        }

        private void _TabButtonPrimary_Click(object sender, EventArgs e)
        {
        }

        private void _TabButtonPrimary_MouseDown(object sender, MouseEventArgs e)
        {
        }
        #endregion
    }
}
