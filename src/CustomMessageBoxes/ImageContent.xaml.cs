/*
 * Code-behind of a WPF user control that only loads its XAML layout and holds no logic of its own.
 */
namespace FTM.UI.Common.CustomMessageBoxes
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ImageContent.xaml
    /// </summary>
    public partial class ImageContent : UserControl
    {
        public ImageContent()
        {
            this.InitializeComponent();
        }
    }
}
