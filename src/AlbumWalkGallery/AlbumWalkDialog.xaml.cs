/*
 * A WPF dialog window that closes itself when its data context asks it to, and keeps the view
 * model's selected gallery item in step with the list item the user acts on. When the data context
 * changes, the window unsubscribes from the old view model's CloseRequest event and subscribes to
 * the new one, as long as each implements ICloseable. On a close request, the boolean sent becomes
 * the dialog result. Two list item event handlers share the same selection logic for different
 * event argument types.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FTM.Shared.Controls;
using System.Windows.Markup;

namespace FTM.UI.Common.AlbumWalkGallery
{
    /// <summary>
    /// Lógica interna para AlbumWalkDialog.xaml
    /// </summary>
    public partial class AlbumWalkDialog : Window
    {
        public AlbumWalkDialog()
        {
            this.InitializeComponent();
            DataContextChanged += AlbumWalkDialog_DataContextChanged;
        }

        void AlbumWalkDialog_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching the old view model stops it from closing this window after it has been
            // replaced.
            var oldVM = e.OldValue as ICloseable;
            if (oldVM != null)
                oldVM.CloseRequest -= OnCloseRequest;

            var newVM = e.NewValue as ICloseable;
            if (newVM != null)
            {
                // Removing the handler before adding it keeps a single subscription even if this
                // view model was already attached, so one request does not run Close twice.
                newVM.CloseRequest -= OnCloseRequest;
                newVM.CloseRequest += OnCloseRequest;
            }
        }

        void OnCloseRequest(object sender, bool e)
        {
            // The boolean from the view model becomes the value ShowDialog returns to the caller.
            this.DialogResult = e;
            this.Close();
        }

        void EventSetter_OnHandler(object sender, RoutedEventArgs e)
        {
            var item = sender as ListBoxItem;
            if (item != null)
            {
                var itemData = item.DataContext as AWGalleryItemVM;
                if (itemData != null)
                {
                    var vm = DataContext as AlbumWalkDialogViewModel;
                    if (vm != null)
                        vm.SelectedGalleryItem = itemData;
                }
            }
        }
        /// <summary>
        /// This is the same selection logic as the handler above, for mouse button events on a list
        /// item.
        /// </summary>
        void EventSetter_OnHandler2(object sender, MouseButtonEventArgs e)
        {
            var item = sender as ListBoxItem;
            if (item != null)
            {
                var itemData = item.DataContext as AWGalleryItemVM;
                if (itemData != null)
                {
                    var vm = DataContext as AlbumWalkDialogViewModel;
                    if (vm != null)
                        vm.SelectedGalleryItem = itemData;
                }
            }
        }
    }
}
