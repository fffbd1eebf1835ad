namespace FTM.UI.Common.TreeVaultAccountCreate.Converters
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	public class EnumToBoolConverter : IValueConverter
	{
		/// <summary>
		/// True when the source equals this control's parameter, as in one radio button per enum
		/// value. A null value throws.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
   			// value is the data from the source
			return value.Equals(parameter);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// value is the data from the target/UI 
			// that needs to be converted back to 
			// the type of the source
			if (!value.Equals(true))
			{
				// Unchecking leaves the source alone, so only the button being checked writes its
				// parameter back.
				return Binding.DoNothing;
			}
			else
			{
				return parameter;
			}
		} 
	}
}
