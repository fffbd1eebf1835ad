/*
 * Keeps a ListView's GridView columns filling the list's width by letting one designated column,
 * set through Column, absorb changes in space. On Loaded it hooks each header gripper's drag, the
 * inner ScrollViewer's scroll changes and the list's size changes, then hands the designated
 * column the leftover width. Drags, resizes and vertical scroll bar changes all go through
 * UpdateColumnSize, which applies a width change only when the result stays between zero and the
 * usable width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Input;
using System.Windows.Interactivity;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Behaviors
{
    public class GridViewColumnBehavior : Behavior<ListView>
    {
        private List<Thumb> thumbs;
        private GridViewColumnCollection columns;

        #region Methods

        protected override void OnAttached()
        {
            this.AssociatedObject.Loaded += OnLoaded;
            this.AssociatedObject.PreviewMouseDoubleClick += OnMouseDoubleClick;
            // The same delegate instance is kept so that RemoveHandler in OnLoaded and OnDetaching
            // matches the one that was added.
            handler = Thumb_DragDelta;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Loaded -= OnLoaded;
            if (thumbs == null) return;
            foreach (Thumb thumb in thumbs)
            {
                thumb.RemoveHandler(Thumb.DragDeltaEvent, handler);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a thumb from getting a second handler when Loaded fires
            // again; passing true makes the handler run even after the thumb's own drag handling
            // has marked the event handled.
            thumbs = UITreeSearches.FindVisualChildren<Thumb>(AssociatedObject)
                .Where(x => x.Name.Equals("PART_HeaderGripper"))
                .Select(x =>
                {
                    x.RemoveHandler(Thumb.DragDeltaEvent, handler);
                    x.AddHandler(Thumb.DragDeltaEvent, handler, true);
                    return x;
                })
                .ToList();
            columns = (AssociatedObject.View as GridView).Columns;
            scrollColumn = columns.Last();
            if (scrollViewer != null) scrollViewer.ScrollChanged -= OnScrollChanged;
            scrollViewer = UITreeSearches.FindVisualChildren<ScrollViewer>(AssociatedObject).FirstOrDefault();
            scrollViewer.ScrollChanged += OnScrollChanged;
            // Must come after columns and scrollColumn are set, because the property setter calls
            // UpdateColumnSize, which walks the columns.
            VerticalScrollBarVisibilty = scrollViewer.ComputedVerticalScrollBarVisibility;
            AssociatedObject.SizeChanged -= OnSizeChanged;
            AssociatedObject.SizeChanged += OnSizeChanged;
            // Gives the leftover width to the designated column: with 600 usable and columns
            // summing 450, Column grows by 150.
            UpdateColumnSize(Column, ActualSize - WidthAllColumn());
        }

        private void OnScrollChanged(object s, ScrollChangedEventArgs a)
        {
            VerticalScrollBarVisibilty = scrollViewer.ComputedVerticalScrollBarVisibility;
        }

        private void OnSizeChanged(object s, SizeChangedEventArgs a)
        {
            // The designated column takes the whole change in list width, so going from 600 to 650
            // widens it by 50.
            UpdateColumnSize(Column, a.NewSize.Width - a.PreviousSize.Width);
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (UITreeSearches.FindVisualParent<GridViewColumnHeader>(e.OriginalSource as DependencyObject) != null)
            {
                e.Handled = true;
            }
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var currentThumb = sender as Thumb;
            if (currentThumb == null) return;
            var header = UITreeSearches.FindVisualParent<Grid>(currentThumb).TemplatedParent as GridViewColumnHeader;
            if (header == null) return;
            var currentColumn = header.Column;
            var currentColumnSize = e.HorizontalChange;
            // The first other column in the collection, not necessarily the dragged column's
            // neighbour; it trades width with the designated column.
            var nextColumn = columns.FirstOrDefault(x => !x.Equals(currentColumn));
            if (currentColumn == Column)
            {
                // While the designated column is narrower than the usable width, the other column
                // moves the opposite way, provided it still has width or the columns don't yet
                // fill the list.
                if (nextColumn.Width > 0 || WidthAllColumn() < ActualSize)
                {
                    if (currentColumn.Width < ActualSize)
                    {
                        UpdateColumnSize(nextColumn, -currentColumnSize);
                        return;
                    }
                }

                // Otherwise the other column collapses to zero and the designated column is cut
                // back to the usable width: with 500 usable and a width of 520, it shrinks by 20.
                var lastCorrectSize = currentColumn.Width - ActualSize;
                UpdateColumnSize(nextColumn, -nextColumn.Width);
                UpdateColumnSize(currentColumn, -lastCorrectSize);
            }
            else
            {
                // Dragging any other column acts only when the columns overflow: with 400 usable
                // and 430 in total, the dragged column shrinks by 30.
                if (ActualSize < WidthAllColumn())
                {
                    var deltaSize = ActualSize - WidthAllColumn();
                    UpdateColumnSize(currentColumn, deltaSize);
                }
            }
        }

        private void UpdateColumnSize(GridViewColumn column, double deltaSize)
        {
            if (column == null) return;
            // Pins each width to its rendered width first, so auto-sized columns have a number to
            // add to.
            foreach (GridViewColumn c in columns)
            {
                c.Width = c.ActualWidth;
            }
            var newSize = column.Width + deltaSize;
            // A change that would go below zero or past the usable width is dropped entirely, not
            // clamped.
            if (newSize < 0) return;
            if (ActualSize < newSize) return;
            column.Width += deltaSize;
        }

        private double WidthAllColumn()
        {
            return columns.Sum(x => x.ActualWidth);
        }

        #endregion Methods

        #region Properties

        public GridViewColumn Column
        {
            get { return (GridViewColumn)GetValue(ColumnProperty); }
            set { SetValue(ColumnProperty, value); }
        }

        public static readonly DependencyProperty ColumnProperty =
            DependencyProperty.Register("Column", typeof(GridViewColumn),
            typeof(GridViewColumnBehavior), new PropertyMetadata(null));

        private DragDeltaEventHandler handler;

        private GridViewColumn scrollColumn;
        private ScrollViewer scrollViewer;

        private Visibility verticalScrollBarVisibility = Visibility.Collapsed;

        private double deltaHeight;

        private double ActualSize
        {
            get
            {
                return this.AssociatedObject.ActualWidth - deltaHeight;
            }
        }

        private Visibility VerticalScrollBarVisibilty
        {
            get
            {
                return verticalScrollBarVisibility;
            }
            set
            {
                // Only a real change acts; if the old value was Visible, the reserved 24 goes back
                // to the last column, and any other old value reserves 24 and takes it from that
                // column.
                if (verticalScrollBarVisibility == value) return;
                if (verticalScrollBarVisibility == Visibility.Visible)
                {
                    UpdateColumnSize(scrollColumn, deltaHeight);
                    deltaHeight = 0;
                }
                else
                {
                    deltaHeight = 24;
                    UpdateColumnSize(scrollColumn, -deltaHeight);
                }
                verticalScrollBarVisibility = value;
            }
        }

        #endregion Properties
    }
}
