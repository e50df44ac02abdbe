/*
 * Describes one configuration element with two required string attributes: "name", which is the
 * element's key and must be a valid identifier, and "type", which must be non-empty. The property
 * definitions are built once in the static constructor and returned from the Properties override,
 * so the base class validates against them. Name and Type read and write through the base indexer
 * using those shared definitions.
 */
using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
    /// <summary>
    /// Represents a custom expression extension in Sequence web.config file.
    /// </summary>
    public sealed class ExpressionExtensionConfigurationElement : ConfigurationElement
    {
        private static ConfigurationPropertyCollection properties;

        private static readonly ConfigurationProperty propName;
        private static readonly ConfigurationProperty propType;

        static ExpressionExtensionConfigurationElement()
        {
            propName = new ConfigurationProperty("name", typeof(string), null, null, ExpressionExtensionNameConfigurationValidator.Instance, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
            // StringValidator(1) sets a minimum length of one character, so an empty type
            // attribute fails validation.
            propType = new ConfigurationProperty("type", typeof(string), null, null, new StringValidator(1), ConfigurationPropertyOptions.IsRequired);

            properties = new ConfigurationPropertyCollection();
            properties.Add(propName);
            properties.Add(propType);
        }

        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)base[propName]; }
            set { base[propName] = value; }
        }

        [ConfigurationProperty("type", IsRequired = true)]
        public string Type
        {
            get { return (string)base[propType]; }
            set { base[propType] = value; }
        }

        /// <summary>
        /// Used by configuration collections.
        /// </summary>
        internal string Key => Name;

        protected override ConfigurationPropertyCollection Properties => properties;
    }
}
