/*
 * Maps a bool to Visibility the opposite way from the usual converter, so true hides the element.
 * Instance gives XAML one shared copy.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FTM.UI.Converters
{
	/// <summary>True gives Collapsed, false (or anything else) Visible; back, Visible gives false.</summary>
	public class InverseBooleanToVisibilityConverter : IValueConverter
	{
		public static readonly InverseBooleanToVisibilityConverter Instance = new InverseBooleanToVisibilityConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			=> value is bool b && b ? Visibility.Collapsed : Visibility.Visible;

		/// <summary>
		/// Hidden and Collapsed both convert back to true.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> !(value is Visibility v && v == Visibility.Visible);
	}
}
