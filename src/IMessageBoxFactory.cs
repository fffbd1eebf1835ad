/*
 * Abstracts showing a standard message box, with or without an icon, and returns its
 * MessageBoxResult.
 */
using System.Windows;

namespace FTM.UI.Common
{
    public interface IMessageBoxFactory
    {
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button);

        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
    }
}
