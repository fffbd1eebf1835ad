/*
 * Attached properties for GridView columns. AlowResize only stores a flag, true by default.
 * MinWidth, 10 by default, enforces a lower bound on width. Setting it clamps the column at once
 * and hooks the column's property changes, so every later ActualWidth change clamps it again.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.Common
{
    public static class GridViewColumnService
    {
        public static readonly DependencyProperty AlowResizeProperty =
            DependencyProperty.RegisterAttached("AlowResize", typeof(bool), typeof(GridViewColumnService), new PropertyMetadata(true));

        public static bool GetAlowResize(DependencyObject obj)
        {
            return (bool)obj.GetValue(AlowResizeProperty);
        }

        public static void SetAlowResize(DependencyObject obj, bool value)
        {
            obj.SetValue(AlowResizeProperty, value);
        }

        public static readonly DependencyProperty MinWidthProperty =
            DependencyProperty.RegisterAttached("MinWidth", typeof(double), typeof(GridViewColumnService), new PropertyMetadata(10d, MinWidthChanged));

        public static double GetMinWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(MinWidthProperty);
        }

        public static void SetMinWidth(DependencyObject obj, double value)
        {
            obj.SetValue(MinWidthProperty, value);
        }

        private static void MinWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var column = d as GridViewColumn;
            if (column != null)
            {
                // Removing the handler before adding it keeps one subscription per column when
                // MinWidth is set more than once.
                SetMinWidth(column);
                ((INotifyPropertyChanged) column).PropertyChanged -= OnColumnWidthChanged;
                ((INotifyPropertyChanged) column).PropertyChanged += OnColumnWidthChanged;
            }
        }

        private static void OnColumnWidthChanged(object sender, PropertyChangedEventArgs e)
        {
            var column = sender as GridViewColumn;
            if (column != null && e.PropertyName == "ActualWidth")
            {
                SetMinWidth(column);
            }
        }

        private static void SetMinWidth(GridViewColumn column)
        {
            var minWidth = (double) column.GetValue(MinWidthProperty);
            // A NaN width, meaning auto size, is left alone, so such a column keeps sizing to
            // its content.
            if (column.Width < minWidth)
            {
                // SetCurrentValue changes the width without replacing a binding or style value on
                // Width. With MinWidth 10, a column dragged to 4 is set back to 10.
                column.SetCurrentValue(GridViewColumn.WidthProperty, minWidth);
            }
        }
    }
}
