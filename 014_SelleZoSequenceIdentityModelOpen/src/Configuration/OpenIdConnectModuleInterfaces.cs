/*
 * Declares the constants and the settings contract that OpenIdConnectConfigurationSection
 * implements. ConfigUtil reads those settings from the sequence.engine/identity/openIdConnect
 * section.
 */
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Configuration
{
    public static class OpenIdConnectModuleDefaults
    {
        public const string CookiePrefix = "OpenIdConnect.";
        /// <summary>
        /// Used as the default of the modulePath attribute when the configuration leaves it out.
        /// </summary>
        internal const string ModulePath = "/oidcServices";
        internal const string Nonce = "nonce.";
    }
    internal interface IOpenIdConnectAppConfiguration : IOAuthAuthenticationOptions
    {
        /// <summary>
        /// Built lazily on first read, either by discovery or from the manual endpoint settings; if
        /// the build throws, nothing is cached and it is tried again on the next read.
        /// </summary>
        OpenIdConnectConfiguration Metadata { get; }
        string ClientSecret { get; }
        string TokenRequestAuthorizationMethods { get; }
        string CookieEncryptionKey { get; }
        string CookieEncryptionInitializationVector { get; }
        string ModulePath { get; }
        string TokenEndpoint { get; }
        string LogoutEndpoint { get; }
        string[] ValidIssuers { get; }
        string IdTokenSigningAlgValues { get; }
        string OtherValidAudiences { get; }
        string AuthorizationRequestHttpMethod { get; }
    }
}
