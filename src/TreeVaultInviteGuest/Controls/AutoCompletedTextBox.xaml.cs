/*
 * Turns a text box into an autocomplete field whose hint list is a popup list box taken from the
 * control template. Each text change sorts and filters the list box's default collection view
 * against the typed text and opens or closes the popup. Arrow keys move the highlight, and Enter,
 * a click or a selection change writes the chosen entry into Text. While the popup is open, the
 * box holds subtree mouse capture and listens for lost capture and lost keyboard focus. Either
 * loss queues ClosePopup, which undoes the capture, the handlers and the view's filter and sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;
using FTM.UI.Extensions;
using DependencyObject = System.Windows.DependencyObject;
using DependencyProperty = System.Windows.DependencyProperty;
using IInputElement = System.Windows.IInputElement;
using ItemsControl = System.Windows.Controls.ItemsControl;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using PropertyMetadata = System.Windows.PropertyMetadata;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using SelectionChangedEventHandler = System.Windows.Controls.SelectionChangedEventHandler;
using TemplatePartAttribute = System.Windows.TemplatePartAttribute;
using TextBox = System.Windows.Controls.TextBox;
using TextChangedEventArgs = System.Windows.Controls.TextChangedEventArgs;

namespace FTM.UI.Common.TreeVaultInviteGuest.Controls
{
    /// <summary>
    /// OnTextChanged skips all hint handling while either of these parts has not been found in the
    /// applied template.
    /// </summary>
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_HintsSelector", Type = typeof(ListBox))]
    public class AutoCompleteTextBox : TextBox
    {
        #region DependencyProperties

        /// <summary>
        /// Filtering reads the ItemsSource of the PART_HintsSelector list box, not this property,
        /// so the template must pass the values through.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(AutoCompleteTextBox),
            new PropertyMetadata(null));

        #region ItemsSource property

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        #endregion

        #endregion DependencyProperties



        private Popup _hintPopup;
        private ListBox _hintSelector;
        /// <summary>
        /// Upper limit on how many matches one filter pass lets through.
        /// </summary>
        private const int MaxHintItemsCount = 20;

        /// <summary>
        /// Stays false until a template supplying the popup part has been applied.
        /// </summary>
        public bool IsHintsOpen => _hintPopup?.IsOpen ?? false;

        public AutoCompleteTextBox()
        {
            // Makes WPF look up the theme style keyed by this type rather than the TextBox style.
            DefaultStyleKey = typeof(AutoCompleteTextBox);
            // Closing is queued at Background priority so it runs after pending input and layout
            // work, for example a click on a hint that is still being handled.
            MouseEventHandler = (s, a) =>
            {
                Dispatcher.InvokeAsync(ClosePopup, DispatcherPriority.Background);
            };
            KeyboardFocusChangedEventHandler = (s, a) =>
            {
                Dispatcher.InvokeAsync(ClosePopup, DispatcherPriority.Background);
            };
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _hintSelector = GetTemplateChild("PART_HintsSelector") as ListBox;
            _hintPopup = GetTemplateChild("PART_Popup") as Popup;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_hintSelector == null || _hintPopup == null)
            {
                return;
            }

            // Opens only when at least one hint matches; empty text or no matches closes an open
            // popup.
            if (ApplyFilterToHintsList())
            {
                OpenPopup();
            }
            else if (_hintPopup.IsOpen)
            {
                ClosePopup();
            }

            // Keeps the caret visible only while the user is typing in this box.
            if (IsKeyboardFocused)
            {
                ScrollToCarret();
            }
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            ScrollToCarret();
        }

        private void ScrollToCarret()
        {
            // Takes the trailing edge of the character at the caret.
            var carretRect = GetRectFromCharacterIndex(CaretIndex, true);
            // When the caret is past the last character, the box scrolls to its end first.
            if (CaretIndex == Text.Length)
            {
                this.ScrollToEnd();
                if (!carretRect.IsEmpty)
                {
                    // The caret rectangle has no width, so it is widened to one unit to give
                    // BringIntoView an area to show.
                    carretRect.Width = 1D;
                }
            }

            this.BringIntoView(carretRect);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Detached so that arrow keys changing SelectedIndex only move the highlight and do
            // not commit the text through OnHintSelectorSelectionChanged.
            _hintSelector.SelectionChanged -= OnHintSelectorSelectionChanged;

            switch (e.Key)
            {
                case Key.Up:
                    // Stops at the first item instead of moving to -1.
                    if (_hintSelector.SelectedIndex > 0)
                    {
                        _hintSelector.SelectedIndex--;
                    }

                    _hintSelector.ScrollIntoView(_hintSelector.SelectedItem);
                    break;
                case Key.Down:
                    _hintSelector.SelectedIndex++;
                    _hintSelector.ScrollIntoView(_hintSelector.SelectedItem);
                    break;
                case Key.Enter:
                    // With one hint left, Enter takes it even when nothing is highlighted;
                    // otherwise Enter needs a highlighted item. Handled stops the TextBox from
                    // processing the key further.
                    if (_hintPopup.IsOpen && _hintSelector.Items.Count == 1)
                    {
                        SetSelectedItemToText(_hintSelector.Items[0]);
                        ClosePopup();
                        e.Handled = true;
                    }
                    else if (_hintPopup.IsOpen && _hintSelector.SelectedIndex >= 0)
                    {
                        SetSelectedItemToText(null);
                        ClosePopup();
                        e.Handled = true;
                    }

                    break;
            }

            // Reattached only while the popup stays open, so mouse selection still commits.
            if (_hintPopup.IsOpen)
            {
                _hintSelector.SelectionChanged += OnHintSelectorSelectionChanged;
            }
        }

        /// <summary>
        /// Sorts hints by where the typed text first occurs and filters out non-matches. A new
        /// instance is built for each text change, which resets the match count.
        /// </summary>
        private class ComparePrediacte : IComparer
        {
            private readonly string _compare;
            private int _showCount;

            public ComparePrediacte(string text)
            {
                _compare = text;
                _showCount = MaxHintItemsCount;
            }

            /// <summary>
            /// Example with text "an": "Anna" matches at 0 and "Joan" at 2, so "Anna" sorts first.
            /// Equal positions fall back to a culture-aware string comparison.
            /// </summary>
            public int Compare(object x, object y)
            {
                var valx = Convert.ToString(x);
                var valy = Convert.ToString(y);
                var first = valx.IndexOf(_compare, StringComparison.InvariantCultureIgnoreCase);
                var second = valy.IndexOf(_compare, StringComparison.InvariantCultureIgnoreCase);
                if (first == second)
                {
                    return valx.CompareTo(valy);
                }

                // A non-match gives -1 and would sort first, but the filter has already removed
                // it.
                if (first <= second)
                {
                    return -1;
                }

                return 1;
            }

            public bool Predicate(object obj)
            {
                var str = obj.ToString();
                var show = !string.IsNullOrEmpty(str) &&
                           (str.IndexOf(_compare, StringComparison.InvariantCultureIgnoreCase) >= 0);
                // Counts down only on matches, so after 20 matches every later item is hidden even
                // if it contains the text.
                return show && _showCount-- > 0;
            }
        }

        private bool ApplyFilterToHintsList()
        {
            // The default view is shared by every binding to the same collection, so the sort and
            // filter reach those bindings too until ClosePopup clears them.
            if (string.IsNullOrEmpty(Text) ||
                !(CollectionViewSource.GetDefaultView(_hintSelector.ItemsSource) is ListCollectionView collection)) 
                return false;

            var compare = new ComparePrediacte(Text);
            if (collection.CanSort) collection.CustomSort = compare;
            if (collection.CanFilter) collection.Filter = compare.Predicate;
            
            // An empty view after filtering reports false, which makes OnTextChanged close the
            // popup.
            return !collection.IsEmpty;
        }

        private void OnHintSelectorSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Detached first so that changing Text and closing the popup cannot re-enter this
            // handler.
            _hintSelector.SelectionChanged -= OnHintSelectorSelectionChanged;
            if (_hintSelector.SelectedIndex >= 0)
            {
                SetSelectedItemToText();
            }

            if (_hintPopup.IsOpen)
            {
                ClosePopup();
            }
        }

        private void SetSelectedItemToText(object item = null)
        {
            // An explicit item wins over the list box's selected value; contact entries get
            // special formatting.
            var opt = (item ?? _hintSelector.SelectedValue) as ContactViewModel;

            if (opt != null)
            {
                if (!string.IsNullOrWhiteSpace(opt.Name))
                {
                    Text = '\u0001' + WebUtility.UrlEncode(opt.Name) + '\u0002' + opt.Address;
                }
                else
                {
                    Text = opt.Address;
                }
            }
            else
            {
                Text = (item ?? _hintSelector.SelectedValue)?.ToString();
            }

            // A trailing space is always appended after the chosen value.
            Text += " ";
            this.Focus();
            //find parent EmailAddressItem
            var parent = this.FindParent<EmailAddressItem>();
            // Inside an EmailAddressItem, the caret goes to the start and the parent item is
            // marked selected and scrolled into view; otherwise the caret goes to the end of the
            // text.
            if (parent != null)
            {
                CaretIndex = 0;
                parent.SetSelectedState(true);
                parent.ApplyTemplate();
                parent.BringIntoView();
            }
            else
            {
                CaretIndex = Text.Length;
            }
        }

        private MouseEventHandler MouseEventHandler { get; set; }

        private KeyboardFocusChangedEventHandler KeyboardFocusChangedEventHandler { get; set; }

        private void OpenPopup()
        {
            // Skipped when already open or already capturing, so handlers are never attached
            // twice.
            if (IsMouseCaptured || _hintPopup.IsOpen) return;
            _hintPopup.IsOpen = true;
            // Subtree capture lets this box receive mouse input both for itself and for the
            // popup's list.
            Mouse.Capture(this, CaptureMode.SubTree);
            Mouse.AddLostMouseCaptureHandler(this, MouseEventHandler);
            Keyboard.AddLostKeyboardFocusHandler(this, KeyboardFocusChangedEventHandler);

            // Clears any old highlight before the selection handler attaches, so the clear does
            // not commit a value.
            _hintSelector.SelectedIndex = -1;
            _hintSelector.SelectionChanged += OnHintSelectorSelectionChanged;
            _hintSelector.PreviewMouseDown += _hintSelector_PreviewMouseDown;
        }

        private void _hintSelector_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Resolves the clicked element to its ListBoxItem; clicks outside any item give null
            // and are ignored.
            var item = (ListBoxItem)ItemsControl.ContainerFromElement(_hintSelector, e.OriginalSource as DependencyObject);
            if (item != null)
            {
                // Selecting the item fires SelectionChanged, and OnHintSelectorSelectionChanged
                // then commits it and closes the popup. Handled blocks the list box's own mouse
                // processing.
                item.IsSelected = true;
                e.Handled = true;
                var parent = this.FindParent<EmailAddressItem>();
                if (parent != null)
                {
                    parent.SetSelectedState(true);
                }
            }
        }

        /// <summary>
        /// Can be called when the popup is already closed, because each removal and release here
        /// has nothing to undo.
        /// </summary>
        private void ClosePopup()
        {
            _hintPopup.IsOpen = false;
            Mouse.RemoveLostMouseCaptureHandler(this, MouseEventHandler);
            Keyboard.RemoveLostKeyboardFocusHandler(this, KeyboardFocusChangedEventHandler);
            this.ReleaseMouseCapture();

            _hintSelector.SelectionChanged -= OnHintSelectorSelectionChanged;
            _hintSelector.PreviewMouseDown -= _hintSelector_PreviewMouseDown;
            var collection = CollectionViewSource.GetDefaultView(_hintSelector.ItemsSource);
            // Clears the sort descriptions and the filter so the shared default view shows the
            // full list again.
            collection.SortDescriptions.Clear();
            collection.Filter = null;
        }
    }
}
