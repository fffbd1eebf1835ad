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
        /// All items share one hash, so that cmp alone decides equality.
        /// </summary>
        public int GetHashCode(T obj)
        {
            return 0;
        }


        /// <summary>
        /// Gets or sets the item comparing action.
        /// </summary>
        public Func<T, T, bool> cmp { get; set; }
    }
}
