/*
 * A string-keyed property store read and written by name. PropertyGetters and PropertySetters list
 * readable and writable names separately, and ContainsGet and ContainsSet test a single name
 * against those lists. Typed getters cover Guid, string and int, and implementers also receive
 * OnDeserialization after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Internal
{
    interface IPropertyBag : IDeserializationCallback
    {
        IEnumerable<string> PropertyGetters { get; }
        IEnumerable<string> PropertySetters { get; }

        bool ContainsGet(string propertyName);
        bool ContainsSet(string propertyName);
        object Get(string propertyName);
        T Get<T>(string propertyName);
        Guid GetGuid(string propertyName);
        string GetString(string propertyName);
        int GetInt32(string propertyName);
        /// <summary>
        /// Returns whether a value was obtained and hands that value back through the out
        /// parameter.
        /// </summary>
        bool TryGet<T>(string propertyName, out T propertyValue);

        void Set<T>(string propertyName, T propertyValue);
        void Set(string propertyName, object propertyValue);

        void Remove(string propertyName);
    }
}
