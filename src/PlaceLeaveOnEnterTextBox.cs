/*
 * Place-name text box whose keys move focus on Enter, restore earlier text on Escape, and pass the
 * text to a shared map utility on F7 when an edition check holds. _origText is the Escape target:
 * setting Text replaces it, and while it is null the first other key press captures the current
 * text.
 */
using System.Windows.Forms;
using MyFamily.Shared;
using FTM.Shared;
using System.ComponentModel;

namespace FTM.UI.Common
{
    [ToolboxItem(false)]
    public class PlaceLeaveOnEnterTextBox : AutoCompleteTextBox<PlaceName>
    {
        private string _origText = null;
        private bool _leaveOnEnter = true;
        private bool _resetOnEscape = true;

        public PlaceLeaveOnEnterTextBox()

        {
        }

        /// <summary>
        /// Adding itself to the container means it is disposed along with the container.
        /// </summary>
        public PlaceLeaveOnEnterTextBox(IContainer container): this()
        {
            container.Add(this);
        }


        #region public properties

        public bool LeaveOnEnter
        {
            get { return _leaveOnEnter; }
            set { _leaveOnEnter = value; }
        }

        public bool ResetTextOnEscape
        {
            get { return _resetOnEscape; }
            set { _resetOnEscape = value; }
        }

        /// <summary>
        /// Setting Text also makes the value the Escape restore point.
        /// </summary>
        [Browsable(true)]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                _origText = value;
                base.Text = value;
            }
        }

        #endregion



        #region methods overridden

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // ContainsFocus keeps these keys from acting when the box is not focused.
            if (e.KeyCode == Keys.Return && _leaveOnEnter && ContainsFocus)
            {
                e.SuppressKeyPress = true; // handles the error sound which happens if suppressed in KeyPress
                e.Handled = true;
                System.Windows.Forms.SendKeys.Send("{TAB}");
            }
            else if (e.KeyCode == Keys.Escape && _resetOnEscape && ContainsFocus)
            {
                // Restoring goes through the Text setter, so the restored value stays the
                // baseline.
                this.Text = _origText;
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F7)
            {
                if (InstallerLib.RegistryManager.IsStarterEdition)
                {
                    FTM.Shared.Utils.OpenBingMapsInBrowser(this.Text);
                }
                e.Handled = true; // Prevents beep
            }
            else
            {
                // Captured only while null, so the baseline is the text before the first edit.
                if (_resetOnEscape && _origText == null)
                {
                    _origText = this.Text;
                }
                base.OnKeyDown(e);
            }
        }


        #endregion
    }
}
