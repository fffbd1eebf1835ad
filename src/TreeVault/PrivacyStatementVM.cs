/*
 * Backs a popup with two notifying flags, IsOpen and StaysOpen, set by four parameterless
 * commands, plus a placement callback that positions the popup relative to its target.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.TreeVault
{
    public class PrivacyStatementVm : ViewModelBase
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

            // Centres the popup horizontally over the target with its bottom edge 10 units above
            // the target's top. Example: a 200-wide target and a 100 by 40 popup give the point
            // (50, -50).
            var xy = new CustomPopupPlacement(new Point(targetSize.Width / 2 - (popupSize.Width / 2), -popupSize.Height - 10),
                                                PopupPrimaryAxis.None);
            return new CustomPopupPlacement[] { xy };

        }

        public CustomPopupPlacementCallback PopupPlacementCallback
        {
            get
            {
                // Turns the static method into the delegate type a WPF Popup takes for custom
                // placement.
                return PopupPlacement;
            }
        }


        public ICommand ShowToolTip
        {
            get
            {
                // Falls back to CreateCommand with the handler whenever Get returns null.
                return Get<ICommand>() ??
                       CreateCommand(OnShowToolTip);
            }
        }

        private void OnShowToolTip()
        {
            IsOpen = true;
        }

        public ICommand HideToolTip
        {
            get
            {
                return Get<ICommand>() ??
                       CreateCommand(OnHideToolTip);
            }
        }

        private void OnHideToolTip()
        {
            IsOpen = false;
        }

        public ICommand MouseEnter
        {
            get
            {
                return Get<ICommand>() ??
                       CreateCommand(OnMouseEnter);
            }
        }

        private void OnMouseEnter()
        {
            // Entering sets StaysOpen and leaving clears it; neither changes IsOpen.
            StaysOpen = true;
        }

        public ICommand MouseLeave
        {
            get
            {
                return Get<ICommand>() ??
                       CreateCommand(OnMouseLeave);
            }
        }

        private void OnMouseLeave()
        {
            StaysOpen = false;
        }

    }
}
