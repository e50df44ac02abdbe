/*
 * Describes one entry of the components collection. Each entry has a required, non-empty type
 * attribute that acts as its key, plus any number of free-form attributes. An unknown attribute
 * met during deserialization is captured in a name/value collection, exposed internally as
 * Parameters. It is also added to a per-instance property collection, so the configuration system
 * accepts it instead of failing.
 */
namespace SelleZo.Sequence.Jobs.Configuration
{
    using System;
    using System.Collections.Specialized;
    using System.Configuration;

    /// <summary>
    /// A configuration element within the sequence.engine/jobs/components element.
    /// </summary>
    public sealed class JobHostComponentConfigurationElement : ConfigurationElement
    {
        private static readonly ConfigurationProperty propType;
        private static ConfigurationPropertyCollection properties;
        /// <summary>
        /// A lazily built copy of the static properties owned by this instance, so attributes added
        /// during deserialization don't leak into other elements.
        /// </summary>
        private ConfigurationPropertyCollection instanceProperties;

        private readonly NameValueCollection parameters = new NameValueCollection();

        static JobHostComponentConfigurationElement()
        {
            // StringValidator(1) rejects an empty type name, and IsKey makes this value the
            // element's identity within its collection.
            propType = new ConfigurationProperty(
                 "type",
                 typeof(string),
                 null,
                 null,
                 new StringValidator(1),
                 ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
            properties = new ConfigurationPropertyCollection();
            properties.Add(propType);
        }

        [ConfigurationProperty("type")]
        public string Type
        {
            get { return (string)base[propType]; }
        }

        internal NameValueCollection Parameters
        {
            get { return parameters; }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                // The copy is made on first use, and OnDeserializeUnrecognizedAttribute then adds
                // its properties to this copy, never to the static one.
                if (instanceProperties == null)
                {
                    instanceProperties = new ConfigurationPropertyCollection();
                    foreach (ConfigurationProperty p in properties)
                    {
                        instanceProperties.Add(p);
                    }
                }
                return instanceProperties;
            }
        }

        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            // Returning true tells the configuration system the attribute was handled; otherwise
            // an unrecognized attribute raises a configuration error. For example, an attribute
            // interval="10" ends up as Parameters["interval"] == "10" and as a string property of
            // this element.
            parameters.Add(name, value);
            ConfigurationProperty property = new ConfigurationProperty(
                name,
                typeof (string),
                null,
                null,
                null,
                ConfigurationPropertyOptions.None);
            // This adds to the property collection of this instance only.
            Properties.Add(property);
            this[property] = value;
            return true;
        }
    }
}
