/*
 * Pairs a header with a parameterless command that runs the given action when the menu item is
 * invoked.
 */
using System;
using System.Windows.Input;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    using Shared;
    using Shared.ViewModels;

    public class TreeShareMenuItemViewModel : ViewModelBase
    {
        public string Header { get; private set; }
        public ICommand MenuItemCommand { get; private set; }

        public TreeShareMenuItemViewModel(string header, Action itemAction)
        {
            Header = header;
            MenuItemCommand = new RelayCommand(itemAction);
        }
    }
}
