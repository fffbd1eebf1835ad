/*
 * Turns a click on the hyperlink or the image into a navigation request carrying the view model's
 * current container ID, after closing the tooltip popup attached to the image.
 */
using System.Linq;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.Controls.WPFBehaviors;
using System.Windows.Interactivity;
using System.Windows;
using IStickyNotesWidgetViewModel = FTM.UI.Common.StickyNotes.SimpleStickyNotesPopup.IStickyNotesWidgetViewModel;

namespace FTM.UI.Common.StickyNotes.SimpleStickyNotesPopup
{
    public partial class SimpleStickyNotesPopup
    {

        public event System.Action<int> NavigateToStickyNotesViewRequest;

        public SimpleStickyNotesPopup()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var tooltip = Interaction.GetBehaviors(imageTarget).FirstOrDefault() as PopupTooltipBehavior;
            tooltip?.ClosePopup();
            
            // Only a positive container ID raises the request; an ID of zero or below, or a data
            // context of another type, still closes the tooltip but does nothing more.
            if (this.DataContext is IStickyNotesWidgetViewModel vm && vm.CurrentContainerID > 0)
            {
                this.NavigateToStickyNotesViewRequest?.Invoke(vm.CurrentContainerID);
            }
        }

        private void ImageMouseDown(object sender, MouseButtonEventArgs e)
        {
           // The image reuses the hyperlink handler, so both close the tooltip and navigate in the
           // same way.
           this.Hyperlink_Click(sender, e);
        }
    }
}
