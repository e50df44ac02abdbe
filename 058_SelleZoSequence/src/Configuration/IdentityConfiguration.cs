namespace SelleZo.Sequence.Configuration
{
    using System.Configuration;

    /// <summary>
    /// Represents configuration section operating authentication and accounting.
    /// </summary>
    public class IdentityConfiguration : ConfigurationSectionGroup
    {
    }
}
