/*
 * Shows the rollback history list in a window that closes itself when its ICloseable view model
 * raises CloseRequest, turning the event's bool into DialogResult.
 */
using System;
using System.Windows;
using FTM.Shared.Controls;
using FTM.UI.Common.HistoryTreeListView.Controls;

namespace FTM.UI.Common.ChangeLogControl
{
    /// <summary>
    /// Interaction logic for RollbackChangesDialog.xaml
    /// </summary>
    public partial class RollbackChangesDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RollbackChangesDialog"/> class.
        /// </summary>
        public RollbackChangesDialog()
        {
            InitializeComponent();

            var windowsInterop = new System.Windows.Interop.WindowInteropHelper(this);
            // Makes the first open Windows Forms form this window's owner, or gives no owner when
            // OpenForms is null.
            windowsInterop.Owner = System.Windows.Forms.Application.OpenForms?[0].Handle ?? IntPtr.Zero;
        }

        private void RollbackChangesDialog_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooks the replaced view model first, so it can no longer close this dialog.
            if (e.OldValue is ICloseable oldDialogViewModel)
            {
                oldDialogViewModel.CloseRequest -= OnCloseRequest;
            }

            if (e.NewValue is ICloseable newDialogViewModel)
            {
                newDialogViewModel.CloseRequest += OnCloseRequest;
            }
        }

        private void RollbackChangesDialog_Loaded(object sender, RoutedEventArgs e)
        {
            TreeHistoryListView.UpdateListViewColumns(historyListView._treeHistory);
        }

        private void OnCloseRequest(object sender, bool result)
        {
            // CloseRequest may come from a worker thread, and DialogResult must be set on the
            // window's dispatcher thread.
            if (!CheckAccess())
            {
                Dispatcher.Invoke(() => DialogResult = result);
                return;
            }

            DialogResult = result;
        }
    }
}
