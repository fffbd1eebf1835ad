namespace FTM.UI.Common.CustomMessageBoxes
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DoNotShowAgain.xaml
    /// </summary>
    public partial class DoNotShowAgain : UserControl
    {
        /// <summary>
        /// Layout and bindings are defined entirely in DoNotShowAgain.xaml.
        /// </summary>
        public DoNotShowAgain()
        {
            this.InitializeComponent();
        }
    }
}
