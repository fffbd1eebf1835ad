/*
 * Code-behind for a dialog window whose content is built entirely from its XAML. The code only
 * builds that content and calls WindowHelper.HideIcon once the native window exists.
 */
using System.Windows.Controls;
using FTM.UI.WindowCustomizer;
using System;
using System.Windows;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
    /// <summary>
    /// Interaction logic for ContactListDialog.xaml
    /// </summary>

    public partial class ContactListDialog : Window
    {
        public ContactListDialog()
        {
            this.InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            WindowHelper.HideIcon(this);
        }
    }
}
