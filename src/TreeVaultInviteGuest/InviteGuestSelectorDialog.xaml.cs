/*
 * Code-behind for a window whose constructor only loads its XAML-defined content.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;
using System.Windows;
using Button = System.Windows.Controls.Button;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
    public partial class InviteGuestSelectorDialog : Window
    {
        public InviteGuestSelectorDialog()
        {
            InitializeComponent();
        }
    }
}
