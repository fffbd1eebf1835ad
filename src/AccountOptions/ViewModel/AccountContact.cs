/*
 * Holds one account contact, either an email address or a phone number, for display in a bindable
 * list. The email constructor stores the address as the name. The phone constructor chains to it
 * with an empty name, then switches the type to Phone and stores the code and number. Name and
 * Status are computed on each read, so the setters of the values they derive from also raise
 * change notifications for them.
 */
using Sync.SMK;
using FTM.Shared.ViewModels;
using System;

namespace FTM.UI.Common.AccountOptions.ViewModel
{
    public class AccountContact : ViewModelBase
    {

        public AccountContact(string name, bool verified, bool isPrimary = false)
        {

            _name = name;
            IsPrimary = isPrimary;
            IsVerified = verified;
            ContactType = AccountContactType.Email;
        }
        /// <summary>
        /// Chaining runs the email constructor first, so ContactType is Email until this body sets
        /// it to Phone. The empty name is never shown, because Name formats the phone number for
        /// phone contacts.
        /// </summary>
        public AccountContact(string countryCode, string phoneNumber, bool verified, bool isPrimary = false) :
            this("", verified, isPrimary)
        {
            CountryCode = countryCode;
            PhoneNumber = phoneNumber;
            ContactType = AccountContactType.Phone;
        }
        
        private string _name;
        public string Name
        {
            get
            {
                // For phone contacts the stored name is ignored and the display text is rebuilt
                // from CountryCode plus PhoneNumber on every read.
                if(ContactType == AccountContactType.Email)
                    return _name;
                else // phone only
                    return FormatNameAsPhoneNumber(FullPhoneNumber);
            }
        }

        public string Status
        {
            get
            {
                // Primary takes precedence, so a primary contact reads "Primary" whether or not it
                // is verified.
                if (IsPrimary)
                    return "Primary";
                if(!IsVerified)
                    return "Not Verified";
                return "Verified";
            }
        }
        private bool _isPrimary;
        public bool IsPrimary
        {
            get
            {
                return _isPrimary;
            }
            set
            {
                _isPrimary = value;
                RaisePropertyChanged("IsPrimary");
            }
        }

        private bool _isVerified;
        public bool IsVerified
        {
            get
            {
                return _isVerified;
            }
            set
            {
                _isVerified = value;
                RaisePropertyChanged("IsVerified");
                // Status depends on IsVerified, so bindings to it are told to refresh as well.
                RaisePropertyChanged("Status");
            }
        }




        private AccountContactType _contactType;
        public AccountContactType ContactType
        {
            get => _contactType;
            protected set
            {
                _contactType = value;
                RaisePropertyChanged("ContactType");
            }
        }

        private string _countryCode;
        private string _phoneNumber;

        public string CountryCode {
            get => _countryCode;
            set
            {
                _countryCode = value;
                RaisePropertyChanged("CountryCode");
                // Name for phone contacts is built from this value, so its bindings must refresh
                // too.
                RaisePropertyChanged("Name");
            }
        }
        public string PhoneNumber {
            get => _phoneNumber;
            set
            {
                _phoneNumber = value;
                RaisePropertyChanged("PhoneNumber");
                RaisePropertyChanged("Name");
            }
        }
        public string FullPhoneNumber
        {
            get
            {
                return CountryCode + PhoneNumber;
            }
        }

        /// <summary>
        /// Splits the number from the right into groups of 2, 2, 3 and 3 characters, with the rest
        /// as a leading prefix; e.g. "441234567890" becomes "44 123 456 78 90". A number shorter
        /// than 10 characters makes a Substring call throw, so it comes back unchanged from the
        /// catch.
        /// </summary>
        private string FormatNameAsPhoneNumber(string number)
        {
            try
            {
                string xx = number.Substring(number.Length - 2);
                string xxxx = number.Substring(number.Length - 4, 2);
                string xxx = number.Substring(number.Length - 7, 3);
                string extraDigits = "";
                if (number.Length >= 10)
                {
                    extraDigits = number.Substring(number.Length - 10, 3) + " ";
                }
                string xxxxxx = number.Substring(0, number.Length - 10);
                return xxxxxx + " " + extraDigits + xxx + " " + xxxx + " " + xx;
            }
            catch (Exception )
            {

            }
            return number;
        }

    }
}
