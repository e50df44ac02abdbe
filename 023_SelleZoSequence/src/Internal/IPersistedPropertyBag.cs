/*
 * A property bag that also holds a storage Key and a read-only IsPersisted flag.
 */
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Internal
{
    interface IPersistedPropertyBag : IPropertyBag, IDeserializationCallback
    {
        object Key { get; set; }

        bool IsPersisted { get; }
    }
}
