namespace SelleZo.Sequence.Configuration
{
    using System.Configuration;

    /// <summary>
    /// Represents the workflow engine persistence configuration section.
    /// </summary>
    public sealed class WorkflowEnginePersistenceConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// The database configuration property.
        /// </summary>
        private static readonly ConfigurationProperty propDatabase;

        /// <summary>
        /// The provider configuration collection property.
        /// </summary>
        private static readonly ConfigurationProperty propProviders;

        /// <summary>
        /// The collection of configuration properties.
        /// </summary>
        private static readonly ConfigurationPropertyCollection properties;

        /// <summary>
        /// Initializes static members of the <see cref="WorkflowEnginePersistenceConfigurationSection"/> class.
        /// </summary>
        static WorkflowEnginePersistenceConfigurationSection()
        {
            // The database element must be present, or the section fails to load.
            propDatabase = new ConfigurationProperty("database", typeof(DatabaseConfigurationElement), default(DatabaseConfigurationElement), ConfigurationPropertyOptions.IsRequired);
            // Marked as the default collection, so provider entries appear directly under the
            // section.
            propProviders = new ConfigurationProperty("providers", typeof(DataProviderConfigurationElementCollection), default(DataProviderConfigurationElementCollection), ConfigurationPropertyOptions.IsDefaultCollection);

            properties = new ConfigurationPropertyCollection();
            properties.Add(propDatabase);
            properties.Add(propProviders);
        }

        /// <summary>
        /// Gets the database for the persistence system.
        /// </summary>
        /// <value>A <see cref="DatabaseConfigurationElement"/>.</value>
        [ConfigurationProperty("database", IsRequired = true)]
        public DatabaseConfigurationElement Database
        {
            get { return (DatabaseConfigurationElement)base[propDatabase]; }
        }

        /// <summary>
        /// Gets providers for the persistence system.
        /// </summary>
        /// <value>A <see cref="DataProviderConfigurationElementCollection"/>.</value>
        [ConfigurationProperty("providers")]
        public DataProviderConfigurationElementCollection Providers
        {
            get { return (DataProviderConfigurationElementCollection)base[propProviders]; }
        }

        /// <summary>
        /// Overrides <see cref="P:ConfigurationElement.Properties"/>.
        /// </summary>
        /// <value>Returns the <see cref="T:ConfigurationPropertyCollection"/> with the properties.</value>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Resets each provider element so that only its "type" property remains registered.
        /// </summary>
        internal void ResetProperties()
        {
            foreach (DataProviderConfigurationElement element in this.Providers)
            {
                element.ResetProperties();
            }
        }
    }
}
