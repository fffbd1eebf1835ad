using FTM.Shared.Services.MessageBoxService;
using FTM.Shared.ViewModels;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace FTM.UI.Common.CustomMessageBoxes
{
    /// <summary>
    /// Footer content for a privacy statement popup. IsOpen follows hover over the trigger, and
    /// StaysOpen follows hover over the popup itself.
    /// </summary>
    public class PrivacyStatementViewModel : ViewModelBase, IMessageBoxContentViewModel
    {
        private bool _isOpen;
        private bool _staysOpen;

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                RaisePropertyChanged("IsOpen");
            }
        }

        public bool StaysOpen
        {
            get { return _staysOpen; }
            set
            {
                _staysOpen = value;
                RaisePropertyChanged("StaysOpen");
            }
        }

        private static CustomPopupPlacement[] PopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            // Centers the popup horizontally over the target and puts it above, with a 10-unit
            // gap. For example, a 200-wide target and a 100-wide, 50-high popup give the point
            // (50, -60). The offset argument is ignored.
            var popupPlacement = new CustomPopupPlacement(new Point((targetSize.Width / 2) - (popupSize.Width / 2), -popupSize.Height - 10), PopupPrimaryAxis.None);
            return new[] { popupPlacement };
        }

        public CustomPopupPlacementCallback PopupPlacementCallback
        {
            get { return PopupPlacement; }
        }
        /// <summary>
        /// Invokes the display of the ToolTip while the mouse cursor is ontop of a display.
        /// </summary>
        public ICommand ShowToolTip
        {
            get
            {
                // Commands are created once and cached under their name by the base class. Later
                // reads return the same instance, which keeps bindings stable.
                return Get<ICommand>("ShowToolTip") ??
                    CreateCommand(OnShowToolTip, "ShowToolTip");
            }
        }

        private void OnShowToolTip()
        {
            IsOpen = true;
        }

        /// <summary>
        /// Invokes the hiding of the ToolTip while the mouse cursor leaves the display.
        /// </summary>
        public ICommand HideToolTip
        {
            get
            {
                return Get<ICommand>("HideToolTip") ??
                    CreateCommand(OnHideToolTip, "HideToolTip");
            }
        }

        private void OnHideToolTip()
        {
            IsOpen = false;
        }

        /// <summary>
        /// Invokes to the StaysOpen while mouse cursor is ontop of the ToolTip.
        /// </summary>
        public ICommand MouseEnter
        {
            get
            {
                return Get<ICommand>("MouseEnter") ??
                    CreateCommand(OnMouseEnter, "MouseEnter");
            }
        }

        /// <summary>
        /// Keeps the popup open while the mouse is over it, so that leaving the trigger element
        /// alone does not close it.
        /// </summary>
        private void OnMouseEnter()
        {
            StaysOpen = true;
        }

        /// <summary>
        /// Invokes to the hiding of ToolTip while mouse cursor leaves the ToolTip.
        /// </summary>
        public ICommand MouseLeave
        {
            get
            {
                return Get<ICommand>("MouseLeave") ??
                    CreateCommand(OnMouseLeave, "MouseLeave");
            }
        }

        private void OnMouseLeave()
        {
            StaysOpen = false;
        }
    }
}
