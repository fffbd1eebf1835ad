/*
 * Gathers a phone number, its country dial code and a verification method for phone verification.
 * The constructor fills a fixed list of country name and dial code pairs and selects the first.
 * FullPhoneNumber joins the selected code and the typed number. Only PhoneNumber changes recompute
 * CanContinue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Shared.ViewModels;
using FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate;
using Sync.SMK.SSO.Services;

namespace FTM.UI.Common.TreeVaultAccountCreate.ViewModels
{
    public class EnterPhoneNumberVM : ViewModelBase, ICanContinue, ICanCancelWaiting
    {
        /// <summary>
        /// Length is counted on the raw text, so separators count: "555-123-45" is 10 characters
        /// and passes.
        /// </summary>
        const int minPhoneLength = 10;
        
        private Tuple<string, string> _countryCode;
        private string _phoneNumber;
        private VerificationMethod _verificationMethod;
        private bool _canContinue;


        public List<Tuple<string, string>> CountryCodes { get; }

        public EnterPhoneNumberVM()
        {
            // Item1 is the display name and Item2 the dial code; United States and Canada share
            // "+1".
            CountryCodes = new List<Tuple<string, string>> 
            { 
                Tuple.Create("United States", "+1"),
                Tuple.Create("Canada", "+1"),
                Tuple.Create("Australia", "+61"),
                Tuple.Create("United Kingdom", "+44"),
                Tuple.Create("Ukraine", "+38")
            };
            
            CountryCode = CountryCodes.First();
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

        public Tuple<string, string> CountryCode
        {
            get
            {
                return _countryCode;
            }
            set
            {
                _countryCode = value;
                RaisePropertyChanged(nameof(CountryCode));
            }
        }
        public VerificationMethod VerificationMethod
        {
            get
            {
                return _verificationMethod;
            }
            set
            {
                _verificationMethod = value;
                RaisePropertyChanged(nameof(VerificationMethod));
            }
        }

        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                _phoneNumber = value;
                UpdateCanContinue();
                RaisePropertyChanged(nameof(PhoneNumber));
            }
        }

        public string FullPhoneNumber
        {
            get
            {
                // Plain concatenation with no separator: "+44" and "1234567890" give
                // "+441234567890".
                return CountryCode.Item2 + PhoneNumber;
            }
        }

        public void UpdateCanContinue()
        {
            // Whitespace-only input fails even when it is 10 or more characters long.
            CanContinue = !string.IsNullOrWhiteSpace(PhoneNumber) && PhoneNumber.Length >= minPhoneLength;
        }
        
        public void CancelWaiting()
        {
        }

        public void ProcessPhoneNumber()
        {
        }

        internal void SetCountryCode(string countryCode)
        {
            // The first pair with a matching code wins, so "+1" always selects United States,
            // never Canada; a code not in the list sets CountryCode to null.
            CountryCode = CountryCodes.FirstOrDefault(cc => cc.Item2 == countryCode);
        }
    }
}
