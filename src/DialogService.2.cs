/*
 * Lets a Window marked with the IsDialog attached property be driven by an IDialogViewModel in its
 * DataContext. Setting the property subscribes to the window's DataContextChanged, Loaded and
 * Closed events. It also records the view model against its window in a shared static dictionary,
 * which the model's close, hide and UI-thread requests use to find the window to act on. A
 * DataContext change moves the model subscriptions to the new model, Loaded hands the window
 * handle to the model and reports it shown, and Closed reports the close and drops the
 * subscriptions. Before the window loads, a non-zero OwnerHandle from the model makes the window
 * open centred over that owner.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace FTM.UI.Common
{
    public static class DialogService
    {
        /// <summary>
        /// Registered as an attached property for any DependencyObject, but the change callback
        /// acts only on Window instances; the default of false leaves a window untouched.
        /// </summary>
        public static readonly DependencyProperty IsDialogProperty = DependencyProperty.RegisterAttached("IsDialog", typeof(bool), typeof(DialogService), new FrameworkPropertyMetadata(false, OnIsDialogChanged));

        /// <summary>
        /// The request handlers receive only the view model as sender, so this lookup is how they
        /// reach the window. Entries are added on subscribe or DataContext change, and removed on
        /// unsubscribe, on a DataContext change away from the model, or on close.
        /// </summary>
        private static readonly Dictionary<IDialogViewModel, Window> RegisteredHandlers = new Dictionary<IDialogViewModel, Window>();

        /// <summary>
        /// Gets the value for the IsDialog property.
        /// If true, the window is acting as a dialog and can be 
        /// controlled using DialogResult and OnCloseRequest.
        /// </summary>
        [System.Windows.AttachedPropertyBrowsableForType(typeof(Window))]
        public static bool GetIsDialog(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDialogProperty);
        }

        /// <summary>
        /// Provides a secure method for setting the IsDialog property.  
        /// This dependency property indicates whether to override the close mechanism, making it possible 
        /// to raise an OnCloseRequest event which a ViewModel can listen to, and provide the dialog result.
        /// </summary>
        public static void SetIsDialog(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDialogProperty, value);
        }

        /// <summary>
        /// Handles changes to the IsDialog DependencyProperty.
        /// </summary>
        private static void OnIsDialogChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is Window window)
            {
                // Unsubscribing first keeps repeated or toggled values from stacking duplicate
                // event handlers, and setting the value to false therefore just detaches.
                Unsubscribe(window);

                if ((bool)e.NewValue)
                {
                    Subscribe(window);
                    if (window.DataContext is IDialogViewModel viewModel)
                    {
                        // This covers a DataContext that was already set before the property,
                        // because DataContextChanged was not yet subscribed when that context
                        // arrived.
                        SetWindowParameters(window, viewModel);
                    }
                }
            }
        }

        private static void Subscribe(Window window)
        {
            window.DataContextChanged += Window_DataContextChanged;
            window.Loaded += Window_Loaded;
            window.Closed += Window_Closed;

            // A view model already present gets its handlers now; later ones arrive through
            // Window_DataContextChanged.
            if (window.DataContext is IDialogViewModel viewModel)
            {
                AddViewModelHandlers(viewModel, window);
            }
        }

        private static void Unsubscribe(Window window)
        {
            window.DataContextChanged -= Window_DataContextChanged;
            window.Loaded -= Window_Loaded;
            window.Closed -= Window_Closed;

            if (window.DataContext is IDialogViewModel viewModel)
            {
                RemoveViewModelHandlers(viewModel);
            }
        }

        private static void AddViewModelHandlers(IDialogViewModel viewModel, Window window)
        {
            // The indexer overwrites any earlier window for the same model. Removing each handler
            // before adding it keeps a model registered twice from being handled twice per
            // request.
            RegisteredHandlers[viewModel] = window;
            viewModel.CloseRequest -= OnCloseRequest;
            viewModel.CloseRequest += OnCloseRequest;
            
            viewModel.InvokeInUIThreadRequest -= OnInvokeInUIThreadRequest;
            viewModel.InvokeInUIThreadRequest += OnInvokeInUIThreadRequest;
            
            if (viewModel is IHideableDialogViewModel hideableViewModel)
            {
                hideableViewModel.HideRequest -= OnInvokeHideRequest;
                hideableViewModel.HideRequest += OnInvokeHideRequest;
            }
        }

        private static void RemoveViewModelHandlers(IDialogViewModel viewModel)
        {
            RegisteredHandlers.Remove(viewModel);
            viewModel.CloseRequest -= OnCloseRequest;
            viewModel.InvokeInUIThreadRequest -= OnInvokeInUIThreadRequest;
            if (viewModel is IHideableDialogViewModel hideableViewModel)
            {
                hideableViewModel.HideRequest -= OnInvokeHideRequest;
            }
        }

        private static void OnCloseRequest(object sender, bool? dialogResult)
        {
            if (sender is IDialogViewModel viewModel && RegisteredHandlers.TryGetValue(viewModel, out var window) && window != null)
            {
                // Any exception from setting the result or closing is swallowed, so a close
                // request raises no error back to the view model.
                try
                {
                    // WPF throws InvalidOperationException when DialogResult is set on a window
                    // not opened with ShowDialog, so a modeless window is only closed.
                    if (IsWindowShowingAsDialog(window))
                    {
                        window.DialogResult = dialogResult;
                    }

                    window.Close();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        private static void OnInvokeInUIThreadRequest(object sender, Action action)
        {
            if (sender is IDialogViewModel viewModel && RegisteredHandlers.TryGetValue(viewModel, out var window) && window != null)
            {
                // Runs inline when already on the window's dispatcher thread; otherwise
                // Dispatcher.Invoke blocks the calling thread until the action has run on the UI
                // thread.
                if (window.Dispatcher.CheckAccess())
                {
                    action();
                    return;
                }
                window.Dispatcher.Invoke(action);
            }
        }

        private static void OnInvokeHideRequest(object sender, EventArgs e)
        {
            // Only models implementing IHideableDialogViewModel reach this. Hide does not raise
            // Closed, so the window and its subscriptions stay in place.
            if (sender is IHideableDialogViewModel viewModel && RegisteredHandlers.TryGetValue(viewModel, out var window) && window != null)
            {
                if (window.Dispatcher.CheckAccess())
                {
                    window.Hide();
                    return;
                }
                window.Dispatcher.Invoke(new Action(window.Hide));
            }
        }

        private static async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var window = (Window)sender;
            if (window.DataContext is IDialogViewModel dialog)
            {
                var helper = new WindowInteropHelper(window);
                // EnsureHandle returns the Win32 handle, creating it if needed, so the model has a
                // usable handle before OnDialogShown.
                dialog.Handle = helper.EnsureHandle();

                // Yielding posts the rest of the method back to the dispatcher, so OnDialogShown
                // and the focus restore run after the Loaded event has finished being raised
                // rather than inside it.
                await Task.Yield();
                dialog.OnDialogShown();
                // Refocuses the element WPF records as focused in the window's focus scope, if
                // there is one.
                FocusManager.GetFocusedElement(window)?.Focus();
            }
        }

        private static void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var window = (Window)sender;
            
            if (e.OldValue is IDialogViewModel oldViewModel)
            {
                // Only an old data context that is an IDialogViewModel has handlers to remove.
                RemoveViewModelHandlers(oldViewModel);
            }

            if (window.DataContext is IDialogViewModel viewModel)
            {
                AddViewModelHandlers(viewModel, window);
                // SetWindowParameters only acts while the window is not yet loaded, so a
                // DataContext swapped in later leaves the owner and position as they were.
                SetWindowParameters(window, viewModel);
            }
        }

        private static void SetWindowParameters(Window window, IDialogViewModel viewModel)
        {
            // WindowStartupLocation is read when the window is first shown, so setting it after
            // loading would have no effect. A zero OwnerHandle means no owner and leaves both
            // settings untouched.
            if (!window.IsLoaded && viewModel.OwnerHandle != IntPtr.Zero)
            {
                var ownerHelper = new WindowInteropHelper(window);
                ownerHelper.Owner = viewModel.OwnerHandle;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        private static void Window_Closed(object sender, EventArgs e)
        {
            var window = (Window)sender;
            if (window.DataContext is IDialogViewModel viewModel)
            {
                viewModel.OnDialogClosed();
            }
            // Unsubscribe also removes the dictionary entry after OnDialogClosed has run. The
            // IsDialog value itself stays set.
            Unsubscribe(window);
        }

        private static bool IsWindowShowingAsDialog(Window window)
        {
            // Reads WPF's non-public instance field _showingAsDialog by reflection. When the field
            // is not found the method answers true, and OnCloseRequest then sets DialogResult,
            // with any resulting exception swallowed by its catch.
            var fieldInfo = typeof(Window).GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fieldInfo == null)
            {
                return true;
            }

            return (bool)fieldInfo.GetValue(window);
        }
    }
}
