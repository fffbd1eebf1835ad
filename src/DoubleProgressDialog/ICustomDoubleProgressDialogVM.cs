/*
 * View model side of the double progress dialog: an image plus extra buttons placed left or right,
 * each having text and a command. AddButton takes the action to run; the second overload also
 * takes a predicate that decides whether the button can execute. Alignment defaults to right.
 */
using System;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using FTM.Shared.Interfaces;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.DoubleProgressDialog
{
    public enum CustomButtonAlignment
    {
        Left,
        Right
    }

    public interface ICustomButton
    {
        string Text { get; set; }

        ICommand ButtonCommand { get; }
    }

    public interface ICustomDoubleProgressDialogVM : ICustomDoubleProgress
    {
        BitmapSource Image { get; set; }
        void AddButton(string buttonText, Action buttonExecuteAction, CustomButtonAlignment alignment = CustomButtonAlignment.Right);
        void AddButton(string buttonText, Action buttonExecuteAction, Func<bool> buttonCanExecuteAction, CustomButtonAlignment alignment = CustomButtonAlignment.Right);
    }
}
