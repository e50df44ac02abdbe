using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SelleZo.Sequence.Data
{
    internal static class DictionaryExtensions
    {
        /// <summary>
        /// A thread-safe dictionary holding the same entries, with the same key comparer.
        /// </summary>
        internal static IDictionary<TKey, TValue> Synchronized<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
        {
            return new ConcurrentDictionary<TKey, TValue>(dictionary, dictionary.Comparer);
        }
    }
}
