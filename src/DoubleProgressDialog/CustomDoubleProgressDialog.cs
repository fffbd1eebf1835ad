/*
 * Shows a modal window with two progress bars (total and current), header and body texts, an image
 * and left or right aligned buttons, all driven through a view model. Each text, value and flag
 * property of the window is a dependency property, and most of them have a change callback that
 * copies the new value into the view model held in ViewModel. Code on other threads reaches that
 * view model through Progress, which moves the read onto the dispatcher thread.
 * ShowDialogAndWaitTask opens the dialog modally and attaches a Loaded handler that awaits the
 * given task. After the dialog closes, it rethrows the task's first inner exception on the
 * caller's thread.
 */
using FTM.Shared.Interfaces;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace FTM.UI.Common.DoubleProgressDialog;

public partial class CustomDoubleProgressDialog : Window, ICustomDoubleProgressDialog, ICustomDoubleProgressDialogVM, ICustomDoubleProgress
{
    /// <summary>
    /// Holds the view model that the change callbacks write into. It has no callback of its own, so
    /// assigning a new view model does not copy values already set on the window into it.
    /// </summary>
    public static readonly DependencyProperty ViewModelProperty;

    public static readonly DependencyProperty ImageProperty;

    public static readonly DependencyProperty HeaderTextProperty;

    public static readonly DependencyProperty BoldText1Property;

    public static readonly DependencyProperty RegularText1Property;

    public static readonly DependencyProperty BoldText2Property;

    public static readonly DependencyProperty RegularText2Property;

    public static readonly DependencyProperty NoteTextProperty;

    public static readonly DependencyProperty TotalProgressTextProperty;

    public static readonly DependencyProperty TotalProgressValueProperty;

    public static readonly DependencyProperty TotalProgressMaxProperty;

    public static readonly DependencyProperty IsTotalProgressIndeterminateProperty;

    public static readonly DependencyProperty ProgressTextProperty;

    public static readonly DependencyProperty ProgressValueProperty;

    public static readonly DependencyProperty ProgressMaxProperty;

    public static readonly DependencyProperty IsProgressIndeterminateProperty;

    /// <summary>
    /// Has no change callback, so this flag stays on the window and is not sent to the view model.
    /// The same holds for IsSimpleOneProgressBar below.
    /// </summary>
    public static readonly DependencyProperty ShowCircularProgressProperty;

    public static readonly DependencyProperty IsSimpleOneProgressBarProperty;

    /// <summary>
    /// GetWindowLong index that reads and writes the window style bits.
    /// </summary>
    private const int GWL_STYLE = -16;

    /// <summary>
    /// Window style bit for the title bar system menu. OnLoaded clears it, which also removes the
    /// close button from the caption.
    /// </summary>
    private const int WS_SYSMENU = 524288;

    [DllImport("user32.dll", SetLastError = true)]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    /// <summary>
    /// Set by ShowDialogAndWaitTask and read by OnLoadedRunTask once the task has finished, to
    /// decide whether the dialog closes itself.
    /// </summary>
    private bool _closeAfterTask;

    public ICustomDoubleProgressDialogVM ViewModel
    {
        get
        {
            return (ICustomDoubleProgressDialogVM)GetValue(ViewModelProperty);
        }
        set
        {
            SetValue(ViewModelProperty, value);
        }
    }

    public BitmapSource Image
    {
        get
        {
            return (BitmapSource)GetValue(ImageProperty);
        }
        set
        {
            SetValue(ImageProperty, value);
        }
    }

    public string HeaderText
    {
        get
        {
            return (string)GetValue(HeaderTextProperty);
        }
        set
        {
            SetValue(HeaderTextProperty, value);
        }
    }

    public string BoldText1
    {
        get
        {
            return (string)GetValue(BoldText1Property);
        }
        set
        {
            SetValue(BoldText1Property, value);
        }
    }

    public string RegularText1
    {
        get
        {
            return (string)GetValue(RegularText1Property);
        }
        set
        {
            SetValue(RegularText1Property, value);
        }
    }

    public string BoldText2
    {
        get
        {
            return (string)GetValue(BoldText2Property);
        }
        set
        {
            SetValue(BoldText2Property, value);
        }
    }

    public string RegularText2
    {
        get
        {
            return (string)GetValue(RegularText2Property);
        }
        set
        {
            SetValue(RegularText2Property, value);
        }
    }

    public string NoteText
    {
        get
        {
            return (string)GetValue(NoteTextProperty);
        }
        set
        {
            SetValue(NoteTextProperty, value);
        }
    }

    public string TotalProgressText
    {
        get
        {
            return (string)GetValue(TotalProgressTextProperty);
        }
        set
        {
            SetValue(TotalProgressTextProperty, value);
        }
    }

    /// <summary>
    /// The value-type properties are registered without an explicit default, so they start at 0.0
    /// or false.
    /// </summary>
    public double TotalProgressValue
    {
        get
        {
            return (double)GetValue(TotalProgressValueProperty);
        }
        set
        {
            SetValue(TotalProgressValueProperty, value);
        }
    }

    public double TotalProgressMax
    {
        get
        {
            return (double)GetValue(TotalProgressMaxProperty);
        }
        set
        {
            SetValue(TotalProgressMaxProperty, value);
        }
    }

    public bool IsTotalProgressIndeterminate
    {
        get
        {
            return (bool)GetValue(IsTotalProgressIndeterminateProperty);
        }
        set
        {
            SetValue(IsTotalProgressIndeterminateProperty, value);
        }
    }

    public string ProgressText
    {
        get
        {
            return (string)GetValue(ProgressTextProperty);
        }
        set
        {
            SetValue(ProgressTextProperty, value);
        }
    }

    public double ProgressValue
    {
        get
        {
            return (double)GetValue(ProgressValueProperty);
        }
        set
        {
            SetValue(ProgressValueProperty, value);
        }
    }

    public double ProgressMax
    {
        get
        {
            return (double)GetValue(ProgressMaxProperty);
        }
        set
        {
            SetValue(ProgressMaxProperty, value);
        }
    }

    public bool IsProgressIndeterminate
    {
        get
        {
            return (bool)GetValue(IsProgressIndeterminateProperty);
        }
        set
        {
            SetValue(IsProgressIndeterminateProperty, value);
        }
    }

    public bool ShowCircularProgress
    {
        get
        {
            return (bool)GetValue(ShowCircularProgressProperty);
        }
        set
        {
            SetValue(ShowCircularProgressProperty, value);
        }
    }

    public bool IsSimpleOneProgressBar
    {
        get
        {
            return (bool)GetValue(IsSimpleOneProgressBarProperty);
        }
        set
        {
            SetValue(IsSimpleOneProgressBarProperty, value);
        }
    }

    /// <summary>
    /// The task that OnLoadedRunTask awaits; it is null until ShowDialogAndWaitTask is called.
    /// </summary>
    public System.Threading.Tasks.Task Task { get; private set; }

    /// <summary>
    /// Gets the ViewModel in a way, thread safe manner
    /// </summary>
    /// <returns><see cref="CustomDoubleProgressDialogVM"/> object of <see cref="ViewModel"/> property</returns>
    public ICustomDoubleProgress Progress
    {
        get
        {
            // A DependencyObject value may only be read on its owning thread, so a background
            // caller gets the view model through Dispatcher.Invoke. Invoke blocks until the lambda
            // has run, so vm is already filled in when it is returned.
            ICustomDoubleProgress vm = null;
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => { vm = ViewModel; });
            }
            else
            {
                vm = ViewModel;
            }
            return vm;
        }
    }

    /// <summary>
    /// Explicit interface member that hands the interface's Owner straight to Window.Owner.
    /// </summary>
    Window ICustomDoubleProgressDialog.Owner
    {
        get
        {
            return Owner;
        }
        set
        {
            Owner = value;
        }
    }

    /// <summary>
    /// Registers every dependency property once per type, before any instance exists.
    /// </summary>
    static CustomDoubleProgressDialog()
    {
        ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(ICustomDoubleProgressDialogVM), typeof(CustomDoubleProgressDialog));
        // Each callback below follows the same pattern. It finds the owning dialog, takes its
        // current view model and, if that is not null, writes the new value to the view model
        // property of the same name. A value set while ViewModel is null is kept only on the
        // window.
        ImageProperty = DependencyProperty.Register("Image", typeof(BitmapSource), typeof(CustomDoubleProgressDialog), new PropertyMetadata(null, delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null)
            {
                vm.Image = args.NewValue as BitmapSource;
            }
        }));
        HeaderTextProperty = DependencyProperty.Register("HeaderText", typeof(string), typeof(CustomDoubleProgressDialog), new PropertyMetadata(null, delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null)
            {
                vm.HeaderText = args.NewValue as string;
            }
        }));
        BoldText1Property = DependencyProperty.Register("BoldText1", typeof(string), typeof(CustomDoubleProgressDialog), new PropertyMetadata(null, delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null)
            {
                vm.BoldText1 = args.NewValue as string;
            }
        }));
        RegularText1Property = DependencyProperty.Register("RegularText1", typeof(string), typeof(CustomDoubleProgressDialog), new PropertyMetadata(null, delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null)
            {
                vm.RegularText1 = args.NewValue as string;
            }
        }));
        BoldText2Property = DependencyProperty.Register("BoldText2", typeof(string), typeof(CustomDoubleProgressDialog), new PropertyMetadata(null, delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null)
            {
                vm.BoldText2 = args.NewValue as string;
            }
        }));
        RegularText2Property = DependencyProperty.Register("RegularText2", typeof(string), typeof(CustomDoubleProgressDialog), new PropertyMetadata(null, delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null)
            {
                vm.RegularText2 = args.NewValue as string;
            }
        }));
        // Registered with no callback, so NoteText is never copied to the view model, and bindings
        // must read it from the window itself.
        NoteTextProperty = DependencyProperty.Register("NoteText", typeof(string), typeof(CustomDoubleProgressDialog));
        TotalProgressTextProperty = DependencyProperty.Register("TotalProgressText", typeof(string), typeof(CustomDoubleProgressDialog), new PropertyMetadata(null, delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null)
            {
                vm.TotalProgressText = args.NewValue as string;
            }
        }));
        TotalProgressValueProperty = DependencyProperty.Register("TotalProgressValue", typeof(double), typeof(CustomDoubleProgressDialog), new PropertyMetadata(delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            // The pattern check guards the unboxing cast, so a new value that is not a double is
            // ignored instead of throwing.
            if (vm != null && args.NewValue is double)
            {
                vm.TotalProgressValue = (double)args.NewValue;
            }
        }));
        TotalProgressMaxProperty = DependencyProperty.Register("TotalProgressMax", typeof(double), typeof(CustomDoubleProgressDialog), new PropertyMetadata(delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null && args.NewValue is double)
            {
                vm.TotalProgressMax = (double)args.NewValue;
            }
        }));
        IsTotalProgressIndeterminateProperty = DependencyProperty.Register("IsTotalProgressIndeterminate", typeof(bool), typeof(CustomDoubleProgressDialog), new PropertyMetadata(delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null && args.NewValue is bool)
            {
                vm.IsTotalProgressIndeterminate = (bool)args.NewValue;
            }
        }));
        ProgressTextProperty = DependencyProperty.Register("ProgressText", typeof(string), typeof(CustomDoubleProgressDialog), new PropertyMetadata(null, delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null)
            {
                vm.ProgressText = args.NewValue as string;
            }
        }));
        ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(double), typeof(CustomDoubleProgressDialog), new PropertyMetadata(delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null && args.NewValue is double)
            {
                vm.ProgressValue = (double)args.NewValue;
            }
        }));
        ProgressMaxProperty = DependencyProperty.Register("ProgressMax", typeof(double), typeof(CustomDoubleProgressDialog), new PropertyMetadata(delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null && args.NewValue is double)
            {
                vm.ProgressMax = (double)args.NewValue;
            }
        }));
        IsProgressIndeterminateProperty = DependencyProperty.Register("IsProgressIndeterminate", typeof(bool), typeof(CustomDoubleProgressDialog), new PropertyMetadata(delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ICustomDoubleProgressDialogVM vm = (o as CustomDoubleProgressDialog)?.ViewModel;
            if (vm != null && args.NewValue is bool)
            {
                vm.IsProgressIndeterminate = (bool)args.NewValue;
            }
        }));
        // Both layout flags default to false, unlike the other properties, whose metadata only
        // supplies a callback.
        ShowCircularProgressProperty = DependencyProperty.Register("ShowCircularProgress", typeof(bool), typeof(CustomDoubleProgressDialog), new PropertyMetadata(false));
        IsSimpleOneProgressBarProperty = DependencyProperty.Register("IsSimpleOneProgressBar", typeof(bool), typeof(CustomDoubleProgressDialog), new PropertyMetadata(false));
    }

    public CustomDoubleProgressDialog()
    {
        InitializeComponent();
        // The view model is created after InitializeComponent, so the change callbacks forward to
        // it only for values set after construction.
        ViewModel = new CustomDoubleProgressDialogVM();
        // OnLoaded strips the system menu once the native window exists; OnUnloaded removes both
        // handlers again.
        base.Loaded += OnLoaded;
        base.Unloaded += OnUnloaded;
    }

    public CustomDoubleProgressDialog(string title)
        : this()
    {
        // Sets the caption after the default constructor has built the window and its view model.
        base.Title = title;
    }

    protected override void OnInitialized(EventArgs e)
    {
        try
        {
            // Gives the WPF window a native owner, the first open Windows Forms form, so the
            // dialog stays tied to that host window.
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            // If no form is open or the lookup fails, the exception is swallowed and the dialog is
            // shown without a native owner.
            windowInteropHelper.Owner = System.Windows.Forms.Application.OpenForms[0].Handle;
        }
        catch (Exception)
        {
        }
        // Runs the base initialisation only after the owner attempt, whether or not that attempt
        // succeeded.
        base.OnInitialized(e);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        var windowHandle = new WindowInteropHelper(this).Handle;
        // Reads the current style and clears only the WS_SYSMENU bit before writing it back, so
        // every other style bit is kept. The handle is valid here because Loaded fires after the
        // native window has been created.
        SetWindowLong(windowHandle, GWL_STYLE, GetWindowLong(windowHandle, GWL_STYLE) & ~WS_SYSMENU);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Detaches both lifetime handlers so the window no longer holds them once it is unloaded.
        Loaded -= OnLoaded;
        base.Unloaded -= OnUnloaded;
    }

    public void AddButton(string buttonText, Action buttonExecuteAction, CustomButtonAlignment alignment = CustomButtonAlignment.Right)
    {
        // Forwards to the view model, which builds the button and puts it in the left or right
        // collection. The default is right.
        ViewModel.AddButton(buttonText, buttonExecuteAction, alignment);
    }

    public void AddButton(string buttonText, Action buttonExecuteAction, Func<bool> buttonCanExecuteAction, CustomButtonAlignment alignment = CustomButtonAlignment.Right)
    {
        // Same as the overload above, with a predicate that decides whether the button can
        // currently be run.
        ViewModel.AddButton(buttonText, buttonExecuteAction, buttonCanExecuteAction, alignment);
    }

    /// <summary>
    /// The task must not be null: it is read after the dialog closes. The dialog does not start the
    /// task; it only waits for it.
    /// </summary>
    public System.Threading.Tasks.Task ShowDialogAndWaitTask(System.Threading.Tasks.Task task, bool closeAfterTask = false)
    {
        Task = task;
        _closeAfterTask = closeAfterTask;
        // Removing the handler before adding it keeps at most one subscription, even if this
        // method is called more than once on the same window.
        Loaded -= OnLoadedRunTask;
        Loaded += OnLoadedRunTask;
        // Blocks until the window closes, either on its own when closeAfterTask is true, or
        // through a button or a Close call.
        ShowDialog();
        // The exception is checked only after the dialog closes. If the dialog was closed while
        // the task was still running, the task can still be unfinished here and nothing is thrown.
        if (task.Exception != null)
        {
            // Rethrows only the first inner exception of the AggregateException and keeps its
            // original stack trace. For example, a task that faulted with an IOException surfaces
            // here as that IOException, not as an AggregateException.
            ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
        }
        // The same task instance is returned, so callers can await it for its result or
        // completion.
        return task;
    }

    public System.Threading.Tasks.Task<T> ShowDialogAndWaitTask<T>(System.Threading.Tasks.Task<T> task, bool closeAfterTask = false)
    {
        // Task<T> is passed through as the same object, so the cast back with as gives the
        // original typed task.
        return ShowDialogAndWaitTask((System.Threading.Tasks.Task)task, closeAfterTask) as System.Threading.Tasks.Task<T>;
    }

    /// <summary>
    /// async void because it is an event handler. It runs on the UI thread, and the await resumes
    /// there too, so Close can be called directly afterwards.
    /// </summary>
    private async void OnLoadedRunTask(object sender, RoutedEventArgs e)
    {
        try
        {
            if (Task != null)
            {
                // Exceptions are swallowed here on purpose, because ShowDialogAndWaitTask rethrows
                // them once ShowDialog returns.
                await Task;
            }
        }
        catch
        {
        }
        finally
        {
            // Unsubscribing in finally means a later Loaded event does not wait on the task again.
            Loaded -= OnLoadedRunTask;
        }
        // Without closeAfterTask the dialog stays open after the task ends, and a button or an
        // explicit Close has to dismiss it.
        if (_closeAfterTask)
        {
            Close();
        }
    }

    /// <summary>
    /// Explicit interface member that calls Window.Close.
    /// </summary>
    void ICustomDoubleProgressDialog.Close()
    {
        Close();
    }
}
