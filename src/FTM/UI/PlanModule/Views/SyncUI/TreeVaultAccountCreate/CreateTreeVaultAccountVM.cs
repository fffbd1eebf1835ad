/*
 * Drives the account wizard by moving CurrentPage between its page view models, with each Continue
 * running the current page's step (a network call for some pages) and then choosing the next page
 * or reporting that the wizard is done. Registration and sign-in go through AgreementControlVM
 * with the cloud sync service. Phone codes go through PhoneProcessing with that service's user
 * profile service. The steps share one cancellation source, which CancelWaiting cancels. The
 * number a code was sent to is kept in fields, so the code check and a resend reuse it.
 * OperationInProgress is raised around every step, and both CanContinue and the window's closing
 * read it.
 */
using System;
using System.Threading;
using System.Windows;
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.UI.Common.TreeVaultAccountCreate;
using FTM.UI.Common.TreeVaultAccountCreate.ViewModels;
using Sync.SMK;

namespace FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate
{
    /// <summary>
    /// Host of the account pages. From StartPage.Default: credentials, agreement (registers and
    /// signs in), phone number, verification code, storage plan. AddPhoneNumber starts at the
    /// phone number; VerifyPhoneNumber at the code. Continue moves on when the page's
    /// CanContinue is true; the phone callback gets (country code, number, verified).
    /// </summary>
    public class CreateTreeVaultAccountVM : ViewModelBase
    {
        private readonly ICloudSyncService _cloudSyncService;
        private readonly StartPage _startPage;
        private readonly Action<string, string, bool> _phoneResult;
        /// <summary>
        /// Created anew at the start of every Continue; CancelWaiting cancels whichever step holds
        /// it last.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Compared by reference against the page view models in Continue, so a step runs only when
        /// it holds one of those instances.
        /// </summary>
        private object _currentPage;
        private bool _operationInProgress;
        private string _errorMessage;
        /// <summary>
        /// The country code and number stored by SetPhoneToVerify; the verification and resend
        /// steps read them, and the phone callback receives them.
        /// </summary>
        private string _countryCode;
        private string _phoneNumber;
        private RelayCommand<Window> _continueCommand;
        private RelayCommand<Window> _cancelCommand;

        public CreateTreeVaultAccountVM(ICloudSyncService cloudSyncService, StartPage startPage = StartPage.Default,
            Action<string, string, bool> phoneResult = null)
        {
            _cloudSyncService = cloudSyncService;
            _startPage = startPage;
            _phoneResult = phoneResult;
            EnterCredentialsVM = new EnterCredentialsVM();
            AgreementControlVM = new AgreementControlVM();
            EnterPhoneNumberVM = new EnterPhoneNumberVM();
            // The code page's way to the didn't-get-code page; the lambda reads DidntGetCodeVM
            // only when invoked, so it can be built before that property is assigned.
            VerificationCodeVM = new VerificationCodeVM(() => CurrentPage = DidntGetCodeVM);
            DidntGetCodeVM = new DidntGetCodeVM();
            StoragePlanVM = new TreeVaultStoragePlanVM();
            // Only AddPhoneNumber and VerifyPhoneNumber change the first page; NextAfterPhone
            // still ends the wizard after the phone steps for any value other than Default.
            switch (startPage)
            {
                case StartPage.AddPhoneNumber:
                    CurrentPage = EnterPhoneNumberVM;
                    break;
                case StartPage.VerifyPhoneNumber:
                    CurrentPage = VerificationCodeVM;
                    break;
                default:
                    CurrentPage = EnterCredentialsVM;
                    break;
            }
        }

        public EnterCredentialsVM EnterCredentialsVM { get; }

        public AgreementControlVM AgreementControlVM { get; }

        public EnterPhoneNumberVM EnterPhoneNumberVM { get; }

        public VerificationCodeVM VerificationCodeVM { get; }

        public DidntGetCodeVM DidntGetCodeVM { get; }

        public TreeVaultStoragePlanVM StoragePlanVM { get; }

        /// <summary>The plan chosen on the last page (no purchase is made here).</summary>
        public StoragePlan? ChosenPlan { get; private set; }

        public object CurrentPage
        {
            get => _currentPage;
            set
            {
                _currentPage = value;
                // Every page change clears the last error, so an error from one page does not
                // carry over to the next.
                ErrorMessage = string.Empty;
                RaisePropertyChanged(nameof(CurrentPage));
            }
        }

        public bool OperationInProgress
        {
            get => _operationInProgress;
            set
            {
                _operationInProgress = value;
                RaisePropertyChanged(nameof(OperationInProgress));
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public RelayCommand<Window> ContinueCommand =>
            _continueCommand ?? (_continueCommand = new RelayCommand<Window>(w => Continue(w), w => CanContinue()));

        public RelayCommand<Window> CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new RelayCommand<Window>(CancelExecute));

        /// <summary>
        /// The number whose code is asked for (the VerifyPhoneNumber start).
        /// </summary>
        public void SetPhoneToVerify(string countryCode, string phoneNumber)
        {
            _countryCode = countryCode;
            _phoneNumber = phoneNumber;
            VerificationCodeVM.CountryCode = countryCode;
            VerificationCodeVM.PhoneNumber = phoneNumber;
        }

        /// <summary>
        /// Lets the current page stop its own waiting if it implements ICanCancelWaiting, then
        /// cancels the token handed to the running network step.
        /// </summary>
        public void CancelWaiting()
        {
            (CurrentPage as ICanCancelWaiting)?.CancelWaiting();
            _cts?.Cancel();
        }

        private bool CanContinue()
        {
            // A page without ICanContinue yields null here, and null != false, so such pages can
            // always continue; only an explicit false blocks.
            return !OperationInProgress && (CurrentPage as ICanContinue)?.CanContinue != false;
        }

        /// <summary>
        /// Runs the current page's step; true when the wizard has finished (the window closes).
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Continue(Window window = null)
        {
            if (!CanContinue())
            {
                return false;
            }
            // A fresh source per step, so cancelling an earlier step does not affect this one.
            _cts = new CancellationTokenSource();
            OperationInProgress = true;
            var finished = false;
            try
            {
                if (CurrentPage == EnterCredentialsVM)
                {
                    // The credentials page only moves on; the next step reads its Email and
                    // Password.
                    CurrentPage = AgreementControlVM;
                }
                else if (CurrentPage == AgreementControlVM)
                {
                    // Register and LogIn return a pair: Item1 true on success, Item2 the message
                    // shown otherwise; a null result counts as failure and sets the error text to
                    // null.
                    var result = await AgreementControlVM.Register(_cloudSyncService, EnterCredentialsVM, _cts);
                    if (result?.Item1 == true)
                    {
                        // Sign-in is tried only after a successful registration; UserCreated stays
                        // true even when the sign-in that follows fails.
                        AgreementControlVM.UserCreated = true;
                        result = await AgreementControlVM.LogIn(_cloudSyncService, EnterCredentialsVM.Email, EnterCredentialsVM.Password, _cts);
                    }
                    if (result?.Item1 == true)
                    {
                        CurrentPage = EnterPhoneNumberVM;
                    }
                    else
                    {
                        ErrorMessage = result?.Item2;
                    }
                }
                else if (CurrentPage == EnterPhoneNumberVM)
                {
                    // The chosen country code loses its leading plus before sending, e.g. "+44"
                    // becomes "44", and SendCode stores it that way for the later steps.
                    await SendCode(EnterPhoneNumberVM.CountryCode.Item2.TrimStart('+'), EnterPhoneNumberVM.PhoneNumber, EnterPhoneNumberVM.VerificationMethod);
                }
                else if (CurrentPage == VerificationCodeVM)
                {
                    // The number is checked as the stored country code followed directly by the
                    // stored number, so the VerifyPhoneNumber start needs SetPhoneToVerify called
                    // before the first Continue.
                    var (success, message) = await PhoneProcessing.VerifyPhoneNumber(_cloudSyncService.SSOGetUserProfileService(),
                        _countryCode + _phoneNumber, VerificationCodeVM.VerificationCode, _cts);
                    if (success)
                    {
                        _phoneResult?.Invoke(_countryCode, _phoneNumber, true);
                        finished = NextAfterPhone();
                    }
                    else
                    {
                        ErrorMessage = message;
                    }
                }
                else if (CurrentPage == DidntGetCodeVM)
                {
                    // SendNewCode and GetAPhoneCall resend to the stored number by text or call
                    // and return to the code page; any other option reports the number as
                    // unverified and leaves the phone steps.
                    switch (DidntGetCodeVM.VerificationFailureOptions)
                    {
                        case VerificationFailureOptions.SendNewCode:
                            await SendCode(_countryCode, _phoneNumber, VerificationMethod.TextMessage);
                            break;
                        case VerificationFailureOptions.GetAPhoneCall:
                            await SendCode(_countryCode, _phoneNumber, VerificationMethod.PhoneCall);
                            break;
                        default:
                            _phoneResult?.Invoke(_countryCode, _phoneNumber, false);
                            finished = NextAfterPhone();
                            break;
                    }
                }
                else if (CurrentPage == StoragePlanVM)
                {
                    // The plan is only recorded, for the caller to read from ChosenPlan.
                    ChosenPlan = StoragePlanVM.StoragePlan;
                    finished = true;
                }
            }
            finally
            {
                // Runs even when a step throws, so closing and CanContinue are allowed again; the
                // exception itself still reaches the caller.
                OperationInProgress = false;
            }
            if (finished && window != null)
            {
                window.DialogResult = true;
            }
            return finished;
        }

        /// <summary>
        /// Asks for a code by the given method; on success that number becomes the one to verify
        /// and the code page is shown, otherwise the page stays and shows the message.
        /// </summary>
        private async System.Threading.Tasks.Task SendCode(string countryCode, string phoneNumber, VerificationMethod method)
        {
            var (success, message) = await PhoneProcessing.AddPhoneNumber(_cloudSyncService.SSOGetUserProfileService(),
                countryCode + phoneNumber, method, _cts);
            if (success)
            {
                SetPhoneToVerify(countryCode, phoneNumber);
                CurrentPage = VerificationCodeVM;
            }
            else
            {
                ErrorMessage = message;
            }
        }

        /// <summary>
        /// Only the full wizard goes on to the storage plan page; the phone-only starts end here,
        /// so Continue returns true.
        /// </summary>
        private bool NextAfterPhone()
        {
            if (_startPage == StartPage.Default)
            {
                CurrentPage = StoragePlanVM;
                return false;
            }
            return true;
        }

        private void CancelExecute(Window window)
        {
            // Stops any waiting step before closing the window with a false result; with no
            // window, only the waiting is stopped.
            CancelWaiting();
            if (window != null)
            {
                window.DialogResult = false;
            }
        }
    }
}
