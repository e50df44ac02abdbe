/*
 * Holds the partner identity provider elements from configuration, keyed by each element's Name,
 * and exposes them through IPartnerIdentityProviders. When reading the XML, the configuration
 * system calls CreateNewElement for each entry and GetElementKey to file it. Callers then look
 * providers up by name or by position, and Default returns the first entry. Entries are declared
 * with add, remove and clear directives, as set both in the attribute and in the CollectionType
 * override.
 */
using System;
using System.Configuration;

namespace SelleZo.Sequence.IdentityModel.Configuration
{
    [ConfigurationCollection(typeof(PartnerIdentityProviderConfigurationElement), CollectionType = ConfigurationElementCollectionType.AddRemoveClearMapAlternate)]
    internal sealed class PartnerIdentityProvidersConfigurationElementCollection : ConfigurationElementCollection, IPartnerIdentityProviders
    {
        private static ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection();

        public PartnerIdentityProviderConfigurationElement this[int index]
        {
            get
            {
                return (PartnerIdentityProviderConfigurationElement)BaseGet(index);
            }
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                // Replaces the element at index: the old element is removed and the new one is
                // inserted at the same position, so the other entries keep their order.
                BaseAdd(index, value);
            }
        }

        public PartnerIdentityProviderConfigurationElement this[string name]
        {
            get
            {
                // Returns null instead of throwing when no entry has that name.
                return (PartnerIdentityProviderConfigurationElement)BaseGet(name);
            }
        }
        IPartnerIdentityProviderOptions IPartnerIdentityProviders.this[string name]
        {
            get
            {
                return this[name];
            }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.AddRemoveClearMapAlternate;
            }
        }

        public IPartnerIdentityProviderOptions Default
        {
            get
            {
                // Position 0 is whichever entry comes first in the collection. On an empty
                // collection BaseGet throws rather than returning null.
                return this[0];
            }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                // The collection declares no attributes of its own, so this shared static
                // collection stays empty.
                return properties;
            }
        }

        IPartnerIdentityProviderOptions IPartnerIdentityProviders.Default
        {
            get
            {
                return this.Default;
            }
        }

        int IPartnerIdentityProviders.Count
        {
            get
            {
                return this.Count;
            }
        }

        public void Add(PartnerIdentityProviderConfigurationElement element)
        {
            // Passing false means an element whose name is already present does not raise an
            // exception.
            BaseAdd(element, false);
        }

        public void Clear()
        {
            BaseClear();
        }

        public int IndexOf(PartnerIdentityProviderConfigurationElement element)
        {
            return BaseIndexOf(element);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PartnerIdentityProviderConfigurationElement();
        }

        protected override Object GetElementKey(ConfigurationElement element)
        {
            // The key is the element's Name, so entries that share a name map to the same key.
            return ((PartnerIdentityProviderConfigurationElement)element).Name;
        }
    }
}
