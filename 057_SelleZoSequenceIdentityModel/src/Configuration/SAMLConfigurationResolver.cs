/*
 * Adapts the settings returned by ConfigurationUtil.GetConfiguration() into the configuration
 * objects that the SAML library requests from its resolver. Only the local service provider and
 * partner identity provider lookups carry settings; the other two lookups return empty defaults.
 * Each lookup ignores configurationID and copies values field by field into a fresh object, so
 * every call re-reads the current configuration. InitializeSAMLConfiguration installs this
 * resolver on SAMLController and registers one configuration built from it.
 */
using ComponentSpace.SAML2;
using ComponentSpace.SAML2.Configuration;
using ComponentSpace.SAML2.Configuration.Resolver;

namespace SelleZo.Sequence.IdentityModel.Configuration
{
    internal sealed class SAMLConfigurationResolver : ISAMLConfigurationResolver
    {
        /// <summary>
        /// Always returns an empty configuration, whatever configurationID is passed.
        /// </summary>
        public LocalIdentityProviderConfiguration GetLocalIdentityProviderConfiguration(string configurationID)
        {
            return new LocalIdentityProviderConfiguration();
        }

        /// <summary>
        /// Copies the name, the assertion consumer URL and three certificate slots. If no
        /// serviceProvider element exists, a blank configuration is returned instead of an
        /// exception.
        /// </summary>
        public LocalServiceProviderConfiguration GetLocalServiceProviderConfiguration(string configurationID)
        {
            var configuration = new LocalServiceProviderConfiguration();
            var options = ConfigurationUtil.GetConfiguration().ServiceProvider;
            if (options != null)
            {
                configuration.Name = options.Name;
                configuration.Description = options.Description;
                configuration.AssertionConsumerServiceUrl = options.AssertionConsumerServiceUrl;
                // Each of the primary, secondary and tertiary certificates can be located by file
                // and password, password key, serial number, store location, subject or
                // thumbprint. Values are copied unchanged and none are validated here.
                configuration.LocalCertificateFile = options.LocalCertificateFile;
                configuration.LocalCertificatePassword = options.LocalCertificatePassword;
                configuration.LocalCertificatePasswordKey = options.LocalCertificatePasswordKey;
                configuration.LocalCertificateSerialNumber = options.LocalCertificateSerialNumber;
                configuration.LocalCertificateStoreLocation = options.LocalCertificateStoreLocation;
                configuration.LocalCertificateSubject = options.LocalCertificateSubject;
                configuration.LocalCertificateThumbprint = options.LocalCertificateThumbprint;
                configuration.SecondaryLocalCertificateFile = options.SecondaryLocalCertificateFile;
                configuration.SecondaryLocalCertificatePassword = options.SecondaryLocalCertificatePassword;
                configuration.SecondaryLocalCertificatePasswordKey = options.SecondaryLocalCertificatePasswordKey;
                configuration.SecondaryLocalCertificateSerialNumber = options.SecondaryLocalCertificateSerialNumber;
                configuration.SecondaryLocalCertificateStoreLocation = options.SecondaryLocalCertificateStoreLocation;
                configuration.SecondaryLocalCertificateSubject = options.SecondaryLocalCertificateSubject;
                configuration.SecondaryLocalCertificateThumbprint = options.SecondaryLocalCertificateThumbprint;
                configuration.TertiaryLocalCertificateFile = options.TertiaryLocalCertificateFile;
                configuration.TertiaryLocalCertificatePassword = options.TertiaryLocalCertificatePassword;
                configuration.TertiaryLocalCertificatePasswordKey = options.TertiaryLocalCertificatePasswordKey;
                configuration.TertiaryLocalCertificateSerialNumber = options.TertiaryLocalCertificateSerialNumber;
                configuration.TertiaryLocalCertificateStoreLocation = options.TertiaryLocalCertificateStoreLocation;
                configuration.TertiaryLocalCertificateSubject = options.TertiaryLocalCertificateSubject;
                configuration.TertiaryLocalCertificateThumbprint = options.TertiaryLocalCertificateThumbprint;
            }
            return configuration;
        }

        /// <summary>
        /// A null or empty partnerName selects the Default partner. InitializeSAMLConfiguration
        /// passes null, so it always receives the Default entry.
        /// </summary>
        public PartnerIdentityProviderConfiguration GetPartnerIdentityProviderConfiguration(string configurationID, string partnerName)
        {
            var configuration = new PartnerIdentityProviderConfiguration();
            var partnerProviders = ConfigurationUtil.GetConfiguration().PartnerIdentityProviders;
            var partnerProvider = string.IsNullOrEmpty(partnerName) ? partnerProviders.Default : partnerProviders[partnerName];

            // When the lookup yields null, an empty configuration is returned rather than an
            // exception.
            if (partnerProvider != null)
            {
                configuration.Name = partnerProvider.Name;
                configuration.Description = partnerProvider.Description;
                configuration.SingleSignOnServiceUrl = partnerProvider.SingleSignOnServiceUrl;
                configuration.SingleSignOnServiceBinding = partnerProvider.SingleSignOnServiceBinding;
                configuration.SignAuthnRequest = partnerProvider.SignAuthnRequest;
                configuration.ForceAuthn = partnerProvider.ForceAuthn;
                // These signing and encryption demands are the same partner options that
                // AcsCommand checks itself when consuming a response.
                configuration.WantAssertionOrResponseSigned = partnerProvider.WantAssertionOrResponseSigned;
                configuration.WantSAMLResponseSigned = partnerProvider.WantSAMLResponseSigned;
                configuration.WantAssertionSigned = partnerProvider.WantAssertionSigned;
                configuration.WantAssertionEncrypted = partnerProvider.WantAssertionEncrypted;
                // Each Disable flag switches off one individual validation inside the library for
                // this partner.
                configuration.DisableAssertionReplayCheck = partnerProvider.DisableAssertionReplayCheck;
                configuration.DisableRecipientCheck = partnerProvider.DisableRecipientCheck;
                configuration.DisableTimePeriodCheck = partnerProvider.DisableTimePeriodCheck;
                configuration.DisableAudienceRestrictionCheck = partnerProvider.DisableAudienceRestrictionCheck;
                configuration.DisableAuthnContextCheck = partnerProvider.DisableAuthnContextCheck;
                configuration.OverridePendingAuthnRequest = partnerProvider.OverridePendingAuthnRequest;
                configuration.ProviderName = partnerProvider.ProviderName;

                // Three partner certificate slots mirror the local ones, each locatable by file,
                // store location, serial number, thumbprint or subject.
                configuration.PartnerCertificateFile = partnerProvider.PartnerCertificateFile;
                configuration.PartnerCertificateStoreLocation = partnerProvider.PartnerCertificateStoreLocation;
                configuration.PartnerCertificateSerialNumber = partnerProvider.PartnerCertificateSerialNumber;
                configuration.PartnerCertificateThumbprint = partnerProvider.PartnerCertificateThumbprint;
                configuration.PartnerCertificateSubject = partnerProvider.PartnerCertificateSubject;
                configuration.SecondaryPartnerCertificateFile = partnerProvider.SecondaryPartnerCertificateFile;
                configuration.SecondaryPartnerCertificateStoreLocation = partnerProvider.SecondaryPartnerCertificateStoreLocation;
                configuration.SecondaryPartnerCertificateSerialNumber = partnerProvider.SecondaryPartnerCertificateSerialNumber;
                configuration.SecondaryPartnerCertificateThumbprint = partnerProvider.SecondaryPartnerCertificateThumbprint;
                configuration.SecondaryPartnerCertificateSubject = partnerProvider.SecondaryPartnerCertificateSubject;
                configuration.TertiaryPartnerCertificateFile = partnerProvider.TertiaryPartnerCertificateFile;
                configuration.TertiaryPartnerCertificateStoreLocation = partnerProvider.TertiaryPartnerCertificateStoreLocation;
                configuration.TertiaryPartnerCertificateSerialNumber = partnerProvider.TertiaryPartnerCertificateSerialNumber;
                configuration.TertiaryPartnerCertificateThumbprint = partnerProvider.TertiaryPartnerCertificateThumbprint;
                configuration.TertiaryPartnerCertificateSubject = partnerProvider.TertiaryPartnerCertificateSubject;

                // Single logout endpoints, binding, request lifetime and the signing rules for
                // logout messages in each direction.
                configuration.SingleLogoutServiceUrl = partnerProvider.SingleLogoutServiceUrl;
                configuration.SingleLogoutServiceResponseUrl = partnerProvider.SingleLogoutServiceResponseUrl;
                configuration.SingleLogoutServiceBinding = partnerProvider.SingleLogoutServiceBinding;
                configuration.LogoutRequestLifeTime = partnerProvider.LogoutRequestLifeTime;
                configuration.DisableDestinationCheck = partnerProvider.DisableDestinationCheck;
                configuration.DisableInboundLogout = partnerProvider.DisableInboundLogout;
                configuration.DisableOutboundLogout = partnerProvider.DisableOutboundLogout;
                configuration.DisableInResponseToCheck = partnerProvider.DisableInResponseToCheck;
                configuration.DisablePendingLogoutCheck = partnerProvider.DisablePendingLogoutCheck;
                configuration.SignLogoutRequest = partnerProvider.SignLogoutRequest;
                configuration.SignLogoutResponse = partnerProvider.SignLogoutResponse;
                configuration.WantLogoutRequestSigned = partnerProvider.WantLogoutRequestSigned;
                configuration.WantLogoutResponseSigned = partnerProvider.WantLogoutResponseSigned;

                // Embedded-certificate use, identifier formats, signature and encryption
                // algorithms, clock skew and requested authentication context, all copied
                // unchanged.
                configuration.UseEmbeddedCertificate = partnerProvider.UseEmbeddedCertificate;
                configuration.IssuerFormat = partnerProvider.IssuerFormat;
                configuration.NameIDFormat = partnerProvider.NameIDFormat;
                configuration.DigestMethod = partnerProvider.DigestMethod;
                configuration.SignatureMethod = partnerProvider.SignatureMethod;
                configuration.KeyEncryptionMethod = partnerProvider.KeyEncryptionMethod;
                configuration.DataEncryptionMethod = partnerProvider.DataEncryptionMethod;
                configuration.ClockSkew = partnerProvider.ClockSkew;
                configuration.AuthnContext = partnerProvider.AuthnContext;
            }
            return configuration;
        }

        /// <summary>
        /// Always returns an empty configuration; partner service providers get no settings from
        /// this resolver.
        /// </summary>
        public PartnerServiceProviderConfiguration GetPartnerServiceProviderConfiguration(string configurationID, string partnerName)
        {
            return new PartnerServiceProviderConfiguration();
        }

        /// <summary>
        /// The null check makes later calls do nothing once a resolver is installed. Assigning the
        /// resolver first matters, because the next lines call back through
        /// SAMLController.ConfigurationResolver.
        /// </summary>
        internal static void InitializeSAMLConfiguration()
        {
            if (SAMLController.ConfigurationResolver == null)
            {
                SAMLController.ConfigurationResolver = new SAMLConfigurationResolver();
                var configuration = new SAMLConfiguration();
                // Passing null for both arguments registers only the Default partner identity
                // provider.
                configuration.AddPartnerIdentityProvider(SAMLController.ConfigurationResolver.GetPartnerIdentityProviderConfiguration(null, null));
                configuration.LocalServiceProviderConfiguration = SAMLController.ConfigurationResolver.GetLocalServiceProviderConfiguration(null);
                SAMLController.Configurations.AddConfiguration(configuration);
            }
        }
    }
}
