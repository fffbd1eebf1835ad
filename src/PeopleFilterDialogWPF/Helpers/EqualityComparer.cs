using System;
using System.Collections.Generic;


namespace FTM.UI.Common.PeopleFilterDialogWPF.Helpers
{
    /// <summary>
    /// Common comparer for UI local collections comparison.
    /// </summary>
    /// <typeparam name="T">Type of a item.</typeparam>
    public class EqualityComparer<T> : IEqualityComparer<T>
    {

        public EqualityComparer(Func<T, T, bool> cmp)
        {
            this.cmp = cmp;
        }

        public bool Equals(T x, T y)
        {
            return cmp(x, y);
        }

        /// <summary>
        /// Hashing uses the item's own GetHashCode, independent of cmp. A null item throws here.
        /// </summary>
        public int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }


        /// <summary>
        /// Gets or sets the item comparing action.
        /// </summary>
        public Func<T, T, bool> cmp { get; set; }
    }
}
