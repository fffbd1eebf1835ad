/*
 * Code-behind of a WPF user control that only loads its XAML layout and holds no logic of its own.
 */
namespace FTM.UI.Common.CustomMessageBoxes
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ContentWithHeader.xaml
    /// </summary>
    public partial class ContentWithHeader : UserControl
    {
        public ContentWithHeader()
        {
            this.InitializeComponent();
        }
    }
}
