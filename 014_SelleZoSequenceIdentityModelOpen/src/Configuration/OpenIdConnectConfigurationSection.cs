using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using SelleZo.Sequence.IdentityModel.Configuration;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Configuration
{
    /// <summary>
    /// Every interface member is implemented explicitly, so callers reach these values only through
    /// the interface types, not through the section class itself.
    /// </summary>
    internal class OpenIdConnectConfigurationSection : ConfigurationSection, IOpenIdConnectAppConfiguration
    {
        private static readonly ConfigurationProperty propEnabled;
        private static readonly ConfigurationProperty propDiscoveryUri;
        private static readonly ConfigurationProperty propDiscoveryKind;
        private static readonly ConfigurationProperty propAuthority;
        private static readonly ConfigurationProperty propTokenEndpoint;
        private static readonly ConfigurationProperty propLogoutEndpoint;
        private static readonly ConfigurationProperty propClientId;
        private static readonly ConfigurationProperty propClientSecret;
        private static readonly ConfigurationProperty propAuthorizationRequestHttpMethod;
        private static readonly ConfigurationProperty propTokenRequestAuthorizationMethod;
        private static readonly ConfigurationProperty propCookieEncryptionKey;
        private static readonly ConfigurationProperty propCookieEncryptionInitializationVector;
        private static readonly ConfigurationProperty propSequenceFqdn;
        private static readonly ConfigurationProperty propDiagnosticsMode;
        private static readonly ConfigurationProperty propModulePath;
        private static readonly ConfigurationProperty propValidAudience;
        private static readonly ConfigurationProperty propOtherValidAudiences;
        private static readonly ConfigurationProperty propValidIssuer;
        private static readonly ConfigurationProperty propValidIssuers;
        private static readonly ConfigurationProperty propValidateIssuerSigningKey;
        private static readonly ConfigurationProperty propIdTokenSigningAlgValues;
        private static readonly ConfigurationProperty propIdpCertificateCollection;
        /// <summary>
        /// Filled once by the static constructor; the configuration runtime reads it through the
        /// Properties override to know which attributes the element accepts.
        /// </summary>
        private static ConfigurationPropertyCollection properties;

        protected override ConfigurationPropertyCollection Properties => properties;
        /// <summary>
        /// The section serves as its own signing key retriever configuration, so discovery kind,
        /// discovery URI and certificates all come from this same element.
        /// </summary>
        ISigningKeyRetrieverConfiguration IOAuthAuthenticationOptions.SigningKeyRetrieverConfiguration => this;

        /// <summary>
        /// Gets a value indicating which STS is going to be used: custom or OpenIdDiscoveryDocument
        /// </summary>
        /// <value>
        /// The discovery kind.
        /// </value>
        OAuthDiscoveryKind ISigningKeyRetrieverConfiguration.DiscoveryKind => (OAuthDiscoveryKind)this[propDiscoveryKind];

        /// <summary>
        /// Gets the discovery URI.
        /// </summary>
        /// <value>
        /// The discovery URI.
        /// </value>
        string ISigningKeyRetrieverConfiguration.DiscoveryUri => (string)this[propDiscoveryUri];
        /// <summary>
        /// Gets whether SelleZo OAuth module is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        bool IOAuthAuthenticationOptions.Enabled => (bool)this[propEnabled];

        /// <summary>
        /// Gets the client identifier.
        /// </summary>
        /// <value>
        /// The client identifier.
        /// </value>
        string IOAuthAuthenticationOptions.ClientId => (string)this[propClientId];

        string IOpenIdConnectAppConfiguration.ClientSecret => (string)this[propClientSecret];
        string IOpenIdConnectAppConfiguration.TokenRequestAuthorizationMethods => (string)this[propTokenRequestAuthorizationMethod];
        string IOpenIdConnectAppConfiguration.AuthorizationRequestHttpMethod => (string)this[propAuthorizationRequestHttpMethod];
        /// <summary>
        /// Gets the cookie encryption key, which is the key used for encrypting our cookies and then later to decrypt them
        /// when the time comes.
        /// </summary>
        /// <value>
        /// The cookie encryption key.
        /// </value>
        string IOpenIdConnectAppConfiguration.CookieEncryptionKey => (string)this[propCookieEncryptionKey];

        /// <summary>
        /// Gets the cookie encryption initialization vector.
        /// </summary>
        /// <value>
        /// The cookie encryption initialization vector.
        /// </value>
        string IOpenIdConnectAppConfiguration.CookieEncryptionInitializationVector => (string)this[propCookieEncryptionInitializationVector];

        /// <summary>
        /// Gets the authority. The full address is REQUIRED and MUST contain the tenant ID.
        /// </summary>
        /// <value>
        /// The authority.
        /// </value>
        string IOAuthAuthenticationOptions.Authority => (string)this[propAuthority];

        string IOpenIdConnectAppConfiguration.TokenEndpoint => (string)this[propTokenEndpoint];

        string IOpenIdConnectAppConfiguration.LogoutEndpoint => (string)this[propLogoutEndpoint];

        /// <summary>
        /// Gets the module path.
        /// </summary>
        /// <value>
        /// The module path.
        /// </value>
        string IOpenIdConnectAppConfiguration.ModulePath => (string)this[propModulePath];

        string IOpenIdConnectAppConfiguration.IdTokenSigningAlgValues => (string)this[propIdTokenSigningAlgValues];

        /// <summary>
        /// Gets the valid issuers.
        /// </summary>
        /// <value>
        /// The valid issuers.
        /// </value>
        string[] IOpenIdConnectAppConfiguration.ValidIssuers
        {
            get
            {
                // The separator is ';', unlike the ',' used for authorization methods and signing
                // algorithms. An empty or whitespace value gives an empty array, never null.
                if (!String.IsNullOrWhiteSpace((string)this[propValidIssuers])) { return ((string)this[propValidIssuers]).Split(';'); }
                else { return new string[] { }; }
            }
        }

        /// <summary>
        /// Gets a value indicating whether validate audience. The default value is true.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [validate audience]; otherwise, <c>false</c>.
        /// </value>
        public bool ValidateAudience
        {
            get
            {
                /// warning: DO NOT SET this value to false!
                /// Rationale: The OP has a configuration option where our GUID is configured. The OP MUST only issue ID Token for legitimate
                /// clients that are cognizant of the information we are going to extract from it. If we skip audience validation (which the OP has
                /// no knowledge of) then a malicious entity can populate their configuration with our own OP. It'll just work silently directing
                /// user flow to load tokens from our OP so we validate the client ID against the audience value which causes the library to be
                /// fail-fast-and-locked and thus prevent the malicious scenario.
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether validate issuer. The default value is true.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [validate issuer]; otherwise, <c>false</c>.
        /// </value>
        public bool ValidateIssuer
        {
            get
            {
                /// warning: DO NOT SET this value to false!
                /// Rationale: The OP has a configuration option where our GUID is configured. The OP MUST only issue ID Token for legitimate
                /// clients that are cognizant of the information we are going to extract from it. If we skip issueance validation (which the OP has
                /// no knowledge of) then a malicious entity can populate their configuration with an url that has a very similar format in their
                /// control and skip our issuance check to load from it the OP configuration and then the local library somehow magically becomes
                /// compromised and the OP has no idea about it. Therefore we re-validate the tenant ID to "lock" the library to the OP.
                return true;
            }
        }

        /// <summary>
        /// Gets the valid audience - for this OP, the valid audience would be the URL where our module resides. If the OAuth provider
        /// requires the use of a client id to validate the audience using validAudience, it'll be used as a valid audience as well.
        /// </summary>
        /// <value>
        /// The valid audience.
        /// </value>
        public string ValidAudience
        {
            get
            {
                // A whitespace-only validAudience counts as unset and falls back to clientId,
                // which defaults to an empty string when absent.
                if (!String.IsNullOrWhiteSpace((string)this[propValidAudience])) { return (string)this[propValidAudience]; }
                /// if no custom valid audience, then default client id
                return (string)this[propClientId];
            }
        }

        /// <summary>
        /// Returned raw with no splitting; any separator rules are left to the caller.
        /// </summary>
        string IOpenIdConnectAppConfiguration.OtherValidAudiences => (string)this[propOtherValidAudiences];

        /// <summary>
        /// Gets a Microsoft[Security][Token]TokenHandler for purposes of validating signatures and tokens when using the Microsoft IdentityModel framework.
        /// </summary>
        /// <value>
        /// The token validator.
        /// </value>
        public ISecurityTokenValidator TokenValidator { get { return new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler(); } }

        /// <summary>
        /// Gets a value indicating whether validate issuer signing key. The default value is true.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [validate issuer signing key]; otherwise, <c>false</c>.
        /// </value>
        public bool ValidateIssuerSigningKey
        {
            get
            {
                return (bool)this[propValidateIssuerSigningKey];
            }
        }

        /// <summary>
        /// Gets the valid issuer, which is the token issuer https://sts/ format.
        /// </summary>
        /// <value>
        /// The valid issuer.
        /// </value>
        public string ValidIssuer { get { return (string)this[propValidIssuer]; } }

        /// <summary>
        /// The cast assumes every element in the collection is an
        /// IdentityProviderCertificateStoreConfigurationElement; any other element type would throw
        /// when enumerated.
        /// </summary>
        IEnumerable<IIdentityProviderCertificateLoadOptions> ISigningKeyRetrieverConfiguration.IdentityProviderCertificateOptions => IdentityProviderCertificates.Cast<IdentityProviderCertificateStoreConfigurationElement>();

        internal IdentityProviderCertificateStoreConfigurationElementCollection IdentityProviderCertificates => (IdentityProviderCertificateStoreConfigurationElementCollection)this[propIdpCertificateCollection];

        /// <summary>
        /// The first read triggers PopulateOPConfiguration, which may make a network call and may
        /// throw; later reads return the cached result.
        /// </summary>
        Microsoft.IdentityModel.Protocols.OpenIdConnect.OpenIdConnectConfiguration IOpenIdConnectAppConfiguration.Metadata => _configuration.Value;

        private Lazy<Microsoft.IdentityModel.Protocols.OpenIdConnect.OpenIdConnectConfiguration> _configuration;

        public OpenIdConnectConfigurationSection()
        {
            // The thread-safe Lazy publishes the first successful discovery result per section
            // instance. If the fetch throws, nothing is cached and a later read of Metadata tries
            // again.
            _configuration = new Lazy<Microsoft.IdentityModel.Protocols.OpenIdConnect.OpenIdConnectConfiguration>(() => PopulateOPConfiguration(), LazyThreadSafetyMode.PublicationOnly);
        }

        static OpenIdConnectConfigurationSection()
        {
            propEnabled = new ConfigurationProperty("enabled", typeof(bool), true, ConfigurationPropertyOptions.None);
            propDiagnosticsMode = new ConfigurationProperty("diagnosticsMode", typeof(bool), false, ConfigurationPropertyOptions.None);
            propDiscoveryUri = new ConfigurationProperty("discoveryUri", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            // Marked required even though it has a default, so the attribute must be present in
            // the element.
            propDiscoveryKind = new ConfigurationProperty("discoveryKind", typeof(OAuthDiscoveryKind), OAuthDiscoveryKind.OpenIdDiscoveryDocument, ConfigurationPropertyOptions.IsRequired);
            propAuthority = new ConfigurationProperty("authority", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            propTokenEndpoint = new ConfigurationProperty("tokenEndpoint", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            propLogoutEndpoint = new ConfigurationProperty("logoutEndpoint", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            propClientId = new ConfigurationProperty("clientId", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            propClientSecret = new ConfigurationProperty("clientSecret", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            propAuthorizationRequestHttpMethod = new ConfigurationProperty("authorizationRequestHttpMethod", typeof(string), "POST", ConfigurationPropertyOptions.None);
            propTokenRequestAuthorizationMethod = new ConfigurationProperty("tokenRequestAuthorizationMethod", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            propCookieEncryptionKey = new ConfigurationProperty("cookieEncryptionKey", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            propCookieEncryptionInitializationVector = new ConfigurationProperty("cookieEncryptionInitializationVector", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            propSequenceFqdn = new ConfigurationProperty("sequenceFqdn", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            propModulePath = new ConfigurationProperty("modulePath", typeof(string), OpenIdConnectModuleDefaults.ModulePath, ConfigurationPropertyOptions.None);
            propValidAudience = new ConfigurationProperty("validAudience", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            propOtherValidAudiences = new ConfigurationProperty("otherValidAudiences", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            propValidIssuer = new ConfigurationProperty("validIssuer", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            propValidIssuers = new ConfigurationProperty("validIssuers", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            // Defaults to false, unlike the audience and issuer checks, which are fixed to true.
            propValidateIssuerSigningKey = new ConfigurationProperty("validateIssuerSigningKey", typeof(bool), false, ConfigurationPropertyOptions.None);
            // Used as the default algorithm list only on the explicit-endpoint path; values are
            // separated by ','.
            propIdTokenSigningAlgValues = new ConfigurationProperty("idTokenSigningAlgValues", typeof(string), "RS256", ConfigurationPropertyOptions.None);
            // No options are passed, so the certificate collection is optional and may be empty.
            propIdpCertificateCollection = new ConfigurationProperty("identityProviderCertificates", typeof(IdentityProviderCertificateStoreConfigurationElementCollection), null);

            properties = new ConfigurationPropertyCollection();
            properties.Add(propEnabled);
            properties.Add(propDiscoveryUri);
            properties.Add(propDiscoveryKind);
            properties.Add(propAuthority);
            properties.Add(propTokenEndpoint);
            properties.Add(propLogoutEndpoint);
            // sequenceFqdn and diagnosticsMode are registered so the attributes parse without
            // error; they are not read anywhere in this class.
            properties.Add(propSequenceFqdn);
            properties.Add(propDiagnosticsMode);
            properties.Add(propModulePath);
            properties.Add(propClientId);
            properties.Add(propClientSecret);
            properties.Add(propTokenRequestAuthorizationMethod);
            properties.Add(propAuthorizationRequestHttpMethod);
            properties.Add(propCookieEncryptionKey);
            properties.Add(propCookieEncryptionInitializationVector);
            properties.Add(propValidAudience);
            properties.Add(propOtherValidAudiences);
            properties.Add(propValidIssuer);
            properties.Add(propValidIssuers);
            properties.Add(propValidateIssuerSigningKey);
            properties.Add(propIdTokenSigningAlgValues);
            properties.Add(propIdpCertificateCollection);
        }

        /// <summary>
        /// Two paths: load the provider document from discoveryUri, or build the metadata from
        /// explicit attributes. Both paths end with the HTTPS check on the token endpoint.
        /// </summary>
        private Microsoft.IdentityModel.Protocols.OpenIdConnect.OpenIdConnectConfiguration PopulateOPConfiguration()
        {
            OpenIdConnectConfiguration config = null;
            if (((ISigningKeyRetrieverConfiguration)this).DiscoveryKind == OAuthDiscoveryKind.OpenIdDiscoveryDocument)
            {
                if (!String.IsNullOrWhiteSpace(((ISigningKeyRetrieverConfiguration)this).DiscoveryUri))
                {
                    // Blocks on the async call with .Result, so a fetch failure reaches the caller
                    // wrapped in an AggregateException.
                    config = OpenIdConnectConfigurationRetriever.GetAsync(((ISigningKeyRetrieverConfiguration)this).DiscoveryUri, CancellationToken.None).Result;
                }
                else
                {
                    // Discovery mode has no fallback to the explicit endpoints; a blank
                    // discoveryUri always fails here.
                    throw new ConfigurationErrorsException("discoveryKind is set to openIdDiscoveryDocument but the discoveryUri is missing");
                }
            }
            else
            {
                /// this is the case when login server doesn't implement the openIdDiscoveryDocument and we need to explicitly populate 
                /// the authority, token endpoint, issuer, authorization methods but it's possible that the original OP was RFC6749-conformant
                config = new OpenIdConnectConfiguration();

                /// authorization endpoint is the authority configuration field
                string authorizationEndpoint = ((IOAuthAuthenticationOptions)this).Authority;
                // The authority value is used as the authorization endpoint on this path.
                if (String.IsNullOrWhiteSpace(authorizationEndpoint)) { throw new Exception("conifguration problem: configuration isn't using OpenIdDiscoveryDocument discovery type and also doesn't specify an authorization endpoint"); }
                else { config.AuthorizationEndpoint = authorizationEndpoint; }

                /// token endpoint is required when authority (issuer/authorization endpoint) isn't given - we won't even try to resolve it
                string tokenEndpoint = ((IOpenIdConnectAppConfiguration)this).TokenEndpoint;
                if (String.IsNullOrWhiteSpace(tokenEndpoint)) { throw new Exception("conifguration problem: configuration isn't using OpenIdDiscoveryDocument discovery type and also doesn't specify a token endpoint for the back channel"); }
                else { config.TokenEndpoint = tokenEndpoint; }

                string logoutEndpoint = ((IOpenIdConnectAppConfiguration)this).LogoutEndpoint;
                // In explicit mode a logout endpoint is mandatory, even though it is optional in
                // discovery.
                if (String.IsNullOrWhiteSpace(logoutEndpoint)) { throw new Exception("conifguration problem: configuration isn't using OpenIdDiscoveryDocument discovery type and also doesn't specify a logout endpoint for the back channel"); }
                else { config.EndSessionEndpoint = logoutEndpoint; }

                /// issuer is only required when the token validation mandates issueance checks
                if (String.IsNullOrWhiteSpace(ValidIssuer) && ValidateIssuer) { throw new Exception("conifguration problem: configuration lacks an issuer and also isn't using OpenIdDiscoveryDocument discovery type"); }
                else
                {
                    // ValidateIssuer is always true, so a blank issuer never reaches this line.
                    config.Issuer = ValidIssuer;
                }
                // Values are split on ',' with no trimming, so "a, b" stores " b" with a leading
                // space.
                if (String.IsNullOrWhiteSpace(((IOpenIdConnectAppConfiguration)this).TokenRequestAuthorizationMethods)) { throw new Exception("configuration problem: configuration lacks a list of authorization methods and also isn't using OpenIdDiscoveryDocument discovery type"); }
                else
                {
                    foreach (string tokenAuthMethod in ((IOpenIdConnectAppConfiguration)this).TokenRequestAuthorizationMethods.Split(','))
                    {
                        // Add does not remove duplicates, so a repeated method appears twice in
                        // the list.
                        config.TokenEndpointAuthMethodsSupported.Add(tokenAuthMethod);
                    }
                }
                if (String.IsNullOrWhiteSpace(((IOpenIdConnectAppConfiguration)this).IdTokenSigningAlgValues)) { throw new Exception("configuration problem: configuration lacks a list of id token signing alg values and also isn't using OpenIdDiscoveryDocument discovery type"); }
                else
                {
                    ((IOpenIdConnectAppConfiguration)this).IdTokenSigningAlgValues.Split(',').ToList().ForEach(x => { config.IdTokenSigningAlgValuesSupported.Add(x); });
                }
            }
            if (!config.TokenEndpoint.StartsWith("https")) { throw new Exception("OpenId Connect standard requires TLS on requests to token endpoint but the token endpoint is not https (" + config.TokenEndpoint + ")"); }

            return config;
        }
    }
}
