/*
 * A WPF selector that shows a list of email view models as item chips followed by one free-text
 * box, where typed or pasted addresses are split, checked and added to the bound list. The bound
 * IList always ends with a null entry. That null entry's container hosts the shared text box, so
 * keyboard, mouse and selection handlers treat index Count-2 as the last real email. Typing,
 * losing focus, clicking blank space or selecting an item all commit pending text through
 * TryAddNewEmail. The list is edited through Items as an editable collection view. The IsValid and
 * HasEmails properties report the state of the typed text and the list to the bound view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;
using FTM.UI.Common.ValidationRules;
using FTM.UI.Common.WpfUtils;
using FTM.UI.Converters;
using FTM.UI.Extensions;
using FTM.Shared;

namespace FTM.UI.Common.TreeVaultInviteGuest.Controls
{
  /// <summary>
  /// Non-null items are view models shown as EmailAddressItem chips inside Border containers, and
  /// the trailing null item is shown as the shared text box.
  /// </summary>
  public class EmailAddressesInput : Selector
  {
    public const int MaxEmailLength = 100;
    public static readonly char[] EmailSplitChars = { ',', ';', ' ' };
    private TextBox _newEmail;
    private ContextMenu _contextMenu;
    /// <summary>
    /// The chip currently in edit mode and the address it held before editing, both recorded by
    /// GoToEditMode; Return and Escape read them to confirm or restore the edit.
    /// </summary>
    private EmailAddressItem _editableItem;
    private Grid _rootGrid;
    private string _oldEmail;
    public static readonly DependencyProperty NewEmailProperty =
      DependencyProperty.Register("NewEmail", typeof(string), typeof(EmailAddressesInput),
        new PropertyMetadata(string.Empty));
    
    public static readonly DependencyProperty HintsProperty = DependencyProperty.Register(
      "Hints", typeof(IEnumerable), typeof(EmailAddressesInput),
      new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty MenuItemsSourceProperty =
      DependencyProperty.Register("MenuItemsSource", typeof(IEnumerable), typeof(EmailAddressesInput));
    
    /// <summary>
    /// Read-only outside the class: true once the list holds at least one non-null email,
    /// recomputed on every items change.
    /// </summary>
    private static readonly DependencyPropertyKey HasEmailsPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "HasEmails", typeof(bool), typeof(EmailAddressesInput),
        new PropertyMetadata());

    /// <summary>
    /// Reflects the last check of the typed text, or of the selected item being edited; it is not
    /// coerced or recomputed on its own.
    /// </summary>
    public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register(
      "IsValid", typeof(bool), typeof(EmailAddressesInput),
      new PropertyMetadata(true));
    public static readonly DependencyProperty MenuItemContainerStyleProperty = DependencyProperty.Register(
      "MenuItemContainerStyle",
      typeof(Style), typeof(EmailAddressesInput));
    public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.Register(
      "Placeholder",
      typeof(string), typeof(EmailAddressesInput), new PropertyMetadata(GlobalStrings.SendInvitationEmail_EnterEmailHint));
    /// <summary>
    /// Mirrors the text box's keyboard focus so templates can style the control while the user is
    /// typing.
    /// </summary>
    private static readonly DependencyPropertyKey IsNewEmailFocusedPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "IsNewEmailFocused", typeof(bool), typeof(EmailAddressesInput),
        new PropertyMetadata());
    
    public static DependencyProperty IsNewEmailFocusedProperty =
      IsNewEmailFocusedPropertyKey.DependencyProperty;
    public static readonly DependencyProperty SingleEmailModeProperty = DependencyProperty.Register(
      "SingleEmailMode",
      typeof(bool), typeof(EmailAddressesInput), new PropertyMetadata(false));

    /// <summary>
    /// Arrow keys are handled by OnPreviewKeyDown, so directional navigation enters the control
    /// once, while Tab cycles locally among the chips and the text box.
    /// </summary>
    static EmailAddressesInput()
    {
      DefaultStyleKeyProperty.OverrideMetadata(
        typeof(EmailAddressesInput), new FrameworkPropertyMetadata(typeof(EmailAddressesInput)));
      KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(
        typeof(EmailAddressesInput), new FrameworkPropertyMetadata(KeyboardNavigationMode.Once));
      KeyboardNavigation.TabNavigationProperty.OverrideMetadata(
        typeof(EmailAddressesInput), new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
    }

    public EmailAddressesInput()
    {
      // Items-changed handling is skipped until the control is loaded, so OnLoaded runs one
      // catch-up pass and then unsubscribes.
      Loaded += OnLoaded;
    }

    public string NewEmail
    {
      get { return (string)GetValue(NewEmailProperty); }
      set { SetValue(NewEmailProperty, value); }
    }

    public IEnumerable Hints
    {
      get { return (IEnumerable)GetValue(HintsProperty); }
      set { SetValue(HintsProperty, value); }
    }

    public IEnumerable MenuItemsSource
    {
      get { return (IEnumerable)GetValue(MenuItemsSourceProperty); }
      set { SetValue(MenuItemsSourceProperty, value); }
    }

    public bool HasEmails
    {
      get { return (bool)GetValue(HasEmailsProperty); }
      private set { SetValue(HasEmailsPropertyKey, value); }
    }

    public static DependencyProperty HasEmailsProperty
    {
      get { return HasEmailsPropertyKey.DependencyProperty; }
    }

    public bool IsValid
    {
      get { return (bool)GetValue(IsValidProperty); }
      set { SetValue(IsValidProperty, value); }
    }
    
    public Style MenuItemContainerStyle
    {
      get { return (Style)GetValue(MenuItemContainerStyleProperty); }
      set { SetValue(MenuItemContainerStyleProperty, value); }
    }

    public string Placeholder
    {
      get => (string)GetValue(PlaceholderProperty);
      set => SetValue(PlaceholderProperty, value);
    }

    public bool IsNewEmailFocused
    {
      get { return (bool)GetValue(IsNewEmailFocusedProperty); }
      private set { SetValue(IsNewEmailFocusedPropertyKey, value); }
    }

    public bool SingleEmailMode
    {
      get => (bool)GetValue(SingleEmailModeProperty);
      set => SetValue(SingleEmailModeProperty, value);
    }

    /// <summary>
    /// Re-entrancy guard for OnItemsChanged, which edits the same list whose changes call it.
    /// </summary>
    private bool lockItemsChandedHandler = false;

    /// <summary>
    /// Only a ready-made EmailAddressItem is its own container, so every view model or null item
    /// gets a Border from GetContainerForItemOverride.
    /// </summary>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      return (item is EmailAddressItem);
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
      return new Border();
    }

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
      base.PrepareContainerForItemOverride(element, item);

      // A UIElement can have only one parent, so when the null item's container is regenerated the
      // text box is detached from the Border that held it before being placed in the new one.
      if (item == null)
      {
        var border = _newEmail?.Parent as Border;
        if (border != null)
        {
          border.Child = null;
        }
      }

      var containerBorder = element as Border;
      if (containerBorder != null)
      {
        containerBorder.Child = item != null ?
          new EmailAddressItem() { Content = item } :
          (UIElement)_newEmail;
      }
    }

    /// <summary>
    /// The text box is built here, after the template is applied. Every method that reads _newEmail
    /// therefore assumes the template has already been applied.
    /// </summary>
    public override void OnApplyTemplate()
    {
      _rootGrid = GetTemplateChild("PART_MainGrid") as Grid;
      _contextMenu = _rootGrid?.ContextMenu;
      if (_contextMenu != null)
      {
        _contextMenu.LostMouseCapture += OnContextMenuLostMouseCapture;
        _contextMenu.Loaded += OnContextMenuLoaded;
      }
      InitEmailText();
      base.OnApplyTemplate();
    }

    /// <summary>
    /// Tag is set to true only when the menu is opened from the keyboard, so only that case keeps
    /// the offsets computed below the selected chip.
    /// </summary>
    private void OnContextMenuLoaded(object sender, RoutedEventArgs e)
    {
      if (Convert.ToBoolean(_contextMenu.Tag))
      {
        _contextMenu.Placement = PlacementMode.RelativePoint;
      }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      var itemsSource = ItemsSource as IList;
      if (itemsSource != null)
      {
        // Runs the normalisation that OnItemsChanged skipped before load whenever the list is
        // empty or lacks its trailing null. A list of one email therefore becomes [email, null].
        if (itemsSource.Count == 0 || itemsSource.Cast<object>().Last() != null)
        {
          OnItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
      }

      Loaded -= OnLoaded;
    }

    /// <summary>
    /// Any close resets the menu to mouse placement so that a later right-click is not positioned
    /// with stale keyboard offsets.
    /// </summary>
    private async void OnContextMenuLostMouseCapture(object sender, MouseEventArgs e)
    {
      _contextMenu.Tag = null;
      _contextMenu.Placement = PlacementMode.MousePoint;
      _contextMenu.HorizontalOffset = 0;
      _contextMenu.VerticalOffset = 0;
      // Focus is checked after yielding and at Input priority, once the menu's own handling has
      // finished. If the logically focused element is no longer loaded, focus returns to the
      // control itself.
      await Task.Yield();
      await Dispatcher.InvokeAsync(() =>
      {
        var softFocusedElement = FocusManager.GetFocusedElement(this) as FrameworkElement;
        if (softFocusedElement != null && !softFocusedElement.IsLoaded)
        {
          Focus();
        }
      }, DispatcherPriority.Input);
    }

    /// <summary>
    /// Creates the free-text box that lives in the null item's container. Its text and autocomplete
    /// hints are bound two-way through NewEmail and Hints, and the placeholder is hidden as soon as
    /// HasEmails is true.
    /// </summary>
    private void InitEmailText()
    {
      _newEmail = new AutoCompleteTextBox
      {
        Focusable = true,
        IsTabStop = true,
        MinWidth = 50,
        Padding = new Thickness(2, 0, 2, 0),
        MaxLength = int.MaxValue
      };

      _newEmail.SetBinding(TextBox.TextProperty, new Binding(nameof(NewEmail)) { Source = this });
      _newEmail.SetBinding(AutoCompleteTextBox.ItemsSourceProperty, new Binding(nameof(Hints)) { Source = this });
      
      var placeholderBlock = new TextBlock()
      {
        Margin = new Thickness(2, -1, 0, 0),
        Text = Placeholder
      };

      WatermarkService.SetWatermark(_newEmail, placeholderBlock);
      WatermarkService.SetClipWatermarkToBounds(_newEmail, false);
      placeholderBlock.SetBinding(VisibilityProperty,
        new Binding(nameof(HasEmails))
        {
          Converter = InverseBooleanToVisibilityConverter.Instance, 
          Source = this
        });

      placeholderBlock.SetBinding(TextBlock.TextProperty, new Binding(nameof(Placeholder)) { Source = this });

      _newEmail.TextChanged += OnNewEmailTextChanged;
      _newEmail.GotFocus += OnNewEmailGotFocus;
      _newEmail.IsKeyboardFocusedChanged += _newEmail_IsKeyboardFocusedChanged;
    }

    private void _newEmail_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      IsNewEmailFocused = (bool)e.NewValue;
    }

    /// <summary>
    /// While the selected chip holds an invalid address, focus is pushed back to that chip so the
    /// user must fix it first. Otherwise entering the text box clears the selection.
    /// </summary>
    private void OnNewEmailGotFocus(object sender, RoutedEventArgs e)
    {
      if (!CanChangeSelection)
      {
        var container = this.ItemContainerGenerator.ContainerFromItem(SelectedItem) as Border;
        if (container?.Child is EmailAddressItem emailItem)
        {
          emailItem.Focus();
        }

        return;
      }

      if (SelectedItem != null)
      {
        SelectedItem = null;
      }
    }

    private void OnNewEmailTextChanged(object sender, TextChangedEventArgs e)
    {
      // Text set by bindings before load is ignored, so no emails are split off during
      // initialisation.
      if (!IsLoaded)
      {
        return;
      }
      // Whitespace-only text is cleared at once, so a leading space or separator never stays in
      // the box.
      if (string.IsNullOrWhiteSpace(_newEmail.Text) && _newEmail.Text.Length > 0)
      {
        _newEmail.Text = string.Empty;
      }
      // An empty text gives a split index of -1, which equals Length-1, so lastCharIsSplitChar is
      // true. ParseEmails then rejects the empty text and nothing is added.
      bool isEmpty = _newEmail.Text.Length == 0;
      int splitCharIndex = _newEmail.Text.IndexOfAny(EmailSplitChars);
      bool lastCharIsSplitChar = (splitCharIndex == (_newEmail.Text.Length - 1));
      bool hasManyEmails = _newEmail.Text.LastIndexOfAny(EmailSplitChars) > splitCharIndex;
      // Checks whether the character just before the caret is a separator, which covers a
      // separator typed in the middle of text that already holds several addresses.
      bool containsSplitSignAtCurrentPosition = !isEmpty && _newEmail.CaretIndex > 0 && EmailSplitChars.Contains(_newEmail.Text[_newEmail.CaretIndex - 1]);

      IList<IEmailAddressViewModel> newEmails;
      var valid = IsNewEmailValid(out newEmails);
      if (valid && (lastCharIsSplitChar || (hasManyEmails && containsSplitSignAtCurrentPosition)))
      {

        TryAddNewEmail(newEmails);
      }

      NewEmail = _newEmail.Text;
      IsValid = valid;
    }

    /// <summary>
    /// With no items, focus arriving on the control itself is forwarded to the text box and the
    /// event is marked handled.
    /// </summary>
    protected override void OnGotFocus(RoutedEventArgs e)
    {
      if (Items.Count == 0)
      {
        _newEmail?.Focus();
        e.Handled = true;
      }
    }

    protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
      base.OnGotKeyboardFocus(e);

      // With no selection, logical focus inside the control is set to the text box, and keyboard
      // focus is moved there if it is not already there.
      if (SelectedItem == null)
      {
        if (FocusManager.GetFocusedElement(this) == _newEmail)
        {
          if (!_newEmail.IsKeyboardFocused)
          {
            _newEmail.Focus();
          }
        }
        else
        {
          FocusManager.SetFocusedElement(this, _newEmail);
        }
      }
      else
      {
        var container = ItemContainerGenerator.ContainerFromItem(SelectedItem) as Border;
        var emailItem = container?.Child as EmailAddressItem;
        // Re-entering a chip that is being edited selects all of its edit text so the user can
        // retype it.
        if (emailItem != null && emailItem.IsEditMode)
        {
          TextBox editText = emailItem.FirstChildOfType<TextBox>();
          editText?.SelectAll();
          editText?.Focus();
        }
      }
    }

    protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
      // Runs only when focus leaves the whole control while its window still has focus. Switching
      // to another window keeps the selection and the pending text.
      if (!IsKeyboardFocusWithin)
      {
        var isMainWindowFocused = Window.GetWindow(this)?.IsKeyboardFocusWithin;
        if (isMainWindowFocused == true && CanChangeSelection)
        {
          SelectedItem = null;
          TryAddNewEmail();
        }
      }
      base.OnLostKeyboardFocus(e);
    }

    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
      base.OnPreviewMouseWheel(e);
      var scrollViewer = this.FirstChildOfType<ScrollViewer>();
      // Wheel scrolling is turned sideways only when the layout scrolls horizontally. A delta of
      // +120 moves the offset by -20, one sign step of 20 units per event.
      if (scrollViewer != null && scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled)
      {
        if (scrollViewer?.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled)
        {
          var emailContainer = (ItemContainerGenerator.ContainerFromItem(SelectedItem) as FrameworkElement);
          if (emailContainer != null)
          {
            var emailItem = emailContainer.FirstChildOfType<EmailAddressItem>();
            if (emailItem != null && emailItem.IsEditMode)
            {
              var autocompleteTextBox = emailItem.FirstChildOfType<AutoCompleteTextBox>();
              // If an edited chip has its hint list open, the wheel is left alone so it can scroll
              // the hints.
              if (autocompleteTextBox?.IsHintsOpen == true)
              {
                return;
              }
            }
          }
          scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset -
                                                Math.Sign(e.Delta) * 20);
        }
      }
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
      if (!IsLoaded)
      {
        return;
      }
      // The Email property of the selected view model is watched through weak handlers, which
      // re-check validity while it is being edited.
      if (e.RemovedItems?.Count > 0)
      {
        var removedItemEmail = e.RemovedItems[0] as IEmailAddressViewModel;
        if (removedItemEmail != null)
        {
          PropertyChangedEventManager.RemoveHandler(removedItemEmail, OnItemEmailChanged, nameof(EmailAddressViewModel.Email));
        }
      }
      if (e.AddedItems?.Count > 0)
      {
        var addedItemEmail = e.AddedItems[0] as IEmailAddressViewModel;
        if (addedItemEmail != null)
        {
          // The handler is removed first, so selecting the same item twice does not subscribe it
          // twice.
          PropertyChangedEventManager.RemoveHandler(addedItemEmail, OnItemEmailChanged, nameof(EmailAddressViewModel.Email));
          PropertyChangedEventManager.AddHandler(addedItemEmail, OnItemEmailChanged, nameof(EmailAddressViewModel.Email));
        }
      }

      // Moving from the text box (no selection or the null item) to a real email commits any typed
      // text first.
      if ((e.RemovedItems == null || e.RemovedItems.Count == 0 || e.RemovedItems[0] == null) &&
          e.AddedItems?.Count > 0 && e.AddedItems[0] != null)
      {
        TryAddNewEmail();
      }

      if (SelectedIndex >= 0)
      {
        // Logical focus goes to the newly selected chip so that later keyboard focus lands on it.
        var container = (ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as Border);
        var item = container?.Child as EmailAddressItem;
        if (item != null)
        {
          FocusManager.SetFocusedElement(this, item);
        }
      }
      base.OnSelectionChanged(e);
    }

    /// <summary>
    /// Adds the given emails, or the parsed text box contents, as new items and commits them in one
    /// batch. It returns false before load, when the view cannot add items or when the text does
    /// not parse.
    /// </summary>
    private bool TryAddNewEmail(IList<IEmailAddressViewModel> emails = null)
    {
      if (!IsLoaded)
      {
        return false;
      }
      var editableItemsSource = Items as IEditableCollectionViewAddNewItem;
      if (editableItemsSource != null && editableItemsSource.CanAddNewItem)
      {
        emails = emails ?? ParseEmails(_newEmail.Text);
        if (emails != null && emails.Count > 0)
        {
          // The caret is reset and layout updated before items are added, because adding items
          // regenerates containers around the text box.
          _newEmail.CaretIndex = 0;
          _newEmail.UpdateLayout();
          foreach (var email in emails)
          {
            editableItemsSource.AddNewItem(email);
          }
          editableItemsSource.CommitNew();
          // Clearing the text raises OnNewEmailTextChanged again, which finds empty text and adds
          // nothing.
          _newEmail.Text = string.Empty;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Called for the selected item's Email changes. IsValid becomes true only if the edited
    /// address and the pending text both pass.
    /// </summary>
    private void OnItemEmailChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!IsLoaded)
      {
        return;
      }
      IList<IEmailAddressViewModel> newEmails;
      IsValid = ValidateEmail(((IEmailAddressViewModel)sender).Email) && IsNewEmailValid(out newEmails);
    }

    protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
    {
      if (lockItemsChandedHandler)
      {
        return;
      }
      // Changes before load are skipped here and replayed once by OnLoaded.
      if (IsInitialized && !IsLoaded)
      {
        return;
      }
      lockItemsChandedHandler = true;

      var itemsSource = ItemsSource as IList;
      if (itemsSource != null)
      {
        // Removes null entries everywhere except the last slot, then appends a null if the list
        // does not already end with one, so the text box is always the last container.
        for (int i = 0; i < itemsSource.Count - 1; i++)
        {
          if (itemsSource[i] == null)
          {
            itemsSource.RemoveAt(i);
          }
        }
        if (itemsSource.Count == 0 || itemsSource[itemsSource.Count - 1] != null)
        {
          itemsSource.Add(null);
        }
      }

      // The selected index is recomputed because the list edits above can shift positions.
      SelectedIndex = SelectedItem != null ? Items.IndexOf(SelectedItem) : -1;
      HasEmails = Items.Count > 0 && Items.Cast<object>().Any(i => i != null);
      if (SingleEmailMode)
      {
        // In single-email mode the text box is hidden once an email exists and shown again when
        // the list has none.
        _newEmail.Visibility = HasEmails ? Visibility.Collapsed : Visibility.Visible;
      }

      // Removed items stop being watched. The cast assumes every removed entry is an email view
      // model or null.
      if (e?.OldItems != null)
      {
        foreach (var email in e.OldItems)
        {
          PropertyChangedEventManager.RemoveHandler((IEmailAddressViewModel)email, OnItemEmailChanged, nameof(EmailAddressViewModel.Email));
        }
      }

      lockItemsChandedHandler = false;
    }

    protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
    {
      base.OnMouseRightButtonDown(e);

      // A right-click on the bare grid opens the text box's own context menu at the mouse. A
      // non-public TextEditor flag is set by reflection, and that step is skipped if the property
      // is not found.
      if (e.OriginalSource == _rootGrid && _newEmail.IsLoaded && _newEmail.ContextMenu != null)
      {
        var textEditor = GetProperty(_newEmail, "TextEditor")?.GetValue(_newEmail, null);
        GetProperty(textEditor, "IsContextMenuOpen")?.SetValue(textEditor, true);
        _newEmail.ContextMenu.PlacementTarget = _newEmail;
        _newEmail.ContextMenu.Placement = PlacementMode.MousePoint;
        _newEmail.ContextMenu.IsOpen = true;
      }
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnPreviewMouseLeftButtonDown(e);

      // Only clicks on the blank grid are handled, not clicks on chips or on the text box.
      if (e.OriginalSource == _rootGrid)
      {
        if (SelectedItem != null)
        {
          // Clearing the selection is refused while the selected email is invalid, so the click
          // falls through.
          if (CanChangeSelection)
          {
            SelectedItem = null;
            _newEmail.Focus();
            e.Handled = true;
          }
        }
        else
        {
          // A click on blank space while typing commits the text. Otherwise the click only focuses
          // the text box.
          if (_newEmail.IsKeyboardFocused)
          {
            TryAddNewEmail();
            e.Handled = true;
          }
          else
          {
            _newEmail.Focus();
            e.Handled = true;
          }
        }
      }
    }
    
    /// <summary>
    /// The handler is async void so that Return can yield to an open hint list before deciding
    /// whether edit mode ends.
    /// </summary>
    protected override async void OnPreviewKeyDown(KeyEventArgs e)
    {
      bool isEditMode = false;
      var emailItem = SelectedItem as EmailAddressViewModel;
      if (emailItem != null)
      {
        isEditMode = emailItem.IsEditMode;
      }

      switch (e.Key)
      {
        case Key.F2:
          var email = SelectedItem as EmailAddressViewModel;
          if (email != null && !email.IsEditMode)
          {
            email.IsEditMode = true;    
          }
          break;
        case Key.System:
        case Key.Apps:
          // Shift+F10 arrives as Key.System with SystemKey F10, and the Apps key arrives directly.
          // Both place the context menu just below the selected chip and mark it with Tag for
          // OnContextMenuLoaded.
          if (e.SystemKey == Key.F10 && Keyboard.Modifiers == ModifierKeys.Shift || e.Key == Key.Apps)
          {
            if (0 <= SelectedIndex)
            {
              var emailContainer = (ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as Border);
              if (emailContainer?.Child is EmailAddressItem)
              {
                _contextMenu.Placement = PlacementMode.RelativePoint;
                _contextMenu.PlacementTarget = emailContainer.Child;
                var containerPosition = emailContainer.TranslatePoint(new Point(), this);
                _contextMenu.HorizontalOffset = containerPosition.X;
                _contextMenu.VerticalOffset = containerPosition.Y + emailContainer.ActualHeight;
                _contextMenu.Tag = true;
              }
            }
          }
          break;
        case Key.Left:
          // While a chip is being edited, Left is not handled here, so the caret moves inside the
          // edit box.
          if (isEditMode)
          {
          }
          else if (_newEmail.IsFocused)
          {
            // With the caret at the start of the text box, Left selects index Count-2, the last
            // real email, skipping the trailing null.
            if (_newEmail.CaretIndex == 0 && Items.Count > 1)
            {
              SelectedIndex = Items.Count - 2;
              var emailContainer = (ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as Border);
              EmailAddressItem item = emailContainer?.Child as EmailAddressItem;
              item?.Focus();
              item?.SetSelectedState(true);
            }
          }
          else
          {
            MoveFocus(FocusNavigationDirection.Previous);
          }
          break;
        case Key.Right:
          if (!isEditMode)
          {
            if (!_newEmail.IsFocused)
            {
              // Once the last chip is reached, Right moves into the text box with the caret at its
              // start.
              if (!MoveFocus(FocusNavigationDirection.Next))
              {
                SelectedIndex = -1;
                _newEmail.CaretIndex = 0;
                _newEmail.Focus();
              }
              e.Handled = true;
            }
          }
          break;
        case Key.Back:
        case Key.Delete:
          if (_newEmail.IsFocused || isEditMode)
          {
            // Backspace or Delete in an empty text box removes the last email. Held-key repeats
            // are ignored so that one press removes at most one chip.
            if (_newEmail.CaretIndex == 0 && !e.IsRepeat && _newEmail.IsFocused && _newEmail.Text.Length == 0)
            {
              RemoveItemByIndex(Items.Count - 2);
              e.Handled = true;
            }
          }
          else
          {
            // With a chip selected and not being edited, the key removes that chip.
            RemoveItemByIndex(SelectedIndex);
            e.Handled = true;
          }
          break;
        case Key.Return:
          if (isEditMode)
          {
            var autocompleteTextBox = _editableItem?.FirstChildOfType<AutoCompleteTextBox>();
            // If the hint list is open, Enter is left unhandled and the handler yields so the hint
            // list can apply its choice before the email is checked.
            if (autocompleteTextBox == null || !autocompleteTextBox.IsHintsOpen)
            {
              e.Handled = true;
            }
            else
            {
              await Task.Yield();
            }
            
            // Edit mode ends only if the edited address is valid. An invalid address stays in edit
            // mode.
            if (ValidateEmail((_editableItem.DataContext as IEmailAddressViewModel)?.Email))
            {
              _editableItem.SetSelectedState(true);
            }
          }
          break;
        case Key.Escape:
          if (isEditMode)
          {
            // Escape restores the address saved by GoToEditMode.
            var emailItemToEdit = _editableItem.DataContext as IEmailAddressViewModel;
            if (emailItemToEdit != null)
            {
              emailItemToEdit.Email = _oldEmail;
              _editableItem.SetSelectedState(true);
              e.Handled = true;
            }
          }
          break;
      }
    }

    /// <summary>
    /// Looks up a non-public instance property by name and returns null when the object or property
    /// is missing.
    /// </summary>
    private PropertyInfo GetProperty(object obj, string propertyName)
    {
      return obj?.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.NonPublic);
    }

    /// <summary>
    /// Steps the selection without wrapping. Next stops at Count-2, the last real email, and
    /// returns false there so the caller can move to the text box instead.
    /// </summary>
    private bool MoveFocus(FocusNavigationDirection direction)
    {
      var moved = false;
      switch (direction)
      {
        case FocusNavigationDirection.Next:
          if (SelectedIndex < Items.Count - 2)
          {
            SelectedIndex++;
            moved = true;
          }
          break;

        case FocusNavigationDirection.Previous:
          if (SelectedIndex > 0)
          {
            SelectedIndex--;
            moved = true;
          }
          break;
      }

      return moved;
    }

    /// <summary>
    /// Records the chip being edited and its current address for the Return and Escape handling in
    /// OnPreviewKeyDown.
    /// </summary>
    internal void GoToEditMode(EmailAddressItem item)
    {
      _editableItem = item;
      _oldEmail = (item.DataContext as IEmailAddressViewModel)?.Email;
    }

    /// <summary>
    /// False only when the selected item is an email view model whose address fails validation,
    /// which locks the selection on that item.
    /// </summary>
    internal bool CanChangeSelection
    {
      get
      {
        var selectedEmail = SelectedItem as EmailAddressViewModel;
        if (selectedEmail == null)
        {
          return true;
        }
        return ValidateEmail(selectedEmail.Email);
      }
    }

    private static bool ValidateEmail(string email)
    {
      if (string.IsNullOrEmpty(email))
      {
        return false;
      }
      return EmailValidationRule.IsEmailAddressValid(email.Trim());
    }

    /// <summary>
    /// Blank text is valid whenever Items is non-empty. Because Items includes the trailing null,
    /// that holds whenever the list has been normalised. Otherwise the text is valid only if
    /// ParseEmails returns at least one email.
    /// </summary>
    private bool IsNewEmailValid(out IList<IEmailAddressViewModel> newEmails)
    {
      var valid = false;

      if (string.IsNullOrWhiteSpace(_newEmail.Text))
      {
        if (Items.Count > 0)
        {
          valid = true;
        }
        newEmails = null;
      }
      else
      {
        newEmails = ParseEmails(_newEmail.Text);
        valid = newEmails != null && newEmails.Count() > 0;
      }

      return valid;
    }

    private void RemoveItemByIndex(int index)
    {
      // The trailing null at Count-1 can be passed as an index but is never removed by Backspace,
      // which passes Count-2.
      if (Items.Count > 1 && Items.Count > index && index >= 0)
      {
        var editableItemsSource = Items as IEditableCollectionView;
        if (editableItemsSource != null && editableItemsSource.CanRemove)
        {
          // Removing the last real email moves focus to the text box. For any other chip, the next
          // chip is selected before removal, so it ends up selected at the removed index.
          if (Items.Count - 2 == index)
          {
            editableItemsSource.RemoveAt(index);
            SelectedIndex = -1;
            _newEmail.Focus();
          }
          else
          {
            SelectedIndex = index + 1;
            editableItemsSource.RemoveAt(index);
            Focus();
          }
        }
      }
    }

    private IList<IEmailAddressViewModel> ParseEmails(string emailsText)
    {
      if (emailsText?.Length < 5)
      {
        return null;
      }

      var emailsArray = new List<string>();
      if (emailsText.IndexOfAny(EmailSplitChars) > -1)
      {
        emailsArray.AddRange(emailsText.Split(EmailSplitChars, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim()));
      }
      else
      {
        emailsArray.Add(emailsText.Trim());
      }

      List<IEmailAddressViewModel> emails = new List<IEmailAddressViewModel>();
      foreach (var email in emailsArray)
      {
        EmailAddressViewModel emailAddress = new EmailAddressViewModel(email);
        if (emailAddress.Email.Length < 5 || !ValidateEmail(emailAddress.Email))
        {
          return null;
        }
        // A view model with no name gets one from the first ContactViewModel hint whose address
        // matches without regard to case.
        if (string.IsNullOrEmpty(emailAddress.Name))
        {
          var contact = Hints?.OfType<ContactViewModel>()
            .FirstOrDefault(c => string.Equals(c.Address, email, StringComparison.OrdinalIgnoreCase));
          if (contact != null)
          {
            emailAddress.Name = contact.Name;
          }
          emailAddress.Email = email;
        }
        emails.Add(emailAddress);
      }

      return emails;
    }

  }
}
