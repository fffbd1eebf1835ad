using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.UI.Common.ColorCoding;
using MyFamily.Shared.Data;
using Color = System.Drawing.Color;
using ColorCodingUtil = FTM.Shared.Controls.ColorCodingUtil;

namespace FTM.UI.Common
{
  /// <summary>
  /// Interaction logic for GroupColorSelector.xaml
  /// </summary>
  public partial class GroupColorSelector
  {
    private ICustomColorSelector CustomColorSelectorContext { get; }

    /// <summary>
    /// The most colours that may be chosen at once in multi-selection, counting the custom colour.
    /// There are 9 options in all, so at the limit at least one stays unavailable.
    /// </summary>
    internal const int MultiColorNumber = 8;
    /// <summary>
    /// The bool is this control's own record of which presets are chosen in multi-selection. It is
    /// kept apart from the button's IsChecked because clicking a RadioButton only ever checks it,
    /// so a second click cannot uncheck it.
    /// </summary>
    private IDictionary<SingleColors, (RadioButton Button, bool IsChecked)> _groupColorRadioButtons;

    /// <summary>
    /// Group color changed event handler.
    /// </summary>
    public event Action<Color?> GroupColorSelected = a => { };

    /// <summary>
    /// Group color changed event handler
    /// </summary>
    public event Action<IList<Color?>> GroupMultiColorSelected = a => { };

    /// <summary>
    /// Initializes a new instance of the <see cref="GroupColorSelector"/> class.
    /// </summary>
    public GroupColorSelector()
    {
      InitializeComponent();
      // Must follow InitializeComponent, because it uses the named buttons.
      InitializeColorGroups();
      CustomColorSelectorContext = new ColorSelectorVm(CustomColorSelectorType.Group);
      CustomColorSelector.DataContext = CustomColorSelectorContext;
      CustomColorSelector.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Dependency property changed callback
    /// </summary>
    /// <param name="element">Dependency element</param>
    /// <param name="e">event parameter</param>
    private static void OnMultiSelectionPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether [multi selection].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [multi selection]; otherwise, <c>false</c>.
    /// </value>
    public bool MultiSelection
    {
      // The changed callback does nothing. The mode is read on each click and on Loaded, so
      // changing it does not redraw the buttons.
      get => (bool)GetValue(MultiSelectionProperty);
      set => SetValue(MultiSelectionProperty, value);
    }

    /// <summary>
    /// The multi selection property
    /// </summary>
    public static readonly DependencyProperty MultiSelectionProperty =
        DependencyProperty.Register(nameof(MultiSelection), typeof(bool), typeof(GroupColorSelector), new PropertyMetadata(false, OnMultiSelectionPropertyChanged));

    /// <summary>
    /// Dependency property changed callback
    /// </summary>
    /// <param name="element">Dependency element</param>
    /// <param name="e">event parameter</param>
    private static void OnHeaderPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
      if (!(element is GroupColorSelector groupColorSelector))
      {
        return;
      }

      // Shown only for a non-empty header. The default, string.Empty, keeps it collapsed.
      groupColorSelector.colorHeader.Visibility =
        string.IsNullOrEmpty(e.NewValue as string) ?
          Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// The header property
    /// </summary>
    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(nameof(Header), typeof(string), typeof(GroupColorSelector), new PropertyMetadata(string.Empty, OnHeaderPropertyChanged));

    /// <summary>
    /// Gets or sets the header.
    /// </summary>
    /// <value>
    /// The header.
    /// </value>
    public string Header
    {
      get => (string)GetValue(HeaderProperty);
      set => SetValue(HeaderProperty, value);
    }

    /// <summary>
    /// The group single color property
    /// </summary>
    public static readonly DependencyProperty GroupSingleColorProperty =
        DependencyProperty.Register(nameof(GroupSingleColor), typeof(SingleColors), typeof(GroupColorSelector), new PropertyMetadata(SingleColors.Undefiend, OnGroupSingleColorPropertyChanged));

    /// <summary>
    /// Gets or sets the group single color.
    /// </summary>
    /// <value>
    /// The color of the group single.
    /// </value>
    public SingleColors GroupSingleColor
    {
      get => (SingleColors)GetValue(GroupSingleColorProperty);
      set => SetValue(GroupSingleColorProperty, value);
    }

    /// <summary>
    /// Dependency property changed callback
    /// </summary>
    /// <param name="element">Dependency element</param>
    /// <param name="e">event parameter</param>
    private static void OnGroupSingleColorPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
      if (!(element is GroupColorSelector groupColorSelector))
      {
        return;
      }

      groupColorSelector.OnGroupSingleColorChanged((SingleColors)e.OldValue, (SingleColors)e.NewValue);
    }

    /// <summary>
    /// Called when [group single color changed].
    /// </summary>
    /// <param name="oldColor">The old color.</param>
    /// <param name="newColor">The new color.</param>
    private void OnGroupSingleColorChanged(SingleColors oldColor, SingleColors newColor)
    {
      // Old and new buttons are only set when their state differs, which keeps redundant Checked
      // and Unchecked events from firing.
      var oldRadioButton = GetGroupColorButton(oldColor);
      if (oldRadioButton != null && oldRadioButton.IsChecked != false)
      {
        oldRadioButton.IsChecked = false;
      }

      var newRadioButton = GetGroupColorButton(newColor);
      if (newRadioButton != null && newRadioButton.IsChecked != true)
      {
        newRadioButton.IsChecked = true;
        // The new preset is checked before the custom colour is unchecked. When the handler sees
        // that change, it finds a checked button and returns instead of reporting null.
        CustomColorSelectorContext.IsChecked = false;
      }

      HasAnySelected = newColor != SingleColors.Undefiend;
    }

    /// <summary>
    /// This property is used to determine if there is any color selected or not
    /// </summary>
    public bool HasAnySelected
    {
      get => (bool)GetValue(HasAnySelectedPropertyKey.DependencyProperty);
      private set => SetValue(HasAnySelectedPropertyKey, value);
    }

    /// <summary>
    /// The has any selected property key
    /// </summary>
    private static readonly DependencyPropertyKey HasAnySelectedPropertyKey = DependencyProperty.RegisterReadOnly(nameof(HasAnySelected), typeof(bool), typeof(GroupColorSelector), new PropertyMetadata(false));

    /// <summary>
    /// The has any selected property
    /// </summary>
    public static readonly DependencyProperty HasAnySelectedProperty = HasAnySelectedPropertyKey.DependencyProperty;

    /// <summary>
    /// Gets the custom color.
    /// </summary>
    /// <value>
    /// The custom color.
    /// </value>
    public Color CustomColor => ColorCodingUtil.BrushToColor(CustomColorSelectorContext[0] as SolidColorBrush);

    /// <summary>
    /// Gets a value indicating whether this instance is checked custom color.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is checked custom color; otherwise, <c>false</c>.
    /// </value>
    public bool IsCheckedCustomColor => CustomColorSelectorContext.IsChecked;

    /// <summary>
    /// Initializes the single color.
    /// </summary>
    /// <param name="color">The color.</param>
    public void InitializeSingleColor(Color? color)
    {
      // Unsubscribed so that programmatic changes to the custom colour below send no selection
      // events back to the host. It is re-subscribed on every exit path.
      CustomColorSelectorContext.PropertyChanged -= CustomColorSelectorContext_PropertyChanged;
      var singleColor = ColorCodingUtil.GetSingleColor(color);
      // A colour with a value but no matching preset is treated as the custom colour.
      if (color.HasValue && singleColor == SingleColors.Undefiend)
      {
        GroupSingleColor = SingleColors.Undefiend;
        CustomColorSelectorContext.IsChecked = true;
        CustomColorSelectorContext[0] = new SolidColorBrush(color.Value.ColorCast());
      }
      else
      {
        // If the value is unchanged, WPF skips the changed callback, so the buttons keep their
        // current state.
        GroupSingleColor = singleColor;
        CustomColorSelectorContext.IsChecked = false;
      }

      // The clear button is checked exactly when no preset and no custom colour is checked.
      ClearColorRadioButton.IsChecked = _groupColorRadioButtons.Select(item => item.Value.Button).All(radioButton => radioButton.IsChecked != true) && !CustomColorSelectorContext.IsChecked;
      CustomColorSelectorContext.PropertyChanged += CustomColorSelectorContext_PropertyChanged;
    }

    /// <summary>
    /// Initializes the multi color.
    /// </summary>
    /// <param name="colors">The colors.</param>
    public void InitializeMultiColor(IList<Color?> colors)
    {
      CustomColorSelectorContext.PropertyChanged -= CustomColorSelectorContext_PropertyChanged;
      // Resets every flag and re-enables every button, so a limit reached by an earlier list does
      // not carry over.
      ClearAll();

      if (colors == null || colors.Count == 0)
      {
        ClearColorRadioButton.IsChecked = true;
        CustomColorSelectorContext.PropertyChanged += CustomColorSelectorContext_PropertyChanged;
        return;
      }

      foreach (var currentColor in colors)
      {
        var singleColor = ColorCodingUtil.GetSingleColor(currentColor);
        if (currentColor.HasValue && singleColor == SingleColors.Undefiend)
        {
          // custom color
          CustomColorSelectorContext.IsChecked = true;
          CustomColorSelectorContext[0] = new SolidColorBrush(currentColor.Value.ColorCast());
        }
        else if (currentColor.HasValue)
        {
          // color list (a null entry has no colour to check)
          _groupColorRadioButtons[singleColor].Button.IsChecked = true;
          // Tuples are values, so the entry must be reassigned to change the flag.
          _groupColorRadioButtons[singleColor] = (_groupColorRadioButtons[singleColor].Button, true);
        }
      }

      ClearColorRadioButton.IsChecked = _groupColorRadioButtons.Select(item => item.Value.Button).All(radioButton => radioButton.IsChecked != true) && !CustomColorSelectorContext.IsChecked;
      // Passing false leaves the custom colour's enabled state alone. Only user clicks change it.
      EnableOrDisableColorButtonsIfNeed(false);
      CustomColorSelectorContext.PropertyChanged += CustomColorSelectorContext_PropertyChanged;
    }

    /// <summary>
    /// Handles the Click event of the ClearColorRadioButton control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void ClearColorRadioButton_OnClick(object sender, RoutedEventArgs e)
    {
      // Runs only when the clear button is checked or indeterminate after the click.
      if (ClearColorRadioButton.IsChecked.HasValue && !ClearColorRadioButton.IsChecked.Value)
      {
        return;
      }

      ClearColor();
    }

    /// <summary>
    /// Handles the Click event of the GroupColorButton control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void GroupColorButton_Click(object sender, RoutedEventArgs e)
    {
      // Only buttons tagged with a SingleColors value by InitializeColorGroups are handled.
      if (!(((sender as RadioButton)?.Tag) is SingleColors c))
      {
        return;
      }

      if (MultiSelection)
      {
        OnMutliColorChanges(c);
        // Reported after the flags and enabled states are updated. The list holds the checked
        // presets, with the custom colour always last.
        GroupMultiColorSelected(GetPersonColors());
      }
      else
      {
        if (GroupSingleColor != c || CustomColorSelectorContext.IsChecked)
        {
          GroupSingleColor = c;
          GroupColorSelected(c.GetSingleColorNullableValue());
          // The click had already checked the button, so OnGroupSingleColorChanged skipped
          // unchecking the custom colour, and it is done here.
          CustomColorSelectorContext.IsChecked = false;
        }
        else
        {
          // Clicking the colour that is already selected clears the selection.
          ClearColor();
        }
      }
    }

    /// <summary>
    /// Clears the color.
    /// </summary>
    private void ClearColor()
    {
      ClearAll();
      GroupSingleColor = SingleColors.Undefiend;
      HasAnySelected = false;
      // Null is reported through the single-colour event even in multi-selection.
      GroupColorSelected(null);
    }

    /// <summary>
    /// Handles the Loaded event of the GroupColorSelector control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void GroupColorSelector_Loaded(object sender, RoutedEventArgs e)
    {
      CustomColorSelectorContext.PropertyChanged -= CustomColorSelectorContext_PropertyChanged;

      ClearColorRadioButton.IsChecked = _groupColorRadioButtons.Select(item => item.Value.Button).All(radioButton => radioButton.IsChecked != true) && !CustomColorSelectorContext.IsChecked;

      foreach (var singleColorRadio in _groupColorRadioButtons)
      {
        SingleColors singlecolor = singleColorRadio.Key;
        RadioButton radioButton = singleColorRadio.Value.Button;

        // Loaded can run again when the control re-enters the visual tree. Button states are
        // restored from the flags in multi mode and from GroupSingleColor in single mode.
        if (MultiSelection)
        {
          radioButton.IsChecked = _groupColorRadioButtons[singleColorRadio.Key].IsChecked;
        }
        else
        {
          radioButton.IsChecked = singlecolor == GroupSingleColor;
        }
      }

      CustomColorSelectorContext.PropertyChanged += CustomColorSelectorContext_PropertyChanged;
    }

    /// <summary>
    /// clear all the color Selection
    /// </summary>
    private void ClearAll()
    {
      CustomColorSelectorContext.IsChecked = false;
      CustomColorSelectorContext.IsEnabled = true;

      // The keys are copied because assigning through the indexer while enumerating the dictionary
      // throws InvalidOperationException.
      foreach (var color in _groupColorRadioButtons.Keys.ToList())
      {
        _groupColorRadioButtons[color].Button.IsChecked = false;
        _groupColorRadioButtons[color].Button.IsEnabled = true;
        _groupColorRadioButtons[color] = (_groupColorRadioButtons[color].Button, false);
      }
    }

    /// <summary>
    /// color changes when using multi selection
    /// </summary>
    /// <param name="c"></param>
    private void OnMutliColorChanges(SingleColors c)
    {
      CheckUnCheckColorButtons(c);
      EnableOrDisableColorButtonsIfNeed(true);

      // Only preset flags are counted, so a custom colour chosen on its own does not set this.
      HasAnySelected = MultiSelection && _groupColorRadioButtons.Any(i => i.Value.IsChecked);
    }

    /// <summary>
    /// Initializes the color groups.
    /// </summary>
    private void InitializeColorGroups()
    {
      ClearColorRadioButton.Tag = SingleColors.Undefiend;
      // The clear button also gets a group of its own, so checking a preset does not uncheck it
      // automatically. Each path sets it explicitly.
      ClearColorRadioButton.GroupName = $"group0{GetHashCode()}";
      ClearColorRadioButton.IsChecked = true;
      _groupColorRadioButtons = new Dictionary<SingleColors, (RadioButton, bool)>
      {
        { SingleColors.First, (groupColorOption1, false) },
        { SingleColors.Second, (groupColorOption2, false) },
        { SingleColors.Third, (groupColorOption3, false) },
        { SingleColors.Fourth, (groupColorOption4, false) },
        { SingleColors.Fifth, (groupColorOption5, false) },
        { SingleColors.Sixth, (groupColorOption6, false) },
        { SingleColors.Seventh, (groupColorOption7, false) },
        { SingleColors.Eighth, (groupColorOption8, false) }
      };

      var index = 1;
      var hashCode = GetHashCode();
      foreach (var item in _groupColorRadioButtons)
      {
        var groupColor = item.Key;
        var groupColorOption = item.Value.Button;
        groupColorOption.Tag = groupColor;
        // The border shows the preset's colour.
        groupColorOption.BorderBrush = new SolidColorBrush(groupColor.GetSingleColorValue().ColorCast());
        groupColorOption.IsChecked = false;
        // Every button gets a group name of its own, so WPF never unchecks one button when another
        // is checked, and this class handles exclusivity itself. The hash code ties the names to
        // this instance, which keeps two selectors in one window from sharing groups.
        groupColorOption.GroupName = $"group{index}_{hashCode}";
        index++;
      }
    }

    /// <summary>
    /// Gets the group color button.
    /// </summary>
    /// <param name="c">The color.</param>
    /// <returns></returns>
    private RadioButton GetGroupColorButton(SingleColors c)
    {
      // Returns null until InitializeColorGroups has built the dictionary. Undefiend maps to the
      // clear button, so clearing the selection checks it.
      if (_groupColorRadioButtons == null)
      {
        return null;
      }

      if (c == SingleColors.Undefiend)
      {
        return ClearColorRadioButton;
      }

      if (!_groupColorRadioButtons.ContainsKey(c))
      {
        return null;
      }

      return _groupColorRadioButtons[c].Button;
    }

    /// <summary>
    /// Gets the person color list.
    /// </summary>
    /// <returns>Color List</returns>
    private IList<Color?> GetPersonColors()
    {
      var listPersonColor = new List<Color?>();
      foreach (var groupColor in _groupColorRadioButtons)
      {
        if (groupColor.Value.Button.IsChecked ?? false)
        {
          listPersonColor.Add(groupColor.Key.GetSingleColorValue());
        }
      }

      if (CustomColorSelectorContext.IsChecked)
      {
        // Index 0 holds the custom brush set in InitializeSingleColor and InitializeMultiColor.
        listPersonColor.Add((CustomColorSelectorContext[0] as SolidColorBrush).BrushToColor());
      }

      return listPersonColor;
    }

    /// <summary>
    /// Handles the PropertyChanged event of the CustomColorSelectorContext control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
    private void CustomColorSelectorContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      var selector = (ICustomColorSelector)sender;
      if (selector == null)
      {
        return;
      }

      // Only changes to whether the custom colour is checked affect the selection.
      if (e.PropertyName != "IsChecked")
      {
        return;
      }

      if (MultiSelection)
      {
        var multipleColors = GetPersonColors();
        // With nothing selected, the single-colour event reports null. The multi-colour event is
        // not raised with an empty list.
        if (!multipleColors.Any())
        {
          GroupColorSelected(null);
          ClearColorRadioButton.IsChecked = true;
          return;
        }
        else
        {
          GroupMultiColorSelected(multipleColors);
          ClearColorRadioButton.IsChecked = false;
          EnableOrDisableColorButtonsIfNeed(false);
        }
      }
      else
      {
        // Checking the custom colour unchecks every preset and the clear button, then reports the
        // custom colour.
        if (selector.IsChecked)
        {
          foreach (var radioButtons in _groupColorRadioButtons.Values)
          {
            radioButtons.Button.IsChecked = false;
          }

          ClearColorRadioButton.IsChecked = false;
          GroupColorSelected((CustomColorSelectorContext[0] as SolidColorBrush).BrushToColor());
        }
        else
        {
          // If the clear button or a preset is checked, the custom colour was unchecked because
          // another choice took over, and that path reports the change itself.
          if ((ClearColorRadioButton.IsChecked != null && ClearColorRadioButton.IsChecked.Value) || _groupColorRadioButtons.Values.Any(radioButton => radioButton.Button.IsChecked == true))
          {
            return;
          }

          GroupColorSelected(null);
          ClearColorRadioButton.IsChecked = true;
        }
      }
    }

    /// <summary>
    /// Enables the or disable color buttons if need.
    /// </summary>
    /// <param name="customColor">if set to <c>true</c> [custom color].</param>
    private void EnableOrDisableColorButtonsIfNeed(bool customColor)
    {
      // The custom colour counts toward the limit. Example: 7 presets plus the custom colour make
      // 8, which reaches MultiColorNumber, so the last unchecked preset is disabled.
      if (_groupColorRadioButtons.Values.Count(item => item.Button.IsChecked == true) +
          (CustomColorSelectorContext.IsChecked ? 1 : 0) >= MultiColorNumber)
      {
        foreach (var colorButton in _groupColorRadioButtons)
        {
          if (colorButton.Value.Button.IsChecked != true)
          {
            colorButton.Value.Button.IsEnabled = false;
          }
        }

        // Only enable/disable custom color selector if the operation is coming from user-clicks
        if (customColor)
        {
          if (!CustomColorSelectorContext.IsChecked)
          {
            CustomColorSelectorContext.IsEnabled = false;
          }
        }
      }
      else
      {
        foreach (var colorButton in _groupColorRadioButtons)
        {
          colorButton.Value.Button.IsEnabled = true;
        }

        // Only enable/disable custom color selector if the operation is coming from user-clicks
        if (customColor)
        {
          CustomColorSelectorContext.IsEnabled = true;
        }
      }
    }

    /// <summary>
    /// Checks or unchecks the color button.
    /// </summary>
    /// <param name="c">The color.</param>
    private void CheckUnCheckColorButtons(SingleColors c)
    {
      // The flag still holds the state from before this click, because the click has already left
      // the button checked. If the flag was set, this click means deselect, so the button is
      // unchecked by hand.
      if (_groupColorRadioButtons[c].IsChecked)
      {
        _groupColorRadioButtons[c].Button.IsChecked = false;
        _groupColorRadioButtons[c] = (_groupColorRadioButtons[c].Button, false);
      }
      else
      {
        // The click has already checked the button, so only the flag needs updating.
        _groupColorRadioButtons[c] = (_groupColorRadioButtons[c].Button, true);
      }

      // everything is unchecked? then check cleaar all radiobutton
      // Also make sure that custom color selctor isnt also checked
      ClearColorRadioButton.IsChecked = _groupColorRadioButtons.Select(item => item.Value.Button).All(radioButton => radioButton.IsChecked != true) && !CustomColorSelectorContext.IsChecked;
    }
  }
}
