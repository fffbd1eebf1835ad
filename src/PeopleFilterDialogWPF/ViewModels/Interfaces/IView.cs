/*
 * Internal contract for anything exposing a WPF UIElement as its view.
 */
using System.Windows;

namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels.Interfaces
{
    interface IView
    {
        UIElement View { get;}
    }
}
