/*
 * Wraps a list with one private lock around every change, so items can be added or removed from
 * several threads. Enumeration walks a copy made under the lock, so a loop sees a fixed snapshot
 * and is not disturbed by changes made while it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Collections
{
    public class SafeThreadList<T> : IEnumerable<T>
    {
        List<T> list;
        object sync = new object();
        public SafeThreadList() { list = new List<T>(); }

        public void Add(T item)
        {
            lock (sync)
            {
                list.Add(item);
            }
        }

        public void AddRange(IList<T> items)
        {
            lock (sync)
            {
                list.AddRange(items);
            }
        }

        public void Insert(int index, T item)
        {
            lock (sync)
            {
                list.Insert(index, item);
            }
        }

        public void Remove(Func<T, bool> predicate)
        {
            lock (sync)
            {
                // Removes only the first match; a negative index means no element matched.
                var removedIndex = list.FindIndex(x => predicate(x));
                if (removedIndex < 0) return;
                list.RemoveAt(removedIndex);
            }
        }

        public void RemoveRange(Predicate<T> predicate)
        {
            lock (sync)
            {
                // Unlike Remove, this removes every matching item.
                list.RemoveAll(predicate);
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                list.Clear();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (sync)
            {
                // The copy is made inside the lock and enumerated outside it, so callers never
                // hold the lock while looping.
                return new List<T>(list).GetEnumerator();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
