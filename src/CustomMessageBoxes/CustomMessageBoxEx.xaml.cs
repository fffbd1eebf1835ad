/*
 * WPF message box window that links itself to its view model and exposes IMessageBox operations
 * callable from any thread. Whenever the DataContext implements IMessageBoxContextRequired, the
 * window hands itself over, and a replaced context is detached by setting its MessageBox to null.
 * Each IMessageBox call runs directly when there is no dispatcher or the caller is already on its
 * thread, and is otherwise marshalled synchronously with Dispatcher.Invoke. ShowDialog returns the
 * button index stored by the Close(int?) call that ended the dialog.
 */
namespace FTM.UI.Common.CustomMessageBoxes
{
    using System;
    using System.Windows;
    using System.Windows.Interop;
    using FTM.Shared;
    using FTM.Shared.Services;
    using FTM.Shared.Services.MessageBoxService;
    using FTM.UI.WindowCustomizer;

    internal partial class CustomMessageBox : IMessageBox
    {
        /// <summary>
        /// Stays null when the window is closed any other way, such as from the title bar, so
        /// ShowDialog then returns null.
        /// </summary>
        private int? _resultButtonIndex;

        private System.Windows.Input.Cursor _lastCursor = System.Windows.Input.Cursors.Arrow;

        public CustomMessageBox()
        {
            this.InitializeComponent();
            WindowHelper.HideIcon(this);
            this.Icon = null;
            // A DataContext set in XAML during InitializeComponent reaches no handler yet, because
            // the handler is attached afterwards, so it is linked here.
            var messageBoxContextRequired = this.DataContext as IMessageBoxContextRequired;
            if (messageBoxContextRequired != null)
            {
                messageBoxContextRequired.MessageBox = this;
            }

            this.DataContextChanged += this.CustomMessageBoxEx_DataContextChanged;
        }

        private void CustomMessageBoxEx_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldMessageBoxContextRequired = e.OldValue as IMessageBoxContextRequired;
            if (oldMessageBoxContextRequired != null)
            {
                oldMessageBoxContextRequired.MessageBox = null;
            }

            var newMessageBoxContextRequired = e.NewValue as IMessageBoxContextRequired;
            if (newMessageBoxContextRequired != null)
            {
                newMessageBoxContextRequired.MessageBox = this;
            }
        }

        public bool IsClosed { get; private set; }

        protected override void OnClosed(EventArgs e)
        {
            this.IsClosed = true;
            base.OnClosed(e);
        }

        void IMessageBox.Close(int? resultButtonIndex)
        {
            if (this.Dispatcher?.CheckAccess() ?? true)
            {
                this.Close(resultButtonIndex);
            }
            else
            {
                this.Dispatcher.Invoke(() => this.Close(resultButtonIndex));
            }
        }

        int? IMessageBox.ShowDialog()
        {
            if (this.Dispatcher?.CheckAccess() ?? true)
            {
                // ShowDialog blocks until the window closes, so the result field is read only
                // after Close has stored it.
                this.ShowDialog();
                return this._resultButtonIndex;
            }
            else
            {
                int? res = null;
                this.Dispatcher.Invoke(() =>
                {
                    this.ShowDialog();
                    res = this._resultButtonIndex;
                });

                return res;
            }
        }

        void IMessageBox.Disable()
        {
            if (this.Dispatcher?.CheckAccess() ?? true)
            {
                this.Disable();
            }
            else
            {
                this.Dispatcher.Invoke(this.Disable);
            }
        }

        void IMessageBox.Enable()
        {
            if (this.Dispatcher?.CheckAccess() ?? true)
            {
                this.Enable();
            }
            else
            {
                this.Dispatcher.Invoke(this.Enable);
            }
        }

        /// <summary>
        /// Saves the current cursor so Enable can restore it, and greys the title-bar close button
        /// through the native window handle.
        /// </summary>
        private void Disable()
        {
            this._lastCursor = this.Cursor;
            this.Cursor = System.Windows.Input.Cursors.Wait;
            (this.DataContext as IMessageBoxViewModel)?.Buttons?.DisableAll();
            Win32Utils.EnableCloseButtonInTitleBar(new WindowInteropHelper(this).Handle, false);
        }

        private void Enable()
        {
            this.Cursor = this._lastCursor;
            (this.DataContext as IMessageBoxViewModel)?.Buttons?.EnableAll();
            Win32Utils.EnableCloseButtonInTitleBar(new WindowInteropHelper(this).Handle, true);
        }

        private void Close(int? resultButtonIndex)
        {
            // IsClosed is set in OnClosed, so a second Close(int?) throws instead of overwriting
            // the stored result.
            if (this.IsClosed)
            {
                throw new InvalidOperationException("MessageBox already closed!");
            }

            this._resultButtonIndex = resultButtonIndex;
            base.Close();
        }
    }
}
