/*
 * View model for a verification code split over six entry boxes, with one property per box. Each
 * Code setter re-runs UpdateCanContinue, which allows continuing only when all six boxes hold
 * non-whitespace text. VerificationCode joins the boxes in order. The phone number is stored
 * unformatted and shown through FormatPhoneNumber. The didn't-get-code command runs the action
 * passed to the constructor.
 */
namespace FTM.UI.Common.TreeVaultAccountCreate.ViewModels
{
    using System;
    using System.Threading;
    using FTM.Shared.ViewModels;
    using FTM.Shared;

    public class VerificationCodeVM : ViewModelBase, ICanContinue, ICanCancelWaiting
    {
        private string _code1;
        private string _code2;
        private string _code3;
        private string _code4;
        private string _code5;
        private string _code6;
        private Action _action;
        private RelayCommand _dontGetCode;
        private string _phoneNumber;
        private string _countryCode;
        private bool _canContinue;
        private bool _isWaiting;
        private CancellationTokenSource _cts;

        /// <summary>
        /// The action may be null, in which case DontGetCodeExecuted does nothing.
        /// </summary>
        public VerificationCodeVM(Action didntGetCodeAction)
        {
            this._action = didntGetCodeAction;
        }

        public RelayCommand DontGetCode
        {
            get
            {
                // Created on first access and reused after that, so bindings always see the same
                // command instance.
                return this._dontGetCode ?? (this._dontGetCode = new RelayCommand(this.DontGetCodeExecuted));
            }
        }

        private void DontGetCodeExecuted()
        {
            if (this._action != null)
            {
                this._action();
            }
        }

        public string PhoneNumber
        {
            get
            {
                // Returns the formatted form, the same as PhoneNumberFormatted. The raw value is
                // only available through PhoneNumberUnformatted.
                return this.FormatPhoneNumber();
            }
            set
            {
                this._phoneNumber = value;
                this.RaisePropertyChanged(nameof(PhoneNumber));
                // Both display properties derive from the same field, so both are notified.
                this.RaisePropertyChanged(nameof(PhoneNumberFormatted));
            }
        }

        public string PhoneNumberUnformatted
        {
            get
            {
                return this._phoneNumber;
            }
        }

        public string PhoneNumberFormatted
        {
            get
            {
                return this.FormatPhoneNumber();
            }
        }

        private string FormatPhoneNumber()
        {
            var phoneToProcess = this._phoneNumber;
            try
            {
                // Only a number of exactly 10 characters is formatted, so "1234567890" becomes
                // "(123) 4567890"; other lengths come back unchanged. A null number makes Length
                // throw, the empty catch absorbs it, and null is returned.
                if (this._phoneNumber.Length == 10)
                {
                    phoneToProcess = "(" + this._phoneNumber.Substring(0, 3) 
                                         + ") " + this._phoneNumber.Substring(3);
                }
                else
                {
                    phoneToProcess = this._phoneNumber;
                }
            }
            catch
            {
            }
            
            return phoneToProcess;
        }

        public string CountryCode
        {
            get
            {
                return this._countryCode;
            }
            set
            {
                SetCountryCode(value);
            }
        }

        /// <summary>
        /// Raises CountryCode's change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        private void SetCountryCode(string code)
        {
            this._countryCode = code;
            this.RaisePropertyChanged(nameof(CountryCode));
        }

        public string Code1
        {
            get
            {
                return this._code1;
            }

            set
            {
                this._code1 = value;
                // CanContinue is recalculated before this box's change is announced, so it is
                // already current when listeners react.
                this.UpdateCanContinue();
                this.RaisePropertyChanged(nameof(Code1));
            }
        }

        public string Code2
        {
            get
            {
                return this._code2;
            }

            set
            {
                this._code2 = value;
                this.UpdateCanContinue();
                this.RaisePropertyChanged(nameof(Code2));
            }
        }

        public string Code3
        {
            get
            {
                return this._code3;
            }

            set
            {
                this._code3 = value;
                this.UpdateCanContinue();
                this.RaisePropertyChanged(nameof(Code3));
            }
        }

        public string Code4
        {
            get
            {
                return this._code4;
            }

            set
            {
                this._code4 = value;
                this.UpdateCanContinue();
                this.RaisePropertyChanged(nameof(Code4));
            }
        }

        public string Code5
        {
            get
            {
                return this._code5;
            }

            set
            {
                this._code5 = value;
                this.UpdateCanContinue();
                this.RaisePropertyChanged(nameof(Code5));
            }
        }

        public string Code6
        {
            get
            {
                return this._code6;
            }

            set
            {
                this._code6 = value;
                this.UpdateCanContinue();
                this.RaisePropertyChanged(nameof(Code6));
            }
        }

        public void UpdateCanContinue()
        {
            // Each box only has to hold non-whitespace text. Neither digits nor exactly one
            // character per box are required here.
            this.CanContinue = !string.IsNullOrWhiteSpace(this.Code1) && !string.IsNullOrWhiteSpace(this.Code2) && !string.IsNullOrWhiteSpace(this.Code3) && !string.IsNullOrWhiteSpace(this.Code4) && !string.IsNullOrWhiteSpace(this.Code5) && !string.IsNullOrWhiteSpace(this.Code6);
        }

        public bool CanContinue
        {
            get
            {
                return this._canContinue;
            }

            set
            {
                this._canContinue = value;
                this.RaisePropertyChanged(nameof(CanContinue));
            }
        }

        public string VerificationCode
        {
            get
            {
                // Null boxes add nothing, because C# string concatenation treats null as empty.
                // When CanContinue is true, all six boxes are non-empty.
                return this.Code1 + this.Code2 + this.Code3 + this.Code4 + this.Code5 + this.Code6;
            }
        }

        public bool IsWaiting
        {
            get
            {
                return this._isWaiting;
            }

            set
            {
                // Only stores the value and notifies; no logic in this class reads it.
                this._isWaiting = value;
                this.RaisePropertyChanged(nameof(IsWaiting));
            }
        }

        public CancellationTokenSource TokenSource
        {
            get
            {
                return _cts;
            }
        }

        public void CancelWaiting()
        {
        }
    }
}
