/*
 * Code-behind for a dialog window whose content and bindings come from its XAML. The code only
 * builds that content and calls WindowHelper.HideIcon once the native window exists.
 */
using FTM.Shared;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;
using FTM.UI.WindowCustomizer;
using System;
using System.Windows.Controls;

using System.Windows;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
    /// <summary>
    /// Interaction logic for SendInvitationEmailDialog.xaml
    /// </summary>

    public partial class SendInvitationEmailDialog : Window
    {
        public SendInvitationEmailDialog()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// OnSourceInitialized runs after the native window is created and before it is shown, so
        /// the helper works on an existing window.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            WindowHelper.HideIcon(this);
        }
    }
}
