using System;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels.InviteLivingRelatives
{
    /// <summary>
    /// Wraps an IDate so that it can be sorted through the non-generic IComparable and shown as
    /// text. Dates that are missing or cannot be compared sort before dates that can.
    /// </summary>
    public class DateWrapper : IComparable
    {
        readonly IDate _date;

        public DateWrapper(IDate date)
        {
            _date = date;
        }

        /// <summary>
        /// Both sides null gives 0, and only this side null gives -1. Only the other side null
        /// gives 1, which also happens when obj is not a DateWrapper or its date is an IDate that
        /// is not a Date. Otherwise the result is the Date comparison.
        /// </summary>
        public int CompareTo(object obj)
        {
            DateWrapper wrapper = obj as DateWrapper;
            Date other = wrapper?._date as Date;

            IComparable<Date> me = _date as IComparable<Date>;
            if (me == null && other == null)
            {
                return 0;
            }

            if (me == null)
            {
                return -1;
            }

            if (other == null)
            {
                return 1;
            }

            return me.CompareTo(other);
        }

        public override string ToString()
        {
            // A null date shows as an empty string rather than throwing.
            return _date?.ToString(DateFormatInfo.Default) ?? string.Empty;
        }
    }

}
