using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FTM.UI.Common.Converters
{
    /// <summary>
    /// Converter class that converts an enum to boolean.
    /// </summary>
    public class EnumToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Thread save singleton reference to an <see cref="EnumToBoolConverter"/>.
        /// </summary>
        public static IValueConverter Instance { get; } = new EnumToBoolConverter();

        /// <summary>
        /// Converts a source, that is an enum, into boolean, that is <value>True</value> there is a
        /// match with the <paramref name="parameter"/> else return <value>False</value>. 
        /// </summary>
        /// <param name="value">
        /// An object that the <paramref name="parameter"/> is compared with.
        /// </param>
        /// <param name="targetType">
        /// The <see cref="System.Enum"/> type that shall be returned.
        /// </param>
        /// <param name="parameter">
        /// An object, an enum, for which the <paramref name="value"/> is compared with.
        /// </param>
        /// <param name="culture"></param>
        /// <returns>
        /// Returns <value>True</value> if there is a match else return <value>False</value>.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue makes the binding use its fallback instead of forcing false.
            if (value == null || parameter == null)
            {
                return DependencyProperty.UnsetValue;
            }

            var checkValueType = value.GetType();
            // A typed enum parameter is compared directly. The string path below handles XAML,
            // where parameters usually arrive as names.
            if (parameter.GetType() == checkValueType && checkValueType.IsEnum)
            {
                return value.Equals(parameter);
            }

            var checkValue = parameter as string;
            if (checkValue == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Undefined numeric enum values, for example a cast 99, give UnsetValue rather than a
            // comparison.
            if (!Enum.IsDefined(value.GetType(), value))
            {
                return DependencyProperty.UnsetValue;
            }

            // Enum.Parse throws if the string is not a member name of the value's enum type.
            return Enum.Parse(checkValueType, checkValue).Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // A RadioButton-style binding writes back the parameter only when it is checked: the
            // button being unchecked leaves the newly picked value alone.
            if (!true.Equals(value))
            {
                return Binding.DoNothing;
            }

            if (parameter.GetType() == targetType)
            {
                return parameter;
            }

            var parameterValue = parameter as string;
            if (parameterValue == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Parses by name into the bound property's type; an unknown name throws.
            return Enum.Parse(targetType, parameterValue);
        }
    }
}
