using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Read-only views that read through to a collection; callers cannot change it through them.
    /// </summary>
    internal static class CollectionExtensions
    {
        internal static IDictionary<TKey, TValue> AsReadOnly<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return new ReadOnlyDictionary<TKey, TValue>(dictionary);
        }

        internal static IEnumerable<T> AsReadOnly<T>(this ICollection<T> collection)
        {
            foreach (T item in collection)
            {
                yield return item;
            }
        }
    }
}
