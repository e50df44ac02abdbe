// The row and string bags of the portal services: the same bag as the runtime web UI's (part 073,
// src/PropertyBag.cs), given to this part as its own copy.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services
{
    [Serializable]
    public abstract class PropertyBag<T, U> : ISerializable
    {
        Dictionary<T, U> data;
        
        public PropertyBag() : this(new Dictionary<T, U>()) { }

        /// <summary>
        /// The dictionary is kept, not copied, so the caller's later changes show through.
        /// </summary>
        public PropertyBag(Dictionary<T,U> dictionary)
        {
            this.data = dictionary;
        }

        public U this[T key]
        {
            get
            {
                U res;

                // A missing key yields default(U), such as null, not an exception.
                if (data.TryGetValue(key, out res))
                    return res;

                return default(U);
            }
            set
            {
                data[key] = value;
            }
        }

        public bool TryGetValue(T key, out U value)
        {
            return data.TryGetValue(key, out value);
        }

        public int Count
        {
            get
            {
                return data.Count;
            }
        }

        public Dictionary<T, U>.KeyCollection Keys
        {
            get { return data.Keys; }
        }

        public void Add(KeyValuePair<T,U> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// An existing key is overwritten rather than throwing.
        /// </summary>
        public void Add(T key, U value)
        {
            U dummy;
            if (TryGetValue(key, out dummy))
                data[key] = value;
            else
                data.Add(key, value);
        }

        /// <summary>
        /// Overrides can change the value written for each key.
        /// </summary>
        protected virtual object ValueInspector(T key, U val)
        {
            return val;
        }
        
        protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (T k in data.Keys)
            {
                // Entries are named by key text, so two keys with equal ToString results make
                // AddValue throw.
                info.AddValue(k.ToString(), ValueInspector(k, data[k]));
            }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            GetObjectData(info, context);
        }

    }
}
