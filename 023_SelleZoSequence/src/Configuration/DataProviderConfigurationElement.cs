namespace SelleZo.Sequence.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents a data provider configuration element.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Custom element.")]
    public sealed class DataProviderConfigurationElement : SequenceConfigurationElementBase
    {
        private static readonly ConfigurationProperty propType;
        private static readonly ConfigurationProperty propAvailabilityGroupRouting;
        /// <summary>
        /// Unlike the other elements, each instance gets its own property collection, so the set of
        /// properties can differ from one instance to another and can be reset.
        /// </summary>
        private ConfigurationPropertyCollection properties;
        /// <summary>
        /// These caches are filled on the first read and refreshed by the setters; a value changed
        /// directly in the base store is not seen once the cache holds a value.
        /// </summary>
        private string typeCache;
        private string availabilityGroupRoutingCache;

        static DataProviderConfigurationElement()
        {
            propType = new ConfigurationProperty("type", typeof(string), default(string), null, new StringValidator(1), ConfigurationPropertyOptions.IsRequired);
            // This property is declared but is not added to the collection in the constructor or
            // in ResetProperties.
            propAvailabilityGroupRouting = new ConfigurationProperty("availabilityGroupRouting", typeof(string), default(string), null, null, ConfigurationPropertyOptions.None);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataProviderConfigurationElement"/> class.
        /// </summary>
        public DataProviderConfigurationElement()
        {
            properties = new ConfigurationPropertyCollection();
            // Only "type" is registered at construction.
            properties.Add(propType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DataProviderConfigurationElement"/> class.
        /// </summary>
        /// <param name="type">The fully qualified name of the data provider type.</param>
        public DataProviderConfigurationElement(string type)
            : this()
        {
            Type = type;
        }

        internal string Key
        {
            get { return Type; }
        }

        /// <summary>
        /// Gets or sets the fully qualified name of the data provider type.
        /// </summary>
        /// <value>A <see cref="T:System.String"/> value that represents the fully qualified name of the type.</value>
        [ConfigurationProperty("type", IsRequired = true)]
        public string Type
        {
            get
            {
                if (typeCache == null)
                {
                    typeCache = (string)base[propType];
                }

                return typeCache;
            }
            set
            {
                base[propType] = value;
                typeCache = value;
            }
        }

        /// <summary>
        /// Gets or sets the global transaction availability group routing policy.
        /// </summary>
        /// <value>A <see cref="T:System.String"/> value that represents the availability group routing policy.</value>
        [ConfigurationProperty("availabilityGroupRouting", IsRequired = false)]
        public string AvailabilityGroupRouting
        {
            get
            {
                if (availabilityGroupRoutingCache == null)
                {
                    availabilityGroupRoutingCache = (string)base[propAvailabilityGroupRouting];
                }

                return availabilityGroupRoutingCache;
            }
            set
            {
                base[propAvailabilityGroupRouting] = value;
                availabilityGroupRoutingCache = value;
            }
        }

        /// <summary>
        /// A collection of the configuration elements that contain properties exposed by a data provider.
        /// </summary>
        /// <value>A <see cref="ConfigurationPropertyCollection"/> of properties.</value>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Clears every property added to this instance and registers "type" again, so after a
        /// reset only "type" remains known.
        /// </summary>
        internal void ResetProperties()
        {
            properties.Clear();
            properties.Add(propType);
        }
    }
}
