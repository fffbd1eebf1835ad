/*
 * Builds the button view models of a message box once a box is attached through MessageBox, splits
 * them into left and right groups, and picks which button acts as cancel and which as default. The
 * constructor only stores the button infos and the requested cancel and default buttons, so
 * LeftButtons and RightButtons stay null until MessageBox is first set. Each assignment of
 * MessageBox rebuilds both lists, raises their change notifications and replaces the stored cancel
 * and default choices with the resolved ones, which the IMessageBoxButtonsViewModel members then
 * report.
 */
namespace FTM.UI.Common.CustomMessageBoxes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using FTM.Shared.Services;
    using FTM.Shared.Services.MessageBoxService;
    using FTM.Shared.ViewModels;

    using JetBrains.Annotations;

    public class ButtonsViewModel : ViewModelBase, IMessageBoxButtonsViewModel, IMessageBoxContextRequired
    {
        /// <summary>
        /// Kept in caller order; each rebuild numbers the buttons by this order.
        /// </summary>
        private readonly IEnumerable<ButtonInfo> _buttons;
        private ButtonInfo _cancelButton;
        private ButtonInfo _defaultButton;

        private IMessageBox _messageBox;
        private IEnumerable<ButtonViewModel> _leftButtons;
        private IEnumerable<ButtonViewModel> _rightButtons;
        public ButtonsViewModel(IEnumerable<ButtonInfo> buttons, ButtonInfo cancelButton = null, ButtonInfo defaultButton = null)
        {
            this._buttons = buttons ?? throw new ArgumentNullException(nameof(buttons));
            this._cancelButton = cancelButton;
            this._defaultButton = defaultButton;
        }

        [UsedImplicitly]
        public IMessageBox MessageBox
        {
            get { return this._messageBox; }
            set
            {
                this._messageBox = value;
                var leftButtons = new List<ButtonViewModel>();
                var rightButtons = new List<ButtonViewModel>();
                if (this._messageBox != null)
                {
                    // The index counts every button in _buttons order across both alignments, so a
                    // button's index does not depend on which side it lands on.
                    var i = 0;
                    foreach (var button in this._buttons)
                    {
                        var vm = new ButtonViewModel(this._messageBox, i++, button);
                        switch (button.Alignment)
                        {
                            case ButtonInfo.HorizontalAlignment.Left:
                                leftButtons.Add(vm);
                                break;
                            case ButtonInfo.HorizontalAlignment.Right:
                                rightButtons.Add(vm);
                                break;
                            default:
                                // Any alignment other than Left or Right aborts the assignment
                                // before the new lists are stored.
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }

                this.LeftButtons = leftButtons;
                this.RightButtons = rightButtons;

                // Fallback picks use this left-then-right order, not the input order: with
                // [OK(Right), Help(Left)] the list is Help, OK, so OK counts as the last button.
                var allButtons = this.LeftButtons.Concat(this.RightButtons).ToList();
                // A single button gets no implicit cancel role; it becomes cancel only when it was
                // requested explicitly.
                if (allButtons.Count > 1 || this._cancelButton != null)
                {
                    this._cancelButton = InitCancelButton(allButtons, this._cancelButton);
                }

                this._defaultButton = InitDefaultButton(allButtons, this._defaultButton);
            }
        }

        /// <summary>
        /// Marks and returns the requested cancel button if one of the built view models holds it
        /// (matched with ==), otherwise the last entry of allButtons; returns null when the list is
        /// empty.
        /// </summary>
        private static ButtonInfo InitCancelButton(IList<ButtonViewModel> allButtons, ButtonInfo cancelButton)
        {
            ButtonViewModel cancelButtonVM = null;
            if (cancelButton != null)
            {
                cancelButtonVM = allButtons.FirstOrDefault(x => x.Info == cancelButton);
            }

            if (cancelButtonVM == null)
            {
                cancelButtonVM = allButtons.LastOrDefault();
            }

            if (cancelButtonVM != null)
            {
                cancelButtonVM.IsCancel = true;
            }

            return cancelButtonVM?.Info;
        }

        /// <summary>
        /// Same lookup as InitCancelButton, but the fallback is the second-to-last button, or the
        /// only one when there is one: for Help(Left), OK(Right), Cancel(Right) the reversed list
        /// is Cancel, OK, Help, skipping one gives OK as default while Cancel is the cancel button.
        /// </summary>
        private static ButtonInfo InitDefaultButton(IList<ButtonViewModel> allButtons, ButtonInfo defaultButton)
        {
            ButtonViewModel defaultButtonVM = null;
            if (defaultButton != null)
            {
                defaultButtonVM = allButtons.FirstOrDefault(x => x.Info == defaultButton);
            }

            if (defaultButtonVM == null)
            {
                defaultButtonVM = allButtons.Reverse().Skip(allButtons.Count > 1 ? 1 : 0).FirstOrDefault();
            }

            if (defaultButtonVM != null)
            {
                defaultButtonVM.IsDefault = true;
            }

            return defaultButtonVM?.Info;
        }

        public IEnumerable<ButtonViewModel> LeftButtons
        {
            get { return this._leftButtons; }
            private set
            {
                this._leftButtons = value;
                this.RaisePropertyChanged(nameof(this.LeftButtons));
            }
        }

        public IEnumerable<ButtonViewModel> RightButtons
        {
            get { return this._rightButtons; }
            private set
            {
                this._rightButtons = value;
                this.RaisePropertyChanged(nameof(this.RightButtons));
            }
        }

        /// <summary>
        /// Both act only on the view models built by the last MessageBox assignment.
        /// </summary>
        void IMessageBoxButtonsViewModel.DisableAll()
        {
            foreach (var vm in this.LeftButtons.Concat(this.RightButtons))
            {
                vm.IsEnabled = false;
            }
        }

        void IMessageBoxButtonsViewModel.EnableAll()
        {
            foreach (var vm in this.LeftButtons.Concat(this.RightButtons))
            {
                vm.IsEnabled = true;
            }
        }

        IEnumerable<ButtonInfo> IMessageBoxButtonsViewModel.Buttons => this._buttons;

        ButtonInfo IMessageBoxButtonsViewModel.DefaultButton => this._defaultButton;

        ButtonInfo IMessageBoxButtonsViewModel.CancelButton => this._cancelButton;
    }
}
