/*
 * Maps a ViewerDocument.StatusEnum to its localized tree-sharing status text from GlobalStrings,
 * for one-way binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using FTM.Shared;
using static FTM.Shared.TreeVault.ViewerDocument;

namespace FTM.UI.Common.Converters
{
    public class StatusEnumToLocalizedString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //The converter does nothing if the value is other then ViewerDocument.StatusEnum.
            string localizedString = string.Empty;
            // Non-StatusEnum input and statuses without a case return an empty string rather than
            // null, so bound text shows blank.
            if ((value is StatusEnum))
            {
                switch ((StatusEnum)value)
                {
                    case StatusEnum.Invited:
                        localizedString = GlobalStrings.TreeSharingPersonStatus_Invited;
                        break;

                    case StatusEnum.Joined:
                        localizedString = GlobalStrings.TreeSharingPersonStatus_Joined;
                        break;

                    case StatusEnum.Accepted:
                        // Accepted uses the InvitationAccepted string.
                        localizedString = GlobalStrings.TreeSharingPersonStatus_InvitationAccepted;
                        break;

                    // Declined shows the text held under the Rejected key.
                    case StatusEnum.Declined:
                        localizedString = GlobalStrings.TreeSharingPersonStatus_Rejected;
                        break;
                }
            }
            return localizedString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only display is supported; binding back throws.
            throw new NotImplementedException();
        }
    }
}
