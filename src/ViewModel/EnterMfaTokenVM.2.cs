/*
 * Holds the token text that a dialog binds to, and closes that dialog with a true DialogResult
 * when the close command runs with a window.
 */
using System.Windows;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.ViewModel
{
  public class EnterMfaTokenVM : ViewModelBase
  {
    private RelayCommand<Window> _sendToken;

    public RelayCommand<Window> CloseCommand
    {
      get
      {
        return _sendToken ?? (_sendToken = new RelayCommand<Window>(CloseExecuted));
      }
    }

    public string Token { get; set; }

    private void CloseExecuted(Window w)
    {
      if (w != null)
        w.DialogResult = true;
    }
  }
}
