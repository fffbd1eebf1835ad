using System;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.DoubleProgressDialog
{
    /// <summary>
    /// A button added to the double progress dialog: its text and a command that runs the given
    /// action, enabled while the can-execute function, when given, returns true.
    /// </summary>
    internal class CustomButtonVM : ViewModelBase, ICustomButton
    {
        public CustomButtonVM(string text, Action execute)
        {
            Text = text;
            ButtonCommand = new RelayCommand(execute);
        }

        public CustomButtonVM(string text, Action execute, Func<bool> canExecute)
        {
            Text = text;
            ButtonCommand = new RelayCommand(execute, canExecute);
        }

        public string Text
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ICommand ButtonCommand { get; }
    }
}
