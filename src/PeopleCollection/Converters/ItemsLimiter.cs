/*
 * Reverses a bound sequence and, when the converter parameter parses to a positive integer, keeps
 * only that many items, so the last items of the source come first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FTM.Shared.Controls;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleCollection.Converters
{
    public class ItemsLimiter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IEnumerable<object> enumerable))
            {
                return null;
            }

            var reversed = enumerable.Reverse();

            // Example: items A,B,C,D,E with parameter "3" give E,D,C; a missing, zero, negative or
            // non-numeric parameter returns all five reversed.
            if (int.TryParse((string) parameter, out int maxCount) && maxCount > 0)
            {
                return reversed.Take(maxCount);
            }

            return reversed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
