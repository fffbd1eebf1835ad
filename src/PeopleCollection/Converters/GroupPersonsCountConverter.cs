/*
 * Turns a bound IPersonGroupInfo into the text shown for its person count, leaving the formatting
 * to ColorCodingUtil.MakeGroupPersonsCountString; any other value, including null, gives null.
 */
using System;
using System.Globalization;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FTM.Shared.Controls;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleCollection.Converters
{
    public class GroupPersonsCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is IPersonGroupInfo groupInfo))
            {
                return null;
            }

            return ColorCodingUtil.MakeGroupPersonsCountString(groupInfo.PersonsCount);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Whatever comes in, ConvertBack returns 0.
            return 0;
        }
    }
}
