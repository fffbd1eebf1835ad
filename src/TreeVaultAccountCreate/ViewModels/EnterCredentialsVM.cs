/*
 * Collects the first and last name, email, password with confirmation, and birth date for a new
 * account. Every name, email and password setter recomputes CanContinue, while the IDataErrorInfo
 * indexer reports a localized message per field for the view. The month and year setters run
 * VerifyDate, which keeps the Days list and BirthDay consistent with the chosen month. Register in
 * AgreementControlVM later reads these values to build the registration call.
 */
using FTM.Shared.ViewModels;
using FTM.UI.Common.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Net.Mail;

namespace FTM.UI.Common.TreeVaultAccountCreate.ViewModels
{
    using System.ComponentModel;

    public class EnterCredentialsVM : ViewModelBase, ICanContinue, IDataErrorInfo
    {
        private string _firstName, _lastName, _email;
        private bool _canContinue;
        private string _password = "";
        private string _confirmPassword = "";

        /// <summary>
        /// Defaults to January 1 of the current year, which the initial Days range of 1 to 31
        /// matches.
        /// </summary>
        private int _birthDay = 1;
        private int _birthMonth = 1;
        private int _birthYear = DateTime.Now.Year;
        public EnterCredentialsVM()
        {
            Days = Enumerable.Range(1, 31);
        }
        public int BirthDay
        {
            get
            {
                return _birthDay;
            }
            // HasChanges is overwritten on every set, so it only tells whether the latest
            // assignment changed its field: a new FirstName followed by an unchanged LastName
            // leaves it false. Unlike month and year, setting the day does not run VerifyDate.
            set
            {
                HasChanges = _birthDay != value;
                _birthDay = value;
                RaisePropertyChanged(nameof(BirthDay));
            }
        }
        public int BirthMonth
        {
            get
            {
                return _birthMonth;
            }
            set
            {
                HasChanges = _birthMonth != value;
                _birthMonth = value;
                VerifyDate();
                RaisePropertyChanged(nameof(BirthMonth));
            }
        }

        /// <summary>
        /// Example: with BirthDay 31, setting BirthMonth to 4 gives DaysInMonth 30, so BirthDay
        /// resets to 1 (not 30) through its setter and Days becomes 1 to 30. DaysInMonth throws for
        /// a month outside 1 to 12 or a year outside 1 to 9999, and the empty catch then leaves day
        /// and list unchanged.
        /// </summary>
        private void VerifyDate()
        {
            try
            {
                var currentDays = DateTime.DaysInMonth(BirthYear, BirthMonth);
                if (BirthDay > currentDays)
                {
                    BirthDay = 1;
                }
                // The list is replaced and announced only when its length differs, so moving
                // between two 31-day months raises nothing.
                if (Days.Count() != currentDays)
                {
                    Days = Enumerable.Range(1, currentDays);
                    RaisePropertyChanged(nameof(Days));
                }
            }
            catch (Exception)
            {
            }
        }
        public int BirthYear
        {
            get
            {
                return _birthYear;
            }
            set
            {
                HasChanges = _birthYear != value;
                _birthYear = value;
                VerifyDate();
                RaisePropertyChanged(nameof(BirthYear));
            }
        }
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                HasChanges = _password != value;
                _password = value;
                UpdateCanContinue();
                RaisePropertyChanged(nameof(Password));
            }
        }
        public string ConfirmPassword
        {
            get
            {
                return _confirmPassword;
            }
            set
            {
                HasChanges = _confirmPassword != value;
                _confirmPassword = value;
                UpdateCanContinue();
                RaisePropertyChanged(nameof(ConfirmPassword));
            }
        }

        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                HasChanges = _firstName != value;
                _firstName = value;
                UpdateCanContinue();
                RaisePropertyChanged(nameof(FirstName));
            }
        }
        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                HasChanges = _lastName != value;
                _lastName = value;
                UpdateCanContinue();
                RaisePropertyChanged(nameof(LastName));
            }
        }
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                HasChanges = _email != value;
                _email = value;
                UpdateCanContinue();
                RaisePropertyChanged(nameof(Email));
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
        public bool HasChanges { get; set; }

        public IEnumerable<string> MonthNames
        {
            get
            {
                // AbbreviatedMonthNames has 13 entries and the last is empty for 12-month
                // calendars; the filter drops such blanks.
                IEnumerable<string> cultureValues = DateTimeFormatInfo.GetInstance(Thread.CurrentThread.CurrentUICulture).AbbreviatedMonthNames;
                cultureValues = cultureValues.Where(m => !string.IsNullOrWhiteSpace(m));
                return cultureValues;
            }
        }
        public IEnumerable<int> Years
        {
            get
            {
                var start = DateTime.Now;
                start = start.AddYears(-99);
                // Gives 100 consecutive years ending with the current one, Y-99 through Y for
                // current year Y, which includes the default BirthYear.
                return Enumerable.Range(start.Year, 100);
            }
        }
        public IEnumerable<int> Days { get; set; }
        public string Error
        {
            // No object-level error is reported; validation is per property through the indexer.
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                // Null means the field is valid; property names not listed in the switch never
                // report an error.
                var error = (string)null;

                switch (columnName)
                {
                    case "FirstName":
                        // A name needs at least two characters: "Al" passes, "A" fails. Spaces
                        // count, so "  " passes here although UpdateCanContinue rejects it.
                        if (string.IsNullOrEmpty(FirstName) || FirstName.Length < 2)
                        {
                            return CreateAccount.ErrorFirstName;
                        }
                        break;
                    case "LastName":
                        if (string.IsNullOrEmpty(LastName) || LastName.Length < 2)
                        {
                            return CreateAccount.ErrorLastName;
                        }
                        break;

                    case "Email":
                        if (!ValidatEmail(Email))
                        {
                            return CreateAccount.ErrorEmail;
                        }
                        break;
                    case "Password":
                        if (!IsGoodPassword(Password))
                        {
                            return CreateAccount.ErrorPassword;
                        }
                        break;
                    case "ConfirmPassword":
                        // A weak password flags the confirmation field too, even when both entries
                        // match.
                        if (ConfirmPassword != Password || !IsGoodPassword(Password))
                        {
                            return CreateAccount.ErrorConfirmPassword;
                        }
                        break;
                }
                return error;
            }
        }
        /// <summary>
        /// MailAddress throws for null, empty or malformed input, which is caught as false.
        /// Comparing Address with the input also rejects a display-name form, a name followed by an
        /// address in angle brackets: it parses, but Address holds only the bracketed part.
        /// </summary>
        private static bool ValidatEmail(string email)
        {
            try
            {
                var addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
        public void UpdateCanContinue()
        {
            // Mirrors the indexer's name and password rules, but the email only has to be
            // non-blank here; a bad format shows up only as an indexer error. Birth date plays no
            // part.
            CanContinue =
                !string.IsNullOrWhiteSpace(Email) &&
                !string.IsNullOrWhiteSpace(FirstName) &&
                !string.IsNullOrWhiteSpace(LastName) &&
                   FirstName?.Length > 1 &&
                   LastName?.Length > 1 &&
                   IsGoodPassword(Password) &&
                   Password == ConfirmPassword;
        }
        private bool IsGoodPassword(string pwd)
        {
            return PasswordVerifier.VerifyPassword(pwd);
        }
    }
}
