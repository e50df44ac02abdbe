/*
 * Root configuration for the SAML module.
 */
using System;
using SelleZo.Sequence.IdentityModel.Commands;

namespace SelleZo.Sequence.IdentityModel
{
    internal interface ISamlOptions
    {
        /// <summary>
        /// Path segment under the application root, used to build the Acs and Logout endpoint URLs
        /// in metadata.
        /// </summary>
        string ModulePath { get; }
        /// <summary>
        /// When set, logout always redirects here instead of to the relay state and skips the
        /// relay-state host check.
        /// </summary>
        Uri ReturnUrl { get; }
        bool Enabled { get; }
        ICommandFactory CommandFactory { get; }
        ILocalServiceProviderOptions ServiceProvider { get; }
        IPartnerIdentityProviders PartnerIdentityProviders { get; }
    }
}
