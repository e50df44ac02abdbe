/*
 * Keeps entries in a dictionary for lookup and their keys in a list for order, and every change
 * updates both. Enumeration walks the key list and reads each value from the dictionary, so
 * entries always come back in the order they were added.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Collections
{
	/// <summary>
	/// Dictionary that enumerates its entries, keys and values in the order they were added.
	/// </summary>
	internal sealed class OrderedDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
	{
		private readonly Dictionary<TKey, TValue> items;
		private readonly List<TKey> keys = new List<TKey>();

		internal OrderedDictionary()
		{
			this.items = new Dictionary<TKey, TValue>();
		}

		internal OrderedDictionary(IEqualityComparer<TKey> comparer)
		{
			this.items = new Dictionary<TKey, TValue>(comparer);
		}

		internal int Count
		{
			get { return this.keys.Count; }
		}

		internal IEnumerable<TValue> Values
		{
			get { return this.keys.Select(k => this.items[k]); }
		}

		internal bool TryGetValue(TKey key, out TValue value)
		{
			return this.items.TryGetValue(key, out value);
		}

		/// <summary>
		/// Throws for a key already present, as Dictionary does.
		/// </summary>
		internal void Add(TKey key, TValue value)
		{
			this.items.Add(key, value);
			// Dictionary.Add runs first, so a duplicate key throws before the list is touched and
			// the two stores stay in step.
			this.keys.Add(key);
		}

		internal bool Remove(TKey key)
		{
			if (!this.items.Remove(key))
				return false;

			var comparer = this.items.Comparer;
			// The stored key is found with the dictionary's own comparer, so an equal key in
			// another form (another casing under a case-insensitive comparer, say) still removes
			// it. The scan is linear in the entry count.
			this.keys.RemoveAt(this.keys.FindIndex(k => comparer.Equals(k, key)));
			return true;
		}

		internal void Clear()
		{
			this.items.Clear();
			this.keys.Clear();
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return this.keys.Select(k => new KeyValuePair<TKey, TValue>(k, this.items[k])).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
