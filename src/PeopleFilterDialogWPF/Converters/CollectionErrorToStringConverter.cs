/*
 * Turns a read-only collection of WPF ValidationError objects into a ValidationErrorDecorator
 * whose Error text follows that collection. Any other input, null included, converts to an empty
 * string.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Converters
{
    public class CollectionErrorToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ReadOnlyObservableCollection<ValidationError> collection))
            {
                return string.Empty;
            }
            // Each conversion builds a new decorator, and each one subscribes to the collection's
            // change events.
            return new ValidationErrorDecorator(collection);

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
