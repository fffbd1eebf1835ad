/*
 * Attached properties that turn a WPF Window into a dialog driven by an IDialogViewModel, plus
 * flags for its icon and its minimize and maximize buttons. Setting IsDialog to true subscribes to
 * the window's DataContextChanged, Loaded and Closed events. It also uses a shared static map from
 * view model to window to route the view model's close, hide and run-on-UI-thread requests to that
 * window. Loaded gives the view model the native window handle and then reports the dialog as
 * shown. Closed reports it closed and detaches everything, and a DataContext swap moves the wiring
 * from the old view model to the new one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using FTM.UI.WindowCustomizer;

namespace FTM.UI.Common
{
    public static class DialogService
    {
        /// <summary>
        /// Shared by every dialog window, this maps each wired view model to its window so the
        /// static request handlers can find the target from the event sender. A view model wired to
        /// a second window overwrites the entry, and removal for either window drops the mapping.
        /// Entries are removed when the window closes, when IsDialog is cleared or when the
        /// DataContext changes.
        /// </summary>
        private static readonly Dictionary<IDialogViewModel, Window> RegisteredHandlers = new Dictionary<IDialogViewModel, Window>();

        public static readonly DependencyProperty IsDialogProperty = DependencyProperty.RegisterAttached("IsDialog", typeof(bool), typeof(DialogService), new FrameworkPropertyMetadata(false, OnIsDialogChanged));
        /// <summary>
        /// These three default to true, and WPF calls their callbacks only when the value actually
        /// changes.
        /// </summary>
        public static readonly DependencyProperty ShowIconProperty = DependencyProperty.RegisterAttached("ShowIcon", typeof(bool), typeof(DialogService), new PropertyMetadata(true, OnShowIconChanged));
        public static readonly DependencyProperty CanMinimizeProperty = DependencyProperty.RegisterAttached("CanMinimize", typeof(bool), typeof(DialogService), new PropertyMetadata(true, OnCanMinimizeChanged));
        public static readonly DependencyProperty CanMaximizeProperty = DependencyProperty.RegisterAttached("CanMaximize", typeof(bool), typeof(DialogService), new PropertyMetadata(true, OnCanMaximizeChanged));
        
        /// <summary>
        /// Designers offer this property only on Window elements; the change callback also ignores
        /// any target that is not a Window.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(Window))]
        public static bool GetIsDialog(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDialogProperty);
        }

        public static void SetIsDialog(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDialogProperty, value);
        }

        private static void OnIsDialogChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is Window window))
            {
                return;
            }

            // Detaching first means that setting true twice cannot double-subscribe, and setting
            // false leaves no handlers behind. Unsubscribe also drops the current view model's map
            // entry.
            Unsubscribe(window);

            if ((bool)e.NewValue)
            {
                Subscribe(window);

                // Owner and centering are applied here only if a view model is already the
                // DataContext; otherwise Window_DataContextChanged applies them later.
                if (window.DataContext is IDialogViewModel viewModel)
                {
                    SetWindowParameters(window, viewModel);
                }
            }
        }

        public static bool GetShowIcon(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowIconProperty);
        }

        public static void SetShowIcon(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowIconProperty, value);
        }

        private static void OnShowIconChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is Window window))
            {
                return;
            }
            // Only hiding is handled; setting the value back to true does not restore the icon.
            if ((bool)e.NewValue == false)
            {
                window.HideIcon();
            }
        }

        public static bool GetCanMinimize(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanMinimizeProperty);
        }

        public static void SetCanMinimize(DependencyObject obj, bool value)
        {
            obj.SetValue(CanMinimizeProperty, value);
        }

        private static void OnCanMinimizeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is Window window))
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                window.EnableMinimize();
            }
            else
            {
                window.DisableMinimize();
            }
        }

        public static bool GetCanMaximize(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanMaximizeProperty);
        }

        public static void SetCanMaximize(DependencyObject obj, bool value)
        {
            obj.SetValue(CanMaximizeProperty, value);
        }

        private static void OnCanMaximizeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is Window window))
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                window.EnableMaximize();
            }
            else
            {
                window.DisableMaximize();
            }
        }

        /// <summary>
        /// The window handlers are static, so the window passed as sender is the only state they
        /// need. View model wiring happens now only if the DataContext is already a dialog view
        /// model.
        /// </summary>
        private static void Subscribe(Window window)
        {
            window.DataContextChanged += Window_DataContextChanged;
            window.Loaded += Window_Loaded;
            window.Closed += Window_Closed;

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
            // Detaching before attaching keeps exactly one subscription per event. This matters
            // because this method runs from both Subscribe and DataContextChanged for the same
            // view model.
            RegisteredHandlers[viewModel] = window;
            viewModel.CloseRequest -= OnCloseRequest;
            viewModel.CloseRequest += OnCloseRequest;
            viewModel.InvokeInUIThreadRequest -= OnInvokeInUIThreadRequest;
            viewModel.InvokeInUIThreadRequest += OnInvokeInUIThreadRequest;

            // Hide requests exist only on IHideableDialogViewModel, so other view models get only
            // close and UI-thread routing.
            if (viewModel is IHideableDialogViewModel hideableDialogViewModel)
            {
                hideableDialogViewModel.HideRequest -= OnInvokeHideRequest;
                hideableDialogViewModel.HideRequest += OnInvokeHideRequest;
            }
        }

        private static void RemoveViewModelHandlers(IDialogViewModel viewModel)
        {
            RegisteredHandlers.Remove(viewModel);
            viewModel.CloseRequest -= OnCloseRequest;
            viewModel.InvokeInUIThreadRequest -= OnInvokeInUIThreadRequest;

            if (viewModel is IHideableDialogViewModel hideableDialogViewModel)
            {
                hideableDialogViewModel.HideRequest -= OnInvokeHideRequest;
            }
        }

        private static void OnCloseRequest(object sender, bool? dialogResult)
        {
            // Requests from a view model that is not in the map, such as one whose window has
            // already closed, are ignored.
            if (!(sender is IDialogViewModel viewModel) || !RegisteredHandlers.TryGetValue(viewModel, out var window) || window == null)
            {
                return;
            }

            // Any exception from setting the result or closing is discarded, so a close request
            // never raises an error back into the view model.
            try
            {
                // WPF throws if DialogResult is set on a window that was not opened with
                // ShowDialog, so the result is assigned only for modal windows. For a modeless
                // window the request just closes it.
                if (IsWindowShowingAsDialog(window))
                {
                    window.DialogResult = dialogResult;
                }

                window.Close();
            }
            catch
            {
            }
        }

        private static void OnInvokeInUIThreadRequest(object sender, System.Action action)
        {
            if (!(sender is IDialogViewModel viewModel) || !RegisteredHandlers.TryGetValue(viewModel, out var window) || window == null)
            {
                return;
            }

            // The action runs synchronously either way: directly when already on the UI thread, or
            // through Dispatcher.Invoke, which blocks the requesting thread until the action
            // finishes.
            if (window.Dispatcher.CheckAccess())
            {
                action.Invoke();
            }
            else
            {
                window.Dispatcher.Invoke(action);
            }
        }

        private static void OnInvokeHideRequest(object sender, System.EventArgs e)
        {
            if (!(sender is IHideableDialogViewModel viewModel) || !RegisteredHandlers.TryGetValue(viewModel, out var window) || window == null)
            {
                return;
            }

            // Hide is marshalled the same way as UI-thread actions, so a background caller waits
            // until the window is hidden.
            if (window.Dispatcher.CheckAccess())
            {
                window.Hide();
            }
            else
            {
                window.Dispatcher.Invoke(() => window.Hide());
            }
        }

        private static async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var window = (Window)sender;
            if (window.DataContext is IDialogViewModel dialog)
            {
                var interopHelper = new WindowInteropHelper(window);
                // EnsureHandle creates the native window handle if it does not exist yet, so the
                // view model always receives a non-zero handle here.
                dialog.Handle = interopHelper.EnsureHandle();

                // Yielding posts the rest of the method back to the dispatcher, so OnDialogShown
                // runs after the current Loaded processing completes rather than inside it.
                await Task.Yield();

                dialog.OnDialogShown();

                // Focus is moved back to the element the window's focus scope records as focused;
                // nothing happens if that is null.
                FocusManager.GetFocusedElement(window)?.Focus();
            }
        }

        private static void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var window = (Window)sender;
            // The old view model has to come from the event args because window.DataContext
            // already holds the new value.
            if (e.OldValue is IDialogViewModel oldViewModel)
            {
                RemoveViewModelHandlers(oldViewModel);
            }

            if (window.DataContext is IDialogViewModel viewModel)
            {
                AddViewModelHandlers(viewModel, window);

                SetWindowParameters(window, viewModel);
            }
        }

        private static void SetWindowParameters(Window window, IDialogViewModel viewModel)
        {
            // Owner and startup location only take effect before the window is shown, so
            // DataContext changes after loading leave them alone. A zero OwnerHandle sets no owner
            // and keeps the default startup location.
            if (!window.IsLoaded)
            {
                if (viewModel.OwnerHandle != System.IntPtr.Zero)
                {
                    var interopHelper = new WindowInteropHelper(window);
                    // The owner is a native handle rather than a WPF Window, so it is set through
                    // WindowInteropHelper.
                    interopHelper.Owner = viewModel.OwnerHandle;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }
        }

        private static void Window_Closed(object sender, System.EventArgs e)
        {
            var window = (Window)sender;
            if (window.DataContext is IDialogViewModel viewModel)
            {
                // OnDialogClosed runs before Unsubscribe, while the map still links the view model
                // to this window.
                viewModel.OnDialogClosed();
            }

            // Detaching removes the map entry, so the static dictionary stops referencing the
            // closed window. The IsDialog value itself stays true.
            Unsubscribe(window);
        }

        private static bool IsWindowShowingAsDialog(Window window)
        {
            // Window has no public member saying whether it was opened with ShowDialog, so WPF's
            // private flag is read via reflection. When the fallback returns true for a modeless
            // window, the exception from setting DialogResult is caught in OnCloseRequest.
            var field = typeof(Window).GetField("_showingAsDialog", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (field == null)
            {
                // Assume it's in a dialog as we cannot find the field.
                return true;
            }

            return (bool)field.GetValue(window);
        }
    }
}
