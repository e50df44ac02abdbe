using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Internal
{
    /// <summary>
    /// In-memory property bag of a workflow element that has not been loaded from a store.
    /// </summary>
    [Serializable]
    class PropertyBag : IPropertyBag
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.Ordinal);

        public virtual IEnumerable<string> PropertyGetters { get { return values.Keys; } }

        public virtual IEnumerable<string> PropertySetters { get { return values.Keys; } }

        public virtual bool ContainsGet(string propertyName) { return values.ContainsKey(propertyName); }

        // Any name can be written to an in-memory bag.
        public virtual bool ContainsSet(string propertyName) { return true; }

        public virtual object Get(string propertyName)
        {
            object value;
            values.TryGetValue(propertyName, out value);
            return value;
        }

        public virtual T Get<T>(string propertyName)
        {
            T value;
            TryGet(propertyName, out value);
            return value;
        }

        public virtual Guid GetGuid(string propertyName) { return Get<Guid>(propertyName); }

        public virtual string GetString(string propertyName) { return Get<string>(propertyName); }

        public virtual int GetInt32(string propertyName) { return Get<int>(propertyName); }

        public virtual bool TryGet<T>(string propertyName, out T propertyValue)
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

        public virtual void Set<T>(string propertyName, T propertyValue) { values[propertyName] = propertyValue; }

        public virtual void Set(string propertyName, object propertyValue) { values[propertyName] = propertyValue; }

        public virtual void Remove(string propertyName) { values.Remove(propertyName); }

        /// <summary>
        /// Adds a value under a name the bag does not hold yet (entities loaded from a store add
        /// their runtime properties this way).
        /// </summary>
        internal virtual void Add(string propertyName, object propertyValue) { values.Add(propertyName, propertyValue); }

        /// <summary>
        /// The object that derived bags lock on while they write.
        /// </summary>
        internal object SyncRoot { get { return ((System.Collections.ICollection)values).SyncRoot; } }

        public void OnDeserialization(object sender)
        {
            values.OnDeserialization(sender);
        }
    }
}
