/*
 * Lets XAML turn on sorting by column header for a ListView through two attached properties:
 * AutoSort on the ListView hooks a routed Click handler for all its column headers, and
 * PropertyName on each GridViewColumn names the item property to sort by. A header click reads
 * that column's PropertyName and replaces the view's sort with one key on it, toggling direction
 * on repeat clicks. ApplySort can also be called directly, for example to set a first order.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FTM.UI.Common.TreeVaultInviteGuest.Behavior
{
    /// <summary>
    /// Sorting of a ListView's GridView by column: a column names the property it sorts by
    /// (PropertyName); with AutoSort on the ListView, clicking a column's header sorts by it,
    /// ascending, and clicking it again reverses the order.
    /// </summary>
    public static class GridViewSort
    {
        public static readonly DependencyProperty AutoSortProperty = DependencyProperty.RegisterAttached("AutoSort", typeof(bool), typeof(GridViewSort), new PropertyMetadata(false, OnAutoSortChanged));

        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.RegisterAttached("PropertyName", typeof(string), typeof(GridViewSort), new PropertyMetadata(null));

        public static bool GetAutoSort(DependencyObject obj) => (bool)obj.GetValue(AutoSortProperty);

        public static void SetAutoSort(DependencyObject obj, bool value) => obj.SetValue(AutoSortProperty, value);

        public static string GetPropertyName(DependencyObject obj) => (string)obj.GetValue(PropertyNameProperty);

        public static void SetPropertyName(DependencyObject obj, string value) => obj.SetValue(PropertyNameProperty, value);

        /// <summary>Sorts the list's items by the property, ascending or descending.</summary>
        public static void ApplySort(ListView listView, string propertyName, bool ascending)
        {
            // A bound list sorts the default view of its ItemsSource; with no ItemsSource,
            // GetDefaultView(null) gives null and the ItemCollection, itself a view, is sorted
            // instead.
            ICollectionView view = CollectionViewSource.GetDefaultView(listView.ItemsSource) ?? listView.Items;
            // Clearing first keeps the sort to a single key, so a new column replaces the previous
            // one instead of becoming a secondary key.
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription(propertyName, ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        }

        private static void OnAutoSortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListView listView)
            {
                // Removing before adding keeps at most one handler attached, and turning AutoSort
                // off leaves it detached; removing a handler that was never added does nothing.
                listView.RemoveHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnColumnHeaderClick));
                if ((bool)e.NewValue)
                {
                    listView.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnColumnHeaderClick));
                }
            }
        }

        private static void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            var listView = (ListView)sender;
            // A click on the filler header past the last column (no Column) or on a column without
            // PropertyName yields null and is ignored.
            string propertyName = (e.OriginalSource as GridViewColumnHeader)?.Column == null ? null : GetPropertyName(((GridViewColumnHeader)e.OriginalSource).Column);
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }
            ICollectionView view = CollectionViewSource.GetDefaultView(listView.ItemsSource) ?? listView.Items;
            // With the list sorted ascending by Name, a click on Name gives false (descending); a
            // further click fails the Ascending test and gives true again; a click on any other
            // column starts it ascending.
            bool ascending = !(view.SortDescriptions.Count > 0 && view.SortDescriptions[0].PropertyName == propertyName && view.SortDescriptions[0].Direction == ListSortDirection.Ascending);
            ApplySort(listView, propertyName, ascending);
        }
    }
}
