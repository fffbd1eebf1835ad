// Stand-in for ObjectBuilder's WeakRefDictionary, as the library uses it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Practices.ObjectBuilder
{
	/// <summary>
	/// A dictionary whose values are held by weak references: an entry whose value was collected
	/// reads as missing (TryGet false) and is left out of the enumeration.
	/// </summary>
	public class WeakRefDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
	{
		private readonly Dictionary<TKey, WeakReference> _inner = new Dictionary<TKey, WeakReference>();

		public int Count => _inner.Count;

		public void Add(TKey key, TValue value)
		{
			_inner.Add(key, new WeakReference(value));
		}

		public bool ContainsKey(TKey key) => _inner.ContainsKey(key);

		public bool Remove(TKey key) => _inner.Remove(key);

		public bool TryGet(TKey key, out TValue value)
		{
			value = default(TValue);
			if (!_inner.TryGetValue(key, out WeakReference reference))
				return false;
			object target = reference.Target;
			if (target == null)
				return false;
			value = (TValue)target;
			return true;
		}

		public TValue this[TKey key] => TryGet(key, out TValue value) ? value : throw new KeyNotFoundException();

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			foreach (var pair in new List<KeyValuePair<TKey, WeakReference>>(_inner))
			{
				object target = pair.Value.Target;
				if (target != null)
					yield return new KeyValuePair<TKey, TValue>(pair.Key, (TValue)target);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
