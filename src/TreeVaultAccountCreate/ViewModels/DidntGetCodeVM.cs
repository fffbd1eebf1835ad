/*
 * Holds the choice made after a verification code fails to arrive and exposes two display flags
 * for the view. Setting VerificationFailureOptions recomputes CanContinue before raising its own
 * change, and only the VerifyLater and SendNewCode options let the user continue.
 */
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.ViewModels;
using FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate;

namespace FTM.UI.Common.TreeVaultAccountCreate.ViewModels
{
    public class DidntGetCodeVM : ViewModelBase, ICanContinue, ICanCancelWaiting
    {
        private VerificationFailureOptions _verificationFailureOptions;
        private bool _canContinue;
        /// <summary>
        /// The verify-later choice is offered unless a caller sets this to false.
        /// </summary>
        private bool _showVerifyLaterOption = true;
        private bool _hidePhoneOption;
        public VerificationFailureOptions VerificationFailureOptions
        {
            get
            {
                return _verificationFailureOptions;
            }
            set
            {
                _verificationFailureOptions = value;
                UpdateCanContinue();
                RaisePropertyChanged(nameof(VerificationFailureOptions));
            }
        }
        public bool CanContinue
        {
            get
            {
                return _canContinue;
            }
            set
            {
                _canContinue = value;
                RaisePropertyChanged(nameof(CanContinue));
            }
        }

        public bool ShowVerifyLaterOption
        {
            get
            {
                return _showVerifyLaterOption;
            }
            set
            {
                _showVerifyLaterOption = value;
                RaisePropertyChanged(nameof(ShowVerifyLaterOption));
            }
        }
        public bool HidePhoneOption
        {
            get
            {
                return _hidePhoneOption;
            }
            set
            {
                _hidePhoneOption = value;
                RaisePropertyChanged(nameof(HidePhoneOption));
            }
        }

        public void UpdateCanContinue()
        {
            // Any option other than these two leaves CanContinue false and the step blocked.
            CanContinue = VerificationFailureOptions == VerificationFailureOptions.VerifyLater || VerificationFailureOptions == VerificationFailureOptions.SendNewCode;
        }

        public void CancelWaiting()
        {
        }

    }
}
