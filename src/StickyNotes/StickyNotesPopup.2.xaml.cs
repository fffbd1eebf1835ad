using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using FTM.Shared;
using FTM.UI.WindowCustomizer;

namespace FTM.UI.Common.StickyNotes
{
    public partial class StickyNotesPopup : Window
    {
        private bool _resizedByUser;
        private double _initialMaxHeight;

        internal StickyNotesPopup()
        {
            InitializeComponent();
            Loaded += StickyNotesPopup_Loaded;
            WindowHelper.SetOwner(this, FTMApplicationContext.Instance.MainForm);
            SizeChanged += StickyNotesPopup_SizeChanged;
            // Stored before the Loaded handler lifts MaxHeight to infinity, so
            // AdjustHeightToContent can reapply the XAML limit (480) later.
            _initialMaxHeight = MaxHeight;
        }

        /// <summary>
        /// Any size change after the first layout counts as a user resize, which stops the popup
        /// from regrowing when notes are added.
        /// </summary>
        private void StickyNotesPopup_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first SizeChanged comes from 0x0 when the window is laid out for the first time,
            // so it is not treated as a user resize.
            if (e.PreviousSize.Height == 0 && e.PreviousSize.Width == 0)
                return;

            _resizedByUser = true;
        }

        private StickyNoteGroupViewModel ViewModel
        {
            get { return (StickyNoteGroupViewModel)DataContext; }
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
        }

        // Does some internal hackery to get SizeToContent to behave as Width="Auto" and Height="Auto"
        // as you would expect by default (i.e., if we didn't have to suppor SizeToContent="Height" -- and control that explicitly here -- this code would not be needed).
        // The gist of what this does is to manually calculate the height of the content as we want, 
        // but do it in a way such that we can (temporarily) remove internal extra checks that WPF does internally
        // when SizeToContent="Height" and the user has manually resized the window (which we don't want, since when there's more stickynotes on the window, it's native behavior to make the window) 
        // bigger to fit the extra notes. Normally this extra check for SizeToContent="Height" is not needed, since even if user resizes the window
        // at one point, subsequent show, we set window.SizeToContent = SizeToContent.ManualSize (basically a no-op), recheck the SizeToContent = SizeToContent.Height to re-calculate the current best fit,
        // and set it back again to SizeToContent.Manual (also a no-op) but since we're covering these flags for SizeToContent, effectively it works as it should (i.e., the window will 
        // grow/expand downwards if more notes are added since user nevber manually changed the height)
        private async void StickyNotesPopup_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= StickyNotesPopup_Loaded;

            // Need to Yield await first since we need to wait for SizeChanged to be fired at least initially in StickyNotesPopup_SizeChanged to false that we haven be manually resized before overwriting the MaxHeight below
            await Task.Yield();

            // Once the window is shown, it keeps its size. Growth happens only through
            // AdjustHeightToContent.
            SizeToContent = SizeToContent.Manual;
            MaxHeight = Double.PositiveInfinity;
            // Clears the flag set by the initial layout SizeChanged events that ran before the
            // yield.
            _resizedByUser = false;

            var sourceCollection = list.ItemsSource as ObservableCollection<StickyNoteViewModel>;
            if (sourceCollection != null)
            {
                // The weak event manager keeps the collection from holding this window alive after
                // it closes.
                CollectionChangedEventManager.AddHandler(sourceCollection, OnSourceCollectionChanged);
            }
        }

        private async void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions or removals reflow the height, and only while the user has not
            // resized the window and it is visible.
            if (!_resizedByUser && IsVisible && (e.OldItems?.Count > 0 || e.NewItems?.Count > 0))
            {
                CollectionViewSource.GetDefaultView(list.ItemsSource).Refresh();

                // ApplicationIdle waits until the refreshed items are laid out, so the measured
                // height includes the new notes.
                await Dispatcher.InvokeAsync(AdjustHeightToContent, DispatcherPriority.ApplicationIdle);

                // The SizeChanged caused by AdjustHeightToContent sets the flag again, so it is
                // reset here. That keeps later note changes able to resize.
                _resizedByUser = false;
            }
        }

        private void AdjustHeightToContent()
        {
            // Temporarily restore the initial MaxHeight so that SizeToContent.Height recalculates the height
            // of the content within it, then release the limit again so the user can resize freely
            MaxHeight = _initialMaxHeight;
            // Switching to Height and then straight back to Manual makes WPF fit the height once
            // and then release control. The result is capped by the temporary MaxHeight.
            SizeToContent = SizeToContent.Height;
            SizeToContent = SizeToContent.Manual;
            MaxHeight = Double.PositiveInfinity;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Lets the view model detach from its sources when the popup goes away. The main form
            // is then activated so focus returns to it.
            ViewModel?.Release();
            FTMApplicationContext.Instance?.MainForm?.Activate();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null) 
            {
                var vm = element.DataContext as StickyNoteViewModel;
                if (vm != null)
                {
                    vm.MailToAuthor.Execute(null);
                    // Marked handled so the click on the author line does not bubble to other
                    // handlers.
                    e.Handled = true;
                }
            }
        }
    }
}
