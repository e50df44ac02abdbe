namespace SelleZo.Sequence.Configuration
{
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents the service configuration section for the Workflow Engine.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Custom section.")]
    public sealed class WorkflowEngineServiceConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// The collection is static but not readonly; it is assigned only in the static
        /// constructor.
        /// </summary>
        private static ConfigurationPropertyCollection properties;
        private static readonly ConfigurationProperty propServices;
        
        static WorkflowEngineServiceConfigurationSection()
        {
            // A null name together with IsDefaultCollection makes the service entries direct
            // children of the section element instead of sitting inside a named child element.
            propServices = new ConfigurationProperty(null, typeof(WorkflowEngineServiceConfigurationElementCollection), null, ConfigurationPropertyOptions.IsDefaultCollection);

            properties = new ConfigurationPropertyCollection();
            properties.Add(propServices);
        }

        /// <summary>
        /// Gets the <see cref="WorkflowEngineServiceConfigurationElementCollection" /> of services.
        /// </summary>
        /// <value>An instance of <see cref="WorkflowEngineServiceConfigurationElementCollection"/>.</value>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public WorkflowEngineServiceConfigurationElementCollection Services
        {
            get { return (WorkflowEngineServiceConfigurationElementCollection)base[propServices]; }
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
