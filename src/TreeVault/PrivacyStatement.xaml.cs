/*
 * Backs the privacy statement view with a view model holding two popup flags, each raising a
 * change notification for binding. IsOpen is switched by the ShowToolTip and HideToolTip commands,
 * and StaysOpen by MouseEnter and MouseLeave. The view model also supplies a placement callback
 * that puts the popup centred above its target.
 */
namespace FTM.UI.Common.TreeVault
{
    using FTM.Shared.ViewModels;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for PrivacyStatement.xaml
    /// </summary>
    public partial class PrivacyStatement
    {
        #region Constructors

        public PrivacyStatement()
        {
            this.InitializeComponent();

            // Each view gets its own view model, so popup state is not shared between instances.
            this.DataContext = new PrivacyStatementVm();
        }

        #endregion Constructors
    }

    public class PrivacyStatementVm : ViewModelBase
    {
        #region Private Fields

        private bool _isOpen;

        private bool _staysOpen;

        #endregion Private Fields

        #region Properties

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                this.RaisePropertyChanged("IsOpen");
            }
        }

        public bool StaysOpen
        {
            get { return _staysOpen; }
            set
            {
                _staysOpen = value;
                this.RaisePropertyChanged("StaysOpen");
            }
        }

        #region PopupPlacement

        /// <summary>
        /// For example, a 200-wide target and a 100 by 50 popup give the offset (50, -60). That
        /// centres the popup horizontally and leaves a 10-unit gap above the target; only this one
        /// placement is offered, with no primary axis.
        /// </summary>
        private static CustomPopupPlacement[] PopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement placement1 =
                new CustomPopupPlacement(new Point((targetSize.Width / 2 - popupSize.Width / 2), -popupSize.Height - 10),
                    PopupPrimaryAxis.None);

            return new[] { placement1 };
        }

        /// <summary>
        /// Exposed as a property so the popup's CustomPopupPlacementCallback can be bound to it.
        /// </summary>
        public CustomPopupPlacementCallback PopupPlacementCallback => PopupPlacement;

        #endregion PopupPlacement

        #endregion Properties

        #region ICommands

        #region ShowToolTip ICommand

        public ICommand ShowToolTip
        {
            // Returns the command already stored under this name, or otherwise creates one with
            // that name. The other three commands follow the same pattern.
            get { return this.Get<ICommand>("ShowToolTip") ?? this.CreateCommand(OnShowToolTip, "ShowToolTip"); }
        }

        private void OnShowToolTip()
        {
            IsOpen = true;
        }

        #endregion ShowToolTip ICommand

        #region HideToolTip ICommand

        public ICommand HideToolTip
        {
            get { return this.Get<ICommand>("HideToolTip") ?? this.CreateCommand(OnHideToolTip, "HideToolTip"); }
        }

        private void OnHideToolTip()
        {
            IsOpen = false;
        }

        #endregion HideToolTip ICommand

        #region MouseEnter ICommand

        public ICommand MouseEnter
        {
            get { return this.Get<ICommand>("MouseEnter") ?? this.CreateCommand(OnMouseEnter, "MouseEnter"); }
        }

        private void OnMouseEnter()
        {
            StaysOpen = true;
        }

        #endregion MouseEnter ICommand

        #region MouseLeave ICommand

        public ICommand MouseLeave
        {
            get { return this.Get<ICommand>("MouseLeave") ?? this.CreateCommand(OnMouseLeave, "MouseLeave"); }
        }

        private void OnMouseLeave()
        {
            StaysOpen = false;
        }

        #endregion MouseLeave ICommand

        #endregion ICommands
    }
}
