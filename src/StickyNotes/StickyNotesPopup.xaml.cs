/*
 * A tool window listing sticky notes that fits its height to the notes until its size changes,
 * after which it keeps that size. OnSourceInitialized records the starting size and disables
 * minimize and maximize; Loaded, after a yield, switches to manual sizing, lifts the height cap
 * and subscribes to list and view model changes. Those handlers refit the height through
 * AdjustHeightToContent while _resizedByUser is false, and RestoreSizeToDefault resets both the
 * size and the flag. Closing unsubscribes from the view model, releases it and reactivates the
 * main form.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using FTM.Shared;
using FTM.UI.WindowCustomizer;
using System.Threading.Tasks;

namespace FTM.UI.Common.StickyNotes
{
    public partial class StickyNotesPopup : Window
    {
        /// <summary>
        /// Win32 system command message ID, which ResizeHandler sends to hand the resize to the
        /// system.
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x0112;

        private bool _resizedByUser;
        /// <summary>
        /// Height cap from the markup, captured before Loaded lifts it, so AdjustHeightToContent
        /// can reapply it while fitting.
        /// </summary>
        private double _initialMaxHeight;
        /// <summary>
        /// Size that RestoreSizeToDefault returns to; taken when the window handle is created and
        /// again after each refit in OnItemsChanged.
        /// </summary>
        private Size _initialSize;

        internal StickyNotesPopup()
        {
            InitializeComponent();

            Loaded += StickyNotesPopup_Loaded;
            WindowHelper.SetOwner(this, FTMApplicationContext.Instance.MainForm);
            SizeChanged += StickyNotesPopup_SizeChanged;
            _initialMaxHeight = MaxHeight;
        }

        private StickyNoteGroupViewModel ViewModel => (StickyNoteGroupViewModel)DataContext;

        private void StickyNotesPopup_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every size change sets the flag, including ones made by code, so each place that
            // resizes on purpose clears it again afterwards.
            _resizedByUser = true;
        }

        internal void RestoreSizeToDefault()
        {
            Width = _initialSize.Width;
            Height = _initialSize.Height;
            _resizedByUser = false;
        }

        internal void OnPersonNameChanged()
        {
            ViewModel?.OnPersonNameChanged();
        }

        protected override void OnSourceInitialized(EventArgs e)
    {
            base.OnSourceInitialized(e);

        WindowHelper.DisableMinimize(this);
            WindowHelper.DisableMaximize(this);

        _initialSize = new Size(Width, Height);

            _resizedByUser = false;
        }

        private async void StickyNotesPopup_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the setup below run only once even if the window is loaded
            // again.
            Loaded -= StickyNotesPopup_Loaded;

            // Yield posts the rest of the handler back to the dispatcher, giving the initial
            // content-sized layout a chance to run before sizing becomes manual.
            await Task.Yield();

            SizeToContent = SizeToContent.Manual;
            MaxHeight = double.PositiveInfinity;
            // The sizing changes above may have set the flag, so it is cleared to keep automatic
            // fitting on.
            _resizedByUser = false;

            if (list.ItemsSource is INotifyCollectionChanged n)
            {
                // The weak event manager keeps the list's collection from holding a reference that
                // keeps the window alive.
                CollectionChangedEventManager.AddHandler(n, OnSourceCollectionChanged);
            }

            if (DataContext is StickyNoteGroupViewModel vm)
            {
                vm.ItemsChanged += OnItemsChanged;
            }
        }

        private async void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Once the size has changed, or while the window is hidden, item changes leave the
            // height alone.
            if (_resizedByUser || !IsVisible) return;

            if (e.OldItems?.Count > 0 || e.NewItems?.Count > 0)
            {
                System.Windows.Data.CollectionViewSource.GetDefaultView(list.ItemsSource).Refresh();
                // Fitting at ApplicationIdle waits until the refreshed list has laid out its new
                // items, so the measured height includes them.
                await Dispatcher.InvokeAsync(AdjustHeightToContent, DispatcherPriority.ApplicationIdle);
                // The refit's own size change set the flag, so it is cleared to allow the next
                // automatic refit.
                _resizedByUser = false;
            }
        }

        private void OnItemsChanged(object sender, EventArgs e)
        {
            if (!_resizedByUser)
            {
                AdjustHeightToContent();
                // The fitted size becomes the new default for RestoreSizeToDefault.
                _initialSize = new Size(Width, Height);
                _resizedByUser = false;
            }
        }

        private void AdjustHeightToContent()
        {
            // The cap applies only while WPF sizes to content: with a cap of 600, content 400 tall
            // gives 400 and content 900 tall gives 600, and lifting the cap afterwards lets the
            // user drag the window taller.
            MaxHeight = _initialMaxHeight;
            SizeToContent = SizeToContent.Height;
            SizeToContent = SizeToContent.Manual;
            MaxHeight = double.PositiveInfinity;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (ViewModel != null)
            {
                ViewModel.ItemsChanged -= OnItemsChanged;
                ViewModel.Release();
            }

            // Returns focus to the main form, which owns this window.
            FTMApplicationContext.Instance?.MainForm?.Activate();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element && element.DataContext is StickyNoteViewModel viewModel)
            {
                // Clicking the author text opens a mail link to the author; marking the event
                // handled keeps it from bubbling up, for example to the header's drag handler.
                viewModel.MailToAuthor.Execute(null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// A note shown in the popup has been read.
        /// </summary>
        private void Note_Loaded(object sender, RoutedEventArgs e)
        {
            ((sender as FrameworkElement)?.DataContext as StickyNoteViewModel)?.Read();
        }

        private void ResizeHandler(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var source = (HwndSource)PresentationSource.FromVisual(this);
            var rect = (FrameworkElement)sender;
            // Each resize grip's Tag holds its resize direction, which is passed as the system
            // command's parameter.
            var direction = (Win32Utils.ResizeDirection)rect.Tag;

            Cursor = rect.Cursor;
            // The grip's cursor is shown for the length of the SendMessage call and cleared once
            // it returns.
            Win32Utils.SendMessage(source.Handle, WM_SYSCOMMAND, (IntPtr)(int)direction, IntPtr.Zero);
            Cursor = null;
        }
    }
}
