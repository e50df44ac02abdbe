/*
 * Exposes read-only settings: a module path, a return URL, an enabled flag, a command factory, and
 * the local and partner provider configuration entries.
 */
namespace SelleZo.Sequence.IdentityModel.Configuration
{
    using SelleZo.Sequence.IdentityModel.Commands;

    internal interface ISamlOptions
    {
        string ModulePath { get; }

        string ReturnUrl { get; }

        bool Enabled { get; }
         
        ICommandFactory CommandFactory { get;  }

        ILocalServiceProviderConfigurationElement ServiceProvider { get; }
        IPartnerIdentityProvidersConfigurationElementCollection PartnerIdentityProviders { get; }
    }
}
