/*
 * Copies an IList from the SelectedItems dependency property into the selection of the attached
 * ListView, and can scroll the first item into view. The copy happens only when a new value is
 * assigned to the property. Adding items to the same list instance does not trigger it, and
 * selection changes made in the view are not written back.
 */
namespace FTM.UI.Common.PeopleFilterDialogWPF.Behaviors
{
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;

    public class ListViewSelectedItemsBehavior : Behavior<ListView>
    {
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(IList), typeof(ListViewSelectedItemsBehavior),
                                        new PropertyMetadata(null, OnSelectedItemsChanged));

        public static readonly DependencyProperty ScrollToSelectedItemProperty =
            DependencyProperty.Register("ScrollToSelectedItem", typeof(bool), typeof(ListViewSelectedItemsBehavior),
                                        new PropertyMetadata(false));

        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// Clearing runs before the null check, so assigning null empties the ListView's selection.
        /// </summary>
        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as ListViewSelectedItemsBehavior;
            if (behavior == null)
            {
                return;
            }

            var listView = behavior?.AssociatedObject;
            // A value assigned before the behavior is attached is skipped here, and nothing in
            // this class applies it later.
            if (listView == null)
            {
                return;
            }

            listView.SelectedItems.Clear();
            var newList = e.NewValue as IList;

            if (newList == null)
            {
                return;
            }

            foreach (var item in newList)
            {
                listView.SelectedItems.Add(item);
            }

            // ScrollToSelectedItem is read only at the moment of the change. For a new list of
            // three items, the view scrolls to newList[0]; for an empty list, it does not scroll.
            if (behavior.ScrollToSelectedItem && newList.Count > 0)
            {
                behavior.AssociatedObject.ScrollIntoView(newList[0]);
            }
        }

        /// <summary>
        /// Gets or sets ScrollToSelectedItem.
        /// </summary>
        /// <value>ScrollToSelectedItem.</value>
        public bool ScrollToSelectedItem
        {
            get { return (bool)GetValue(ScrollToSelectedItemProperty); }
            set { SetValue(ScrollToSelectedItemProperty, value); }
        }
    }
}
