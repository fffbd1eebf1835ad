/*
 * Window code-behind that opens an element's context menu on a left click, giving the menu the
 * element's item as DataContext and the window's DataContext as Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FTM.Shared.ViewModels;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
    public partial class TreeShareWindow : Window
    {
        public TreeShareWindow()
        {
            InitializeComponent();
        }

        private void More_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marked handled before the button check, so right and middle clicks are swallowed as
            // well.
            e.Handled = true;
            if (e.ChangedButton != MouseButton.Left) return;
            if (sender is FrameworkElement element && element.ContextMenu != null)
            {
                var cm = element.ContextMenu;
                cm.DataContext = element.DataContext;
                cm.Tag = DataContext;
                //place it at the bottom left of the image
                cm.PlacementTarget = element;
                // Left placement puts the menu's right edge at the element's left edge; the
                // offsets then move it down by the element's height and right by its width.
                cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                cm.VerticalOffset = element.ActualHeight;
                cm.HorizontalOffset = element.ActualWidth;
                cm.IsOpen = true;
            }
        }
    }
}
