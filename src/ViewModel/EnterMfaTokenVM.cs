/*
 * Holds the token typed into a dialog; the close command sets the given window's DialogResult to
 * true, which in WPF closes a modally shown window.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using System.Windows;

namespace FTM.UI.Common.ViewModel
{
    public class EnterMfaTokenVM : ViewModelBase
    {
        private RelayCommand<Window> _sendToken;
        public RelayCommand<Window> CloseCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                return this._sendToken ?? (this._sendToken = new RelayCommand<Window>(this.CloseExecuted));
            }
        }

        public string Token { get; set; }

        private void CloseExecuted(Window w)
        {
            if (w != null)
            {
                w.DialogResult = true;
            }
        }
    }
}
