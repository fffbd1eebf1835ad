using System.ComponentModel;
using System.Windows;
using FTM.UI.Common.AccountOptions.ViewModel;

namespace FTM.UI.Common.AccountOptions.View
{
    /// <summary>
    /// Interaction logic for AccountOptionsWindow.xaml
    /// </summary>
    public partial class AccountOptionsWindow : Window
    {
        public AccountOptionsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closing the window stops the tabs' pending calls.
        /// </summary>
        private void this_Closing(object sender, CancelEventArgs e)
        {
            (DataContext as AccountOptionsVM)?.CancelAllTokens();
        }
    }
}
