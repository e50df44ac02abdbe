/*
 * Maps one pageAdapters entry, which has a name attribute that serves as its key and an optional
 * type string. Both are read and written through the shared static property list.
 */
using System.Configuration;

namespace SelleZo.Sequence.Web.Configuration
{
    public class SequencePageAdapterConfigurationElement : ConfigurationElement
    {
        private static readonly ConfigurationProperty propType = new ConfigurationProperty("type", typeof(string), default(string), ConfigurationPropertyOptions.None);
        /// <summary>
        /// IsKey marks name as the element's identity. The owning collection's GetElementKey also
        /// reads Name, so entries that share a name map to the same key.
        /// </summary>
        private static readonly ConfigurationProperty propName = new ConfigurationProperty("name", typeof(string), default(string), ConfigurationPropertyOptions.IsKey);

        private static ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection();

        static SequencePageAdapterConfigurationElement()
        {
            properties.Add(propType);
            properties.Add(propName);
        }

        [ConfigurationProperty("type")]
        public string Type
        {
            get
            {
                return (string)this[propType];
            }
            set
            {
                this[propType] = value;
            }
        }

        [ConfigurationProperty("name")]
        public string Name
        {
            get
            {
                return (string)this[propName];
            }
            set
            {
                this[propName] = value;
            }
        }

        protected override ConfigurationPropertyCollection Properties => properties;
    }
}
