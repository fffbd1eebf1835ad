/*
 * Value converter that shows an element only when the bound sequence is empty, and collapses it
 * for a non-empty sequence or a value that is not a sequence.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FTM.UI.Common.TreeVaultInviteGuest.Converters
{
    public class ItemsCountToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable items)
            {
                // Parsed as (MoveNext() ?? true) ? Collapsed : Visible, so a first element found
                // means Collapsed.
                return items.GetEnumerator()?.MoveNext() ?? true ? Visibility.Collapsed : Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
