/*
 * Creates the privacy-statement control with a new PrivacyStatementVm as its data context, whose
 * commands drive its popup.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.Common.TreeVault
{
    /// <summary>
    /// Interaction logic for PrivacyStatement.xaml
    /// </summary>
    public partial class PrivacyStatement : UserControl
    {
        
        public PrivacyStatement()
        {
            InitializeComponent();
            this.DataContext = new PrivacyStatementVm();
        }
    }
}
