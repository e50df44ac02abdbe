namespace SelleZo.Sequence.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents a workflow engine service configuration element.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Custom element.")]
    public sealed class WorkflowEngineServiceConfigurationElement : SequenceConfigurationElementBase
    {
        /// <summary>
        /// The type configuration element.
        /// </summary>
        private static readonly ConfigurationProperty propType;

        /// <summary>
        /// A collection of configuration properties.
        /// </summary>
        private static readonly ConfigurationPropertyCollection properties;

        /// <summary>
        /// The type cache.
        /// </summary>
        private string typeCache;

        /// <summary>
        /// Initializes static members of the <see cref="WorkflowEngineServiceConfigurationElement"/> class. 
        /// </summary>
        static WorkflowEngineServiceConfigurationElement()
        {
            // The validator requires the type name to contain at least one character, so an empty
            // "type" attribute fails validation.
            propType = new ConfigurationProperty("type", typeof(string), default(string), null, new StringValidator(1), ConfigurationPropertyOptions.IsRequired);

            properties = new ConfigurationPropertyCollection();
            properties.Add(propType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowEngineServiceConfigurationElement"/> class.
        /// </summary>
        public WorkflowEngineServiceConfigurationElement()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowEngineServiceConfigurationElement"/> class.
        /// </summary>
        /// <param name="type">The type name.</param>
        public WorkflowEngineServiceConfigurationElement(string type)
        {
            // This constructor does not chain to the parameterless one; that is harmless here
            // because the property collection is static.
            Type = type;
        }

        /// <summary>
        /// Gets the key for the element.
        /// </summary>
        internal string Key
        {
            // Entries are keyed by type name, so two entries with the same type name share one
            // key.
            get { return Type; }
        }

        /// <summary>
        /// Gets or sets the type name.
        /// </summary>
        /// <value>A <see cref="System.String"/> value that represents the type name.</value>
        [ConfigurationProperty("type", IsRequired = true)]
        public string Type
        {
            get
            {
                // The cache is filled on the first read; the setter keeps the cache and the base
                // store in step.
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
        /// Overrides <see cref="P:ConfigurationElement.Properties"/>.
        /// </summary>
        /// <value>Returns the <see cref="T:ConfigurationPropertyCollection"/> with the properties.</value>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return properties; }
        }
    }
}
