/*
 * Holds the state that the dialog window copies into it: texts, image, two sets of progress value,
 * maximum and indeterminate flag, plus two button collections. Every setter stores the value and
 * raises a change notification, so UI bindings refresh. Buttons are added through the AddButton
 * overloads, which wrap the text and actions in a CustomButtonVM and put it into the left or right
 * collection.
 */
using FTM.Shared.Interfaces;
using FTM.Shared.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace FTM.UI.Common.DoubleProgressDialog;

/// <summary>
/// Internal, so code outside this assembly reaches it only through its interfaces, for example
/// through the dialog's ViewModel or Progress properties.
/// </summary>
internal class CustomDoubleProgressDialogVM : ViewModelBase, ICustomDoubleProgressDialogVM, ICustomDoubleProgress
{
    private BitmapSource _image;

    private string _headerText;

    private string _boldText1;

    private string _regularText1;

    private string _boldText2;

    private string _regularText2;

    private string _totalProgressText;

    private double _totalProgressValue;

    private double _totalProgressMax;

    private bool _isTotalProgressIndeterminate;

    private string _progressText;

    private double _progressValue;

    private double _progressMax;

    private bool _isProgressIndeterminate;

    public BitmapSource Image
    {
        get
        {
            return _image;
        }
        set
        {
            // The setters do not compare old and new values, so assigning the same value again
            // still raises PropertyChanged.
            _image = value;
            RaisePropertyChanged("Image");
        }
    }

    public string HeaderText
    {
        get
        {
            return _headerText;
        }
        set
        {
            _headerText = value;
            RaisePropertyChanged("HeaderText");
        }
    }

    public string BoldText1
    {
        get
        {
            return _boldText1;
        }
        set
        {
            _boldText1 = value;
            RaisePropertyChanged("BoldText1");
        }
    }

    public string RegularText1
    {
        get
        {
            return _regularText1;
        }
        set
        {
            _regularText1 = value;
            RaisePropertyChanged("RegularText1");
        }
    }

    public string BoldText2
    {
        get
        {
            return _boldText2;
        }
        set
        {
            _boldText2 = value;
            RaisePropertyChanged("BoldText2");
        }
    }

    public string RegularText2
    {
        get
        {
            return _regularText2;
        }
        set
        {
            _regularText2 = value;
            RaisePropertyChanged("RegularText2");
        }
    }

    public string TotalProgressText
    {
        get
        {
            return _totalProgressText;
        }
        set
        {
            _totalProgressText = value;
            RaisePropertyChanged("TotalProgressText");
        }
    }

    /// <summary>
    /// No clamping is done here; a value above TotalProgressMax is stored as given, and how it is
    /// drawn depends on the bound progress bar.
    /// </summary>
    public double TotalProgressValue
    {
        get
        {
            return _totalProgressValue;
        }
        set
        {
            _totalProgressValue = value;
            RaisePropertyChanged("TotalProgressValue");
        }
    }

    public double TotalProgressMax
    {
        get
        {
            return _totalProgressMax;
        }
        set
        {
            _totalProgressMax = value;
            RaisePropertyChanged("TotalProgressMax");
        }
    }

    public bool IsTotalProgressIndeterminate
    {
        get
        {
            return _isTotalProgressIndeterminate;
        }
        set
        {
            _isTotalProgressIndeterminate = value;
            RaisePropertyChanged("IsTotalProgressIndeterminate");
        }
    }

    public string ProgressText
    {
        get
        {
            return _progressText;
        }
        set
        {
            _progressText = value;
            RaisePropertyChanged("ProgressText");
        }
    }

    public double ProgressValue
    {
        get
        {
            return _progressValue;
        }
        set
        {
            _progressValue = value;
            RaisePropertyChanged("ProgressValue");
        }
    }

    public double ProgressMax
    {
        get
        {
            return _progressMax;
        }
        set
        {
            _progressMax = value;
            RaisePropertyChanged("ProgressMax");
        }
    }

    public bool IsProgressIndeterminate
    {
        get
        {
            return _isProgressIndeterminate;
        }
        set
        {
            _isProgressIndeterminate = value;
            RaisePropertyChanged("IsProgressIndeterminate");
        }
    }

    /// <summary>
    /// Get-only and created once in the constructor, so bindings keep the same collection instance
    /// and see later additions through the collection change events.
    /// </summary>
    public ObservableCollection<ICustomButton> LeftButtons { get; }

    public ObservableCollection<ICustomButton> RightButtons { get; }

    public CustomDoubleProgressDialogVM()
    {
        LeftButtons = new ObservableCollection<ICustomButton>();
        RightButtons = new ObservableCollection<ICustomButton>();
    }

    public void AddButton(string buttonText, Action buttonExecuteAction, CustomButtonAlignment alignment)
    {
        // Wraps the text and action in a CustomButtonVM with no can-execute predicate, then hands
        // it to the private overload for placement.
        CustomButtonVM button = new CustomButtonVM(buttonText, buttonExecuteAction);
        AddButton(button, alignment);
    }

    public void AddButton(string buttonText, Action buttonExecuteAction, Func<bool> buttonCanExecuteAction, CustomButtonAlignment alignment)
    {
        CustomButtonVM button = new CustomButtonVM(buttonText, buttonExecuteAction, buttonCanExecuteAction);
        AddButton(button, alignment);
    }

    /// <summary>
    /// Shared by both public overloads, so every button is placed by the same rule.
    /// </summary>
    private void AddButton(ICustomButton button, CustomButtonAlignment alignment)
    {
        // Only Right goes to RightButtons; every other alignment value, including any value
        // besides Left, goes to LeftButtons. The order of addition is kept within each side.
        if (alignment == CustomButtonAlignment.Right)
        {
            RightButtons.Add(button);
        }
        else
        {
            LeftButtons.Add(button);
        }
    }
}
