using System.Collections.Generic;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// 039's own copy of the least-recently-used cache (041 has a sealed one of its own): at most a
	/// given number of entries; adding to a full cache drops the entry least recently read or set. The
	/// designer's option cache derives from it. Not thread-safe: callers lock.
	/// </summary>
	internal class LruCache<TKey, TValue>
	{
		private readonly int capacity;
		private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> map;
		private readonly LinkedList<KeyValuePair<TKey, TValue>> order = new LinkedList<KeyValuePair<TKey, TValue>>();

		internal LruCache(int capacity)
			: this(capacity, null)
		{
		}

		internal LruCache(int capacity, IEqualityComparer<TKey> comparer)
		{
			this.capacity = capacity;
			this.map = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>(comparer ?? EqualityComparer<TKey>.Default);
		}

		internal bool TryGetValue(TKey key, out TValue value)
		{
			LinkedListNode<KeyValuePair<TKey, TValue>> node;
			if (this.map.TryGetValue(key, out node))
			{
				this.order.Remove(node);
				this.order.AddFirst(node);
				value = node.Value.Value;
				return true;
			}

			value = default(TValue);
			return false;
		}

		/// <summary>
		/// Sets the entry for the key (added, or replaced); reading a missing key throws.
		/// </summary>
		internal TValue this[TKey key]
		{
			get
			{
				TValue value;
				if (!TryGetValue(key, out value))
					throw new KeyNotFoundException();
				return value;
			}
			set
			{
				LinkedListNode<KeyValuePair<TKey, TValue>> node;
				if (this.map.TryGetValue(key, out node))
				{
					this.order.Remove(node);
					this.map.Remove(key);
				}
				else if (this.map.Count >= this.capacity)
				{
					var last = this.order.Last;
					this.order.RemoveLast();
					this.map.Remove(last.Value.Key);
				}

				this.map.Add(key, this.order.AddFirst(new KeyValuePair<TKey, TValue>(key, value)));
			}
		}
	}
}
