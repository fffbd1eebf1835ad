/*
 * Backs a dialog that collects a new password twice. Each edit of either field re-queries
 * EnableCommand, which is enabled only when both fields are non-blank and equal. Running the
 * command sets the passed window's DialogResult to true.
 */
using FTM.Shared;
using FTM.Shared.Controls.WPFValidation;
using FTM.Shared.ViewModels;
using System;
using System.Windows;

namespace FTM.UI.Common.ViewModel
{
    public class EnableEncryptionVM : ViewModelBase
    {
        public EnableEncryptionVM()
            : base()
        {

        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
                // Re-queries CanExecute so the bound button follows whether the two fields match.
                EnableCommand.RaiseCanExecuteChanged();
            }
        }


        private string _confirmPassword;
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                _confirmPassword = value;
                RaisePropertyChanged("ConfirmPassword");
                EnableCommand.RaiseCanExecuteChanged();
            }
        }

        private bool _isShowPassword;
        public bool IsShowPassword
        {
            get { return _isShowPassword; }
            set
            {
                _isShowPassword = value;
                RaisePropertyChanged("IsShowPassword");
            }
        }

        private RelayCommand<Window> _enableCommand;
        public RelayCommand<Window> EnableCommand
        {
            get
            {
                return _enableCommand ?? (_enableCommand = new RelayCommand<Window>(this.EnableExecute, this.CanEnableExecute));
            }
        }

        private void EnableExecute(Window window)
        {
            // Re-checks the rule in case the command is invoked directly; that check does not look
            // at the window argument.
            if (!EnableCommand.CanExecute(null))
            {
                return;
            }
            window.DialogResult = true;
        }

        private bool CanEnableExecute(Window window)
        {
            if (string.IsNullOrWhiteSpace(ConfirmPassword)
                || string.IsNullOrWhiteSpace(Password))
            {
                return false;
            }
            // string.Equals compares ordinally and case-sensitively, so "Abc" and "abc" keep the
            // command disabled; whitespace-only entries were already rejected above.
            return ConfirmPassword.Equals(Password);
        }
    }
}
