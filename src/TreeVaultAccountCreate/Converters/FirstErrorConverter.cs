/*
 * Turns a collection of WPF ValidationError objects into the ErrorContent of its first entry. An
 * empty collection, or a value of any other type, gives null.
 */
namespace FTM.UI.Common.TreeVaultAccountCreate.Converters
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Windows.Controls;
	using System.Windows.Data;

	internal class FirstErrorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The as-cast and the type test check the same type, so errors is non-null once past
			// the check.
			var errors = value as IEnumerable<ValidationError>;
			if (!(value is IEnumerable<ValidationError>))
				return null;

			// Return the first error message or NULL if there are no validation errors set.
			return errors.FirstOrDefault()?.ErrorContent;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
