/*
 * User control for a two-list picker. The columns of each list come from the SourceGridView and
 * TargetGridView dependency properties. Selection changes in a list are copied into the items'
 * IsSelected flags, so the view model sees them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.Common
{
    public partial class FromListToList
    {
        public static readonly DependencyProperty SourceGridViewProperty = DependencyProperty.Register("SourceGridView", typeof(GridView), typeof(FromListToList));

        public GridView SourceGridView
        {
            get 
            { 
                return (GridView)GetValue(SourceGridViewProperty);
            }
            set 
            { 
                SetValue(SourceGridViewProperty, value);
            }
        }

        public static readonly DependencyProperty TargetGridViewProperty = DependencyProperty.Register("TargetGridView", typeof(GridView), typeof(FromListToList));

        public GridView TargetGridView
        {
            get 
            { 
                return (GridView)GetValue(TargetGridViewProperty);
            }
            set 
            { 
                SetValue(TargetGridViewProperty, value);
            } 
        }

        public FromListToList()
        {
            InitializeComponent();
        }

        public event Action SelectionChanged;
        /// <summary>
        /// Every item in either list must implement IFromListToListItemViewModel, or the Cast
        /// throws. Deselected items are cleared before newly selected ones are set, and
        /// SelectionChanged is raised once afterwards.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var removedItem in e.RemovedItems.Cast<IFromListToListItemViewModel>())
            {
                removedItem.IsSelected = false;
            }
            foreach (var addedItem in e.AddedItems.Cast<IFromListToListItemViewModel>())
            {
                addedItem.IsSelected = true;
            }

            if (SelectionChanged != null) SelectionChanged();
        }
    }
}
