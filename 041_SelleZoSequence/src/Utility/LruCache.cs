using System.Collections.Generic;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// Cache of at most a given number of entries; adding to a full cache drops the entry least
	/// recently read or added. Not thread-safe: callers lock.
	/// </summary>
	internal sealed class LruCache<TKey, TValue>
	{
		private readonly int capacity;
		private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> map;
		private readonly LinkedList<KeyValuePair<TKey, TValue>> order = new LinkedList<KeyValuePair<TKey, TValue>>();

		internal LruCache(int capacity)
		{
			this.capacity = capacity;
			this.map = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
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
		/// Adds or replaces the entry for the key.
		/// </summary>
		internal void Add(TKey key, TValue value)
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
