namespace SelleZo.Sequence.Configuration
{
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents the configuration group for activities.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Custom section group.")]
    public sealed class ActivitiesConfigurationSectionGroup : ConfigurationSectionGroup
    {
    }
}
