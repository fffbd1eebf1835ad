/*
 * Pairs a menu header with a RelayCommand that runs the given action, so a menu item can bind both
 * its text and its click behaviour.
 */
using System;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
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
