/*
 * Wraps an IDate so that it can be sorted through the non-generic IComparable and shown as text
 * through ToString.
 */
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    public class DateWrapper : IComparable
    {
        #region Fields

        private readonly IDate _date;

        #endregion Fields

        #region Constructor

        public DateWrapper(IDate date)
        {
            _date = date;
        }
        #endregion Constructor

        #region Methods

        public int CompareTo(object obj)
        {
            // Only a wrapped Date counts on the other side, and only an IComparable<Date> on this
            // side; anything else counts as null. Nulls sort first: both null gives 0, and this
            // null against a date gives -1.
            var date = (obj as DateWrapper)?._date as Date;
            var thisDate = _date as IComparable<Date>;
            return thisDate == null && date == null
                ? 0
                : (thisDate == null
                    ? -1
                    : (date == null
                        ? 1
                        : thisDate.CompareTo(date)));
        }

        public override string ToString()
        {
            // Gives an empty string when the wrapped value is null or does not implement
            // IFormattableEx.
            return (_date as IFormattableEx)?.ToString(DateFormatInfo.Default) ?? string.Empty;
        }

        #endregion Methods
    }
}
