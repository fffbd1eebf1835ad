using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FTM.UI.Common.AlbumWalkGallery
{
    /// <summary>
    /// A list of a fixed count whose items are made by the factory when first read, then kept.
    /// </summary>
    public class LazyReadOnlyList<T> : IReadOnlyList<T>
    {
        private readonly Lazy<T>[] _items;

        public LazyReadOnlyList(Func<int, T> factory, int count)
        {
            _items = Enumerable.Range(0, count).Select(i => new Lazy<T>(() => factory(i))).ToArray();
        }

        public T this[int index] => _items[index].Value;

        public int Count => _items.Length;

        public IEnumerator<T> GetEnumerator()
        {
            return _items.Select(i => i.Value).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
