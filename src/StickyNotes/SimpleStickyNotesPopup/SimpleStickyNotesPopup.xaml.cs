/*
 * Code-behind for a small sticky-note indicator. Clicking its link or image closes any popup
 * tooltip behavior on the image, works out a screen point beside the image and passes it to the
 * view model's show command.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FTM.Shared.Controls.WPFBehaviors;
using Microsoft.Practices.CompositeUI;
using System.Windows.Interactivity;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;

namespace FTM.UI.Common.StickyNotes.SimpleStickyNotesPopup
{
    public partial class SimpleStickyNotesPopup : UserControl
    {
        public SimpleStickyNotesPopup()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The tooltip is closed before the notes are shown so both are not open at once.
            var behavior = Interaction.GetBehaviors(imageTarget).FirstOrDefault() as PopupTooltipBehavior;
            if (behavior != null)
                behavior.ClosePopup();

            // Negating the image-space position of the screen origin gives the image's top-left in
            // screen coordinates. For example, an image at screen (500,200) yields (500,200),
            // which becomes (165,216) after the offset.
            var point = (Point)Vector.Multiply((Vector)imageTarget.PointFromScreen(new Point(0, 0)), -1);
            point.Offset(-335, 16);
            var viewModel = DataContext as IStickyNotesWidgetViewModel;
            viewModel?.ShowStickyNoteContent.Execute(point);
        }

        private void ImageMouseDown(object sender, MouseButtonEventArgs e)
        {
            Hyperlink_Click(sender, e);
        }
    }
}
