/*
 * Holds the pageAdapters entries, keyed by each element's Name and compared case-insensitively,
 * with add, remove and clear entries allowed in configuration. The public members are thin
 * wrappers over the base collection's protected operations. The configuration system builds
 * entries through CreateNewElement and gets their identity from GetElementKey.
 */
using System;
using System.Configuration;

namespace SelleZo.Sequence.Web.Configuration
{
    [ConfigurationCollection(typeof(SequencePageAdapterConfigurationElement), CollectionType = ConfigurationElementCollectionType.AddRemoveClearMapAlternate)]
    public class SequencePageAdapterConfigurationElementCollection : ConfigurationElementCollection
    {
        private static ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection();

        /// <summary>
        /// With OrdinalIgnoreCase, names such as Main and main are the same key.
        /// </summary>
        public SequencePageAdapterConfigurationElementCollection() : base(StringComparer.OrdinalIgnoreCase) { }

        public SequencePageAdapterConfigurationElement this[int index]
        {
            get
            {
                return (SequencePageAdapterConfigurationElement)BaseGet(index);
            }
            // The setter removes the old element first and inserts the new one at the same index,
            // so the replacement keeps that position.
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.AddRemoveClearMapAlternate; }
        }

        public void Add(SequencePageAdapterConfigurationElement service)
        {
            // Passing false for throwIfExists means that adding an element whose name is already
            // present raises no error.
            BaseAdd(service, false);
        }

        public void Clear()
        {
            BaseClear();
        }

        public int IndexOf(SequencePageAdapterConfigurationElement element)
        {
            return BaseIndexOf(element);
        }

        public void Remove(SequencePageAdapterConfigurationElement element)
        {
            // Removal goes by key, not by reference, so the entry with that name in any letter
            // case is removed. A null element throws here because Name is read on it.
            BaseRemove(element.Name);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        protected override ConfigurationPropertyCollection Properties => properties;

        protected override ConfigurationElement CreateNewElement() => new SequencePageAdapterConfigurationElement();

        protected override object GetElementKey(ConfigurationElement element) => ((SequencePageAdapterConfigurationElement)element).Name;
    }
}
