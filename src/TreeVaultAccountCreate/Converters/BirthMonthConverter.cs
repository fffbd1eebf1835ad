/*
 * Shifts an int down by one for the view and back up by one on the way back: 3 becomes 2, and 2
 * becomes 3.
 */
namespace FTM.UI.Common.TreeVaultAccountCreate.Converters
{
	using System;
	using System.Globalization;
	using System.Windows.Data;
	public class BirthMonthConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return 	(int)value -1;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (int)value + 1;
		}
	
	}
}
