/*
 * Shared base for local provider elements; its protected constructor lets only derived types
 * create it.
 */
namespace SelleZo.Sequence.IdentityModel.Configuration
{
    using System.Configuration;

    internal class LocalProviderConfigurationElement : ProviderConfigurationElement
    {
        protected LocalProviderConfigurationElement()
        {
        }
    }
}
