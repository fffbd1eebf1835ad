/*
 * Collects a password and its confirmation for a dialog, and closes that dialog with a true result
 * only when both are filled and equal. Each password setter raises the enable command's
 * can-execute change, so a bound button turns on or off as the user types.
 */
using System.Windows;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.ViewModel
{
  public class EnableEncryptionVM : ViewModelBase
  {
    private string _password;
    private string _confirmPassword;
    private bool _isShowPassword;

    public EnableEncryptionVM()
    {
    }

    public string Password
    {
      get { return _password; }
      set
      {
        _password = value;
        RaisePropertyChanged("Password");
        EnableCommand.RaiseCanExecuteChanged();
      }
    }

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
      // The command is created on first access, so the password setters also create it when they
      // raise RaiseCanExecuteChanged.
      get { return _enableCommand ?? (_enableCommand = new RelayCommand<Window>(EnableExecute, CanEnableExecute)); }
    }

    private void EnableExecute(Window window)
    {
      if (!EnableCommand.CanExecute(null))
      {
        return;
      }

      // Setting DialogResult on a window opened with ShowDialog closes it and returns true to the
      // code that opened it.
      window.DialogResult = true;
    }

    private bool CanEnableExecute(Window window)
    {
      if (string.IsNullOrWhiteSpace(ConfirmPassword) || string.IsNullOrWhiteSpace(Password))
      {
        return false;
      }

      // String.Equals compares ordinally and is case-sensitive, so "abc" against "ABC" keeps the
      // command disabled.
      return ConfirmPassword.Equals(Password);
    }
  }
}
