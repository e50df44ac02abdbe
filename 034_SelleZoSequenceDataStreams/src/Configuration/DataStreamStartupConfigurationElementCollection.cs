/*
 * Holds the startup entries as a keyed configuration collection that accepts add, remove and clear
 * elements. Entries are keyed by name through GetElementKey and compared without regard to case.
 * CreateNewElement builds each entry read from the file. The public methods wrap the protected
 * base operations, so edits by index and edits by key both go through the base bookkeeping.
 */
using SelleZo.Sequence.DataStreams.Configuration;
using System;
using System.Configuration;

namespace SelleZo.Sequence.DataStreams.Configuration
{
    /// <summary>
    /// With the Alternate map type, inherited entries are ordered after the ones defined at the
    /// current configuration level.
    /// </summary>
    [ConfigurationCollection(typeof(DataStreamStartupConfigurationElement), CollectionType = ConfigurationElementCollectionType.AddRemoveClearMapAlternate)]
    public sealed class DataStreamStartupConfigurationElementCollection : ConfigurationElementCollection
    {
        private static ConfigurationPropertyCollection properties;

        static DataStreamStartupConfigurationElementCollection()
        {
            properties = new ConfigurationPropertyCollection();
        }

        /// <summary>
        /// OrdinalIgnoreCase is the key comparer, so the names "Core" and "core" count as the same
        /// entry.
        /// </summary>
        public DataStreamStartupConfigurationElementCollection()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public DataStreamStartupConfigurationElement this[int index]
        {
            get
            {
                return (DataStreamStartupConfigurationElement)BaseGet(index);
            }
            set
            {
                // Setting index 2 first removes the entry at 2 and then inserts the new one at 2,
                // so the count stays the same.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }

                BaseAdd(index, value);
            }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.AddRemoveClearMapAlternate;
            }
        }
        
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return properties;
            }
        }

        /// <summary>
        /// False lets an add element reuse an existing name without raising a duplicate error.
        /// </summary>
        protected override bool ThrowOnDuplicate
        {
            get
            {
                return false;
            }
        }
        
        public void Add(DataStreamStartupConfigurationElement service)
        {
            BaseAdd(service, false);
        }

        public void Clear()
        {
            BaseClear();
        }

        public int IndexOf(DataStreamStartupConfigurationElement action)
        {
            return BaseIndexOf(action);
        }

        /// <summary>
        /// Removes by the element's name rather than by reference, so any entry whose name is equal
        /// under the case-insensitive comparer is removed.
        /// </summary>
        public void Remove(DataStreamStartupConfigurationElement action)
        {
            BaseRemove(action.Key);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }
        
        protected override ConfigurationElement CreateNewElement()
        {
            return new DataStreamStartupConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((DataStreamStartupConfigurationElement)element).Key;
        }
    }
}
