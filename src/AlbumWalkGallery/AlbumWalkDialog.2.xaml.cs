/*
 * Closes the dialog when its ICloseable data context raises CloseRequest, passing the request's
 * bool on as DialogResult; the subscription follows the data context as it changes.
 */
using System.Windows;
using FTM.Shared.Controls;

namespace FTM.UI.Common.AlbumWalkGallery
{
    /// <summary>
    /// Interaction logic for AlbumWalkDialog.xaml
    /// </summary>
    public partial class AlbumWalkDialog : Window
    {
        public AlbumWalkDialog()
        {
            InitializeComponent();
            DataContextChanged += AlbumWalkDialog_DataContextChanged;
        }

        private void AlbumWalkDialog_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ICloseable oldViewModel)
            {
                oldViewModel.CloseRequest -= OnCloseRequest;
            }

            if (e.NewValue is ICloseable newViewModel)
            {
                // Removing first keeps the handler attached only once, even if this context was
                // already subscribed.
                newViewModel.CloseRequest -= OnCloseRequest;
                newViewModel.CloseRequest += OnCloseRequest;
            }
        }

        private void OnCloseRequest(object sender, bool e)
        {
            // Setting DialogResult needs a window shown modally with ShowDialog.
            DialogResult = e;
            Close();
        }
    }
}
