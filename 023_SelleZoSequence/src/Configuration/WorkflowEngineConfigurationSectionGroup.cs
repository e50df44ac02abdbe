namespace SelleZo.Sequence.Configuration
{
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents the configuration group for the Workflow Engine.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = ".")]
    public sealed class WorkflowEngineConfigurationSectionGroup : ConfigurationSectionGroup
    {
        /// <summary>
        /// Gets a <see cref="WorkflowEngineServiceConfigurationSection"/> with the informaton about the services.
        /// </summary>
        /// <value>An instance of <see cref="WorkflowEngineServiceConfigurationSection"/>.</value>
        [ConfigurationProperty("services")]
        [SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Represents a well-known configuration block.")]
        [SuppressMessage("Microsoft.Design", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "This API supports the .NET Framework infrastructure and is not intended to be used directly from your code.")]
        public WorkflowEngineServiceConfigurationSection Services
        {
            // The section name "services" must match the name the section is registered under in
            // the group; any other name returns null and the cast yields null.
            get { return (WorkflowEngineServiceConfigurationSection)this.Sections["services"]; }
        }

        /// <summary>
        /// Gets a <see cref="WorkflowEnginePersistenceConfigurationSection"/> with the information about persistence.
        /// </summary>
        /// <value>An instance of <see cref="WorkflowEnginePersistenceConfigurationSection"/>.</value>
        [ConfigurationProperty("persistence")]
        [SuppressMessage("Microsoft.Design", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "This API supports the .NET Framework infrastructure and is not intended to be used directly from your code.")]
        public WorkflowEnginePersistenceConfigurationSection Persistence
        {
            // As with Services, a missing "persistence" section gives null here rather than an
            // exception.
            get { return (WorkflowEnginePersistenceConfigurationSection)this.Sections["persistence"]; }
        }
    }
}
