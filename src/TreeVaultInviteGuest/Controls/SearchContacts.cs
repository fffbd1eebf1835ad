/*
 * A WPF text box that filters, groups and sorts a bound contact collection as the user types. When
 * ItemsSource is assigned, the control takes the collection's default ListCollectionView. It
 * resolves the configured property names to PropertyInfo by reflecting on the first item, then
 * installs a group description, a custom comparer and a filter predicate on that view. Each text
 * change refreshes the view, so the filter and sort run again against the current Text. Changing
 * SelectedItem runs the bound command and raises SelectedContactChanged, and becoming visible
 * resets the selection to null.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows;
using System.Collections;
using System.Windows.Data;
using System.Windows.Input;
using System.Linq;

namespace FTM.UI.Common.TreeVaultInviteGuest.Controls
{
    public class SearchContacts : TextBox
    {
        private ScrollViewer _textScrollViewer;
        /// <summary>
        /// Taken from the template in OnApplyTemplate; the focus handler shows or hides it
        /// depending on where focus came from and whether Text is blank.
        /// </summary>
        private TextBlock _markTextBlock;

        /// <summary>
        /// GetDefaultView returns the same view for the same collection, so the grouping, sort and
        /// filter installed here are seen by every other binding to that source.
        /// </summary>
        public ListCollectionView CollectionView { get; private set; }
        /// <summary>
        /// Resolved by UpdatePropertyInfo from the first item; stays null when the name is empty,
        /// the source is null or empty, or no public property has that exact name.
        /// </summary>
        public PropertyInfo SearchPropertyInfo { get; private set; }
        public PropertyInfo SortPropertyInfo { get; private set; }
        public PropertyInfo GroupPropertyInfo { get; private set; }

        /// <summary>
        /// Raised from OnSelectedItemChanged with EventArgs.Empty, after the command has had its
        /// chance to run.
        /// </summary>
        public EventHandler SelectedContactChanged;

        #region Dependency properties

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(SearchContacts),
            new PropertyMetadata(null, new PropertyChangedCallback(OnItemsSourceChanged)));

        /// <summary>
        /// Setup only happens if GroupPropertyName is already non-empty when the source arrives, so
        /// the group name must be set before ItemsSource. The three property infos are resolved
        /// again here because the name callbacks may have run while there were no items to reflect
        /// on.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SearchContacts contactsSourceView) || string.IsNullOrEmpty(contactsSourceView.GroupPropertyName))
                return;

            // A null new value gives a null view, and the ?. checks below then skip every step.
            // The cast requires a source whose default view is a ListCollectionView, which is what
            // an IList produces.
            contactsSourceView.CollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(e.NewValue);
            var groupDescription = new PropertyGroupDescription(contactsSourceView.GroupPropertyName);

            contactsSourceView.SearchPropertyInfo = UpdatePropertyInfo(contactsSourceView, contactsSourceView.SearchPropertyName);
            contactsSourceView.SortPropertyInfo = UpdatePropertyInfo(contactsSourceView, contactsSourceView.SortPropertyName);
            contactsSourceView.GroupPropertyInfo = UpdatePropertyInfo(contactsSourceView, contactsSourceView.GroupPropertyName);
            if (contactsSourceView.CollectionView?.CanGroup == true)
            {
                contactsSourceView.CollectionView.GroupDescriptions.Add(groupDescription);
            }

            if (contactsSourceView.CollectionView?.CanSort == true)
            {
                // The comparer reads the control's current PropertyInfo values on every
                // comparison, so a later change of sort or group name takes effect at the next
                // Refresh.
                contactsSourceView.CollectionView.CustomSort = new ContactComparer(contactsSourceView);
            }

            if (contactsSourceView.CollectionView?.CanFilter == true)
            {
                // Runs for each item on every Refresh, and OnTextChanged triggers a Refresh on
                // each keystroke.
                contactsSourceView.CollectionView.Filter = contactsSourceView.Filter;
            }
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem),
            typeof(object),
            typeof(SearchContacts),
            new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedItemChanged)));

        /// <summary>
        /// CanExecute is given ContactSelectedCommandParametr, while Execute is given the new
        /// SelectedItem. Because dependency property callbacks fire only when the value actually
        /// changes, setting the same item twice does nothing.
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SearchContacts contactsSourceView))
                return;

            if (contactsSourceView.ContactSelectedCommand?.CanExecute(contactsSourceView.ContactSelectedCommandParametr) == true)
                contactsSourceView.ContactSelectedCommand.Execute(contactsSourceView.SelectedItem);

            contactsSourceView.SelectedContactChanged?.Invoke(contactsSourceView, EventArgs.Empty);
        }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public static readonly DependencyProperty GroupPropertyNameProperty = DependencyProperty.Register(nameof(GroupPropertyName),
            typeof(string),
            typeof(SearchContacts),
            new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnGroupPropertyNameChanged)));

        /// <summary>
        /// Resolution needs ItemsSource to contain at least one item; if it does not, the info
        /// becomes null, and OnItemsSourceChanged resolves it again later.
        /// </summary>
        private static void OnGroupPropertyNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SearchContacts contactsSourceView))
                return;
            contactsSourceView.GroupPropertyInfo = UpdatePropertyInfo(contactsSourceView, e.NewValue.ToString());
        }
        public string GroupPropertyName { get => (string)GetValue(GroupPropertyNameProperty); set => SetValue(GroupPropertyNameProperty, value); }


        public static readonly DependencyProperty SearchPropertyNameProperty = DependencyProperty.Register(nameof(SearchPropertyName),
            typeof(string),
            typeof(SearchContacts),
            new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnSearchPropertyNameChanged)));

        private static void OnSearchPropertyNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SearchContacts contactsSourceView))
                return;
            contactsSourceView.SearchPropertyInfo = UpdatePropertyInfo(contactsSourceView, e.NewValue.ToString());
        }
        public string SearchPropertyName { get => (string)GetValue(SearchPropertyNameProperty); set => SetValue(SearchPropertyNameProperty, value); }

        public static readonly DependencyProperty SortPropertyNameProperty = DependencyProperty.Register(nameof(SortPropertyName),
            typeof(string),
            typeof(SearchContacts),
            new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnSortPropertyNameChanged)));
        private static void OnSortPropertyNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SearchContacts contactsSourceView))
                return;
            contactsSourceView.SortPropertyInfo = UpdatePropertyInfo(contactsSourceView, e.NewValue.ToString());
        }
        public string SortPropertyName { get => (string)GetValue(SortPropertyNameProperty); set => SetValue(SortPropertyNameProperty, value); }

        private class ContactComparer : IComparer
        {
            /// <summary>
            /// Only an exact, case-sensitive match of the group value puts an item ahead of all
            /// other groups.
            /// </summary>
            private const string FirstGroup = ("My contact");

            private SearchContacts _control;
            public ContactComparer(SearchContacts control)
            {
                _control = control;
            }

            /// <summary>
            /// Null items sort first, and an empty group value on either side makes the pair
            /// compare as equal. For example, group "My contact" against "Family" returns -1.
            /// Within the same group, "Ann" against "Bob" compares the sort values
            /// culture-sensitively and returns a negative number. Convert.ToString turns a null
            /// value into an empty string, so an unresolved SortPropertyInfo makes every pair
            /// compare as 0.
            /// </summary>
            public int Compare(object x, object y)
            {
                if (x == null)
                    return -1;
                if (y == null)
                    return 1;

                var groupX = Convert.ToString(_control.GroupPropertyInfo?.GetValue(x));
                var groupY = Convert.ToString(_control.GroupPropertyInfo?.GetValue(y));

                if (string.IsNullOrEmpty(groupX) || string.IsNullOrEmpty(groupY))
                    return 0;

                if (groupX.Equals(FirstGroup) && !groupY.Equals(FirstGroup))
                    return -1;
                if (groupY.Equals(FirstGroup) && !groupX.Equals(FirstGroup))
                    return 1;

                var stringX = Convert.ToString(_control.SortPropertyInfo?.GetValue(x));
                var stringY = Convert.ToString(_control.SortPropertyInfo?.GetValue(y));
                return stringX.CompareTo(stringY);
            }
        }

        public static readonly DependencyProperty MarkTextProperty = DependencyProperty.Register(nameof(MarkText),
            typeof(string),
            typeof(SearchContacts),
            new PropertyMetadata(string.Empty));

        public string MarkText { get => (string)GetValue(MarkTextProperty); set => SetValue(MarkTextProperty, value); }

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(nameof(Content),
          typeof(object),
          typeof(SearchContacts), new PropertyMetadata(null));

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register(nameof(ContentTemplate),
          typeof(DataTemplate),
          typeof(SearchContacts), new PropertyMetadata(null));

        public DataTemplate ContentTemplate { get => GetValue(ContentTemplateProperty) as DataTemplate; set => SetValue(ContentTemplateProperty, value); }

        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register(nameof(TextMargin),
          typeof(Thickness),
          typeof(SearchContacts), new PropertyMetadata(new Thickness(0)));

        public Thickness TextMargin { get => (Thickness)GetValue(TextMarginProperty); set => SetValue(TextMarginProperty, value); }

        public static readonly DependencyProperty ContactSelectedCommandProperty = DependencyProperty.Register(nameof(ContactSelectedCommand),
            typeof(ICommand),
            typeof(SearchContacts), new PropertyMetadata(null));

        public ICommand ContactSelectedCommand { get => (ICommand)GetValue(ContactSelectedCommandProperty); set => SetValue(ContactSelectedCommandProperty, value); }

        public static readonly DependencyProperty ContactSelectedCommandParametrProperty = DependencyProperty.Register(nameof(ContactSelectedCommandParametr),
            typeof(object),
            typeof(SearchContacts), new PropertyMetadata(null));

        public object ContactSelectedCommandParametr { get => GetValue(ContactSelectedCommandParametrProperty); set => SetValue(ContactSelectedCommandParametrProperty, value); }
        #endregion

        /// <summary>
        /// Only the runtime type of the first item is inspected, so items of other types are
        /// assumed to share its properties. The name match is exact and case-sensitive.
        /// </summary>
        private static PropertyInfo UpdatePropertyInfo(SearchContacts owner, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || owner.ItemsSource == null)
                return null;

            object firstContact = null;
            var enumerator = owner.ItemsSource.GetEnumerator();
            if (enumerator.MoveNext())
            {
                firstContact = enumerator.Current;
            }
            if (firstContact == null)
                return null;

            return firstContact.GetType().GetProperties().FirstOrDefault(x => x.Name.Equals(propertyName));
        }

        #region structure

        public SearchContacts()
        {
            // Lets the theme style for this type supply the template, which must contain
            // PART_ContentHost and the mark text block.
            DefaultStyleKey = typeof(SearchContacts);
            IsVisibleChanged += SearchContacts_IsVisibleChanged;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // PART_ContentHost is the standard TextBox text host; applying a new template
            // subscribes GotFocus on the new viewer.
            _textScrollViewer = GetTemplateChild("PART_ContentHost") as ScrollViewer;

            if (_textScrollViewer != null)
            {
                _textScrollViewer.GotFocus += OnTextScrollViewerGotFocus;
            }
            _markTextBlock = GetTemplateChild("MT") as TextBlock;
        }

        private void OnTextScrollViewerGotFocus(object sender, RoutedEventArgs e)
        {
            // GotFocus is routed, so OriginalSource tells where focus arrived. Focus on this
            // control itself hides the mark. Focus on any other element inside the viewer shows
            // the mark only while Text is empty or whitespace.
            if (e.OriginalSource.GetType() == GetType())
            {
                _markTextBlock.Visibility = Visibility.Hidden;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(Text))
                    _markTextBlock.Visibility = Visibility.Visible;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // A no-op until a source has been set up; otherwise the filter is re-evaluated and the
            // sort reapplied for the new Text.
            CollectionView?.Refresh();
        }

        private bool Filter(object obj)
        {
            // When the search property is unresolved or not of type string, every item passes,
            // which means no filtering happens.
            if (typeof(string) != SearchPropertyInfo?.PropertyType) return true;
            var con = Convert.ToString(SearchPropertyInfo.GetValue(obj));
            // The match is case-insensitive and can be anywhere in the value: Text "an" finds
            // index 2 in "Joanna", so that item is kept. An empty Text matches at index 0, so
            // every item with a non-empty value is shown, while items with an empty or null value
            // are hidden.
            return !string.IsNullOrEmpty(con) && con.IndexOf(Text, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        private void SearchContacts_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing goes through OnSelectedItemChanged, so the command and event also fire with
            // a null selection whenever an item was selected before.
            if (IsVisible)
            {
                SelectedItem = null;
            }
        }
        #endregion
    }
}
