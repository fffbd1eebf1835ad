/*
 * Pairs a menu caption with a command that passes its command parameter to the given action.
 */
using System;
using System.Windows.Input;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    using Shared;
    using Shared.ViewModels;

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
