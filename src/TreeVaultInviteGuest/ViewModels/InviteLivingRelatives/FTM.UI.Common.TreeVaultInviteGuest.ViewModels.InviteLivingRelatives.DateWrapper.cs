/*
 * Wraps an IDate so it can be sorted through IComparable and shown as formatted text;
 * PersonContactsViewModel exposes birth dates through it.
 */
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels.InviteLivingRelatives
{
    public class DateWrapper : IComparable
    {
        private readonly IDate _date;

        public DateWrapper(IDate date)
        {
            _date = date;
        }

        #region IComparable Members

        /// <summary>
        /// Null dates sort first and two nulls are equal. An argument that is not a DateWrapper, or
        /// whose date is not a Date, counts as null.
        /// </summary>
        public int CompareTo(object obj)
        {
            Date date = ((obj as DateWrapper)?._date as Date);
            IComparable<Date> _localDate = _date;

            if (_localDate is null && date is null)
            {
                return 0;
            }

            if (_localDate is null)
            {
                return -1;
            }

            if (date is null)
            {
                return 1;
            }

            return _localDate.CompareTo(date);
        }

        #endregion IComparable Members

        public override string ToString()
        {
            // A null date gives an empty string.
            return ((IFormattableEx)_date)?.ToString(DateFormatInfo.Default) ?? string.Empty;
        }
    }
}
