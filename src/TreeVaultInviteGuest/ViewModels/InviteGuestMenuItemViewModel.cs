/*
 * Pairs a menu caption with a command that passes its parameter, such as the clicked email entry,
 * to the supplied action; both are set once.
 */
using System;
using System.Windows.Input;

using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    public class InviteGuestMenuItemViewModel : ViewModelBase
    {
        public string Name { get; private set; }

        public ICommand Command { get; private set; }

        public InviteGuestMenuItemViewModel(string menuItemName, Action<object> action)
        {
            Name = menuItemName;
            Command = new RelayCommand<object>(action);
        }
    }
}
