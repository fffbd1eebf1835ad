/*
 * Presents a list of ids as a read-only list of objects, making each object through the create
 * callback the first time its position is read and returning that same object afterwards. Count
 * comes from the count callback, not from the id list, so the two must agree, and the cache is
 * keyed by position rather than by id. Lookups only see objects already made, every mutator throws
 * NotSupportedException, and Dispose empties the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Collections
{
    /// <summary>
    /// A read-only list of view models over a list of ids: an item is made from its id when it is
    /// first read, and kept, so a long list of people costs only the rows a view shows.
    /// </summary>
    public class VirtualizedCollection<T> : IList<T>, IList, IDisposable where T : class
    {
        private readonly Func<int, T> _create;
        private readonly Func<int> _count;
        private readonly IList<int> _ids;
        private readonly Dictionary<int, T> _made = new Dictionary<int, T>();

        public VirtualizedCollection(Func<int, T> create, Func<int> count, IList<int> ids)
        {
            _create = create;
            _count = count;
            _ids = ids;
        }

        public int Count => _count();

        public T this[int index]
        {
            get
            {
                // Example: with ids [7, 3], the first read of [1] calls create(3) and stores the
                // result under key 1, and later reads of [1] return that object without calling
                // create again.
                if (!_made.TryGetValue(index, out T item))
                    _made[index] = item = _create(_ids[index]);
                return item;
            }
            set => throw new NotSupportedException();
        }

        object IList.this[int index] { get => this[index]; set => throw new NotSupportedException(); }

        /// <summary>
        /// Scans only the objects made so far, comparing by reference, so a position never read, or
        /// an equal object that is not the same instance, gives -1.
        /// </summary>
        public int IndexOf(T item)
        {
            foreach (var made in _made)
                if (ReferenceEquals(made.Value, item))
                    return made.Key;
            return -1;
        }

        int IList.IndexOf(object value) => IndexOf(value as T);
        public bool Contains(T item) => IndexOf(item) >= 0;
        bool IList.Contains(object value) => Contains(value as T);

        /// <summary>
        /// Reading every position, as enumeration and both CopyTo methods do, makes and caches an
        /// object for every id up to Count.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
                array[arrayIndex + i] = this[i];
        }

        void ICollection.CopyTo(Array array, int index)
        {
            for (int i = 0; i < Count; i++)
                array.SetValue(this[i], index + i);
        }

        public bool IsReadOnly => true;
        bool IList.IsFixedSize => true;
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;

        public void Add(T item) => throw new NotSupportedException();
        int IList.Add(object value) => throw new NotSupportedException();
        public void Clear() => throw new NotSupportedException();
        public void Insert(int index, T item) => throw new NotSupportedException();
        void IList.Insert(int index, object value) => throw new NotSupportedException();
        public bool Remove(T item) => throw new NotSupportedException();
        void IList.Remove(object value) => throw new NotSupportedException();
        public void RemoveAt(int index) => throw new NotSupportedException();

        /// <summary>
        /// Only drops the cached objects; reading a position afterwards makes a new one through
        /// create.
        /// </summary>
        public void Dispose()
        {
            _made.Clear();
        }
    }
}
