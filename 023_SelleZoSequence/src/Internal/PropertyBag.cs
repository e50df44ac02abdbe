using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Internal
{
    /// <summary>
    /// In-memory property bag of a workflow element that has not been loaded from a store.
    /// </summary>
    [Serializable]
    sealed class PropertyBag : IPropertyBag
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.Ordinal);

        public IEnumerable<string> PropertyGetters { get { return values.Keys; } }

        public IEnumerable<string> PropertySetters { get { return values.Keys; } }

        public bool ContainsGet(string propertyName) { return values.ContainsKey(propertyName); }

        // Any name can be written to an in-memory bag.
        public bool ContainsSet(string propertyName) { return true; }

        public object Get(string propertyName)
        {
            object value;
            values.TryGetValue(propertyName, out value);
            return value;
        }

        public T Get<T>(string propertyName)
        {
            T value;
            TryGet(propertyName, out value);
            return value;
        }

        public Guid GetGuid(string propertyName) { return Get<Guid>(propertyName); }

        public string GetString(string propertyName) { return Get<string>(propertyName); }

        public int GetInt32(string propertyName) { return Get<int>(propertyName); }

        public bool TryGet<T>(string propertyName, out T propertyValue)
        {
            object value;
            if (values.TryGetValue(propertyName, out value) && value is T)
            {
                propertyValue = (T)value;
                return true;
            }

            propertyValue = default(T);
            return false;
        }

        public void Set<T>(string propertyName, T propertyValue) { values[propertyName] = propertyValue; }

        public void Set(string propertyName, object propertyValue) { values[propertyName] = propertyValue; }

        public void Remove(string propertyName) { values.Remove(propertyName); }

        public void OnDeserialization(object sender)
        {
            values.OnDeserialization(sender);
        }
    }
}
