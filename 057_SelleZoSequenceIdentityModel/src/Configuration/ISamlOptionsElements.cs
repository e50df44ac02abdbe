/*
 * Declares the local service provider element, whose two properties can be read and written, and a
 * read-only partner provider collection reached by name, by default or through its count.
 */
namespace SelleZo.Sequence.IdentityModel.Configuration
{
    using SelleZo.Sequence.IdentityModel.Commands;

    internal interface ILocalServiceProviderConfigurationElement
    {
        string AssertionConsumerServiceUrl { get; set; }

        string Name { get; set; }
    }

    internal interface IPartnerIdentityProvidersConfigurationElementCollection
    {
        /// <summary>
        /// Returns the concrete element type rather than an interface, so callers get that class
        /// directly.
        /// </summary>
        PartnerIdentityProviderConfigurationElement this[string name] { get; }

        PartnerIdentityProviderConfigurationElement Default { get; }

        int Count { get;  }
    }
}
