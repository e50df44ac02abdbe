// Stands in for the configuration of the SAML 2.0 library that part 057 calls (no registry serves
// it): the local and partner provider settings, the resolver that supplies them, and the set of
// configurations the controller holds.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace ComponentSpace.SAML2.Configuration
{
    /// <summary>
    /// The certificate settings that local providers share: a file (with its password, or the app
    /// setting that holds it) or a certificate store entry, each primary, secondary and tertiary.
    /// </summary>
    public abstract class LocalProviderConfiguration
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocalCertificateFile { get; set; }
        public string LocalCertificatePassword { get; set; }
        public string LocalCertificatePasswordKey { get; set; }
        public string LocalCertificateSerialNumber { get; set; }
        public StoreLocation LocalCertificateStoreLocation { get; set; } = StoreLocation.LocalMachine;
        public string LocalCertificateSubject { get; set; }
        public string LocalCertificateThumbprint { get; set; }
        public string SecondaryLocalCertificateFile { get; set; }
        public string SecondaryLocalCertificatePassword { get; set; }
        public string SecondaryLocalCertificatePasswordKey { get; set; }
        public string SecondaryLocalCertificateSerialNumber { get; set; }
        public StoreLocation SecondaryLocalCertificateStoreLocation { get; set; } = StoreLocation.LocalMachine;
        public string SecondaryLocalCertificateSubject { get; set; }
        public string SecondaryLocalCertificateThumbprint { get; set; }
        public string TertiaryLocalCertificateFile { get; set; }
        public string TertiaryLocalCertificatePassword { get; set; }
        public string TertiaryLocalCertificatePasswordKey { get; set; }
        public string TertiaryLocalCertificateSerialNumber { get; set; }
        public StoreLocation TertiaryLocalCertificateStoreLocation { get; set; } = StoreLocation.LocalMachine;
        public string TertiaryLocalCertificateSubject { get; set; }
        public string TertiaryLocalCertificateThumbprint { get; set; }
    }

    public class LocalIdentityProviderConfiguration : LocalProviderConfiguration
    {
    }

    public class LocalServiceProviderConfiguration : LocalProviderConfiguration
    {
        public string AssertionConsumerServiceUrl { get; set; }
    }

    /// <summary>
    /// What partner providers share: the partner's certificates, logout endpoints and the checks
    /// made on its messages.
    /// </summary>
    public abstract class PartnerProviderConfiguration
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string PartnerCertificateFile { get; set; }
        public StoreLocation PartnerCertificateStoreLocation { get; set; } = StoreLocation.LocalMachine;
        public string PartnerCertificateSerialNumber { get; set; }
        public string PartnerCertificateThumbprint { get; set; }
        public string PartnerCertificateSubject { get; set; }
        public string SecondaryPartnerCertificateFile { get; set; }
        public StoreLocation SecondaryPartnerCertificateStoreLocation { get; set; } = StoreLocation.LocalMachine;
        public string SecondaryPartnerCertificateSerialNumber { get; set; }
        public string SecondaryPartnerCertificateThumbprint { get; set; }
        public string SecondaryPartnerCertificateSubject { get; set; }
        public string TertiaryPartnerCertificateFile { get; set; }
        public StoreLocation TertiaryPartnerCertificateStoreLocation { get; set; } = StoreLocation.LocalMachine;
        public string TertiaryPartnerCertificateSerialNumber { get; set; }
        public string TertiaryPartnerCertificateThumbprint { get; set; }
        public string TertiaryPartnerCertificateSubject { get; set; }
        public string SingleLogoutServiceUrl { get; set; }
        public string SingleLogoutServiceResponseUrl { get; set; }
        public string SingleLogoutServiceBinding { get; set; }
        public TimeSpan LogoutRequestLifeTime { get; set; }
        public bool DisableDestinationCheck { get; set; }
        public bool DisableInboundLogout { get; set; }
        public bool DisableOutboundLogout { get; set; }
        public bool DisableInResponseToCheck { get; set; }
        public bool DisablePendingLogoutCheck { get; set; }
        public bool SignLogoutRequest { get; set; }
        public bool SignLogoutResponse { get; set; }
        public bool WantLogoutRequestSigned { get; set; }
        public bool WantLogoutResponseSigned { get; set; }
        public bool UseEmbeddedCertificate { get; set; }
        public string IssuerFormat { get; set; }
        public string NameIDFormat { get; set; }
        public string DigestMethod { get; set; }
        public string SignatureMethod { get; set; }
        public string KeyEncryptionMethod { get; set; }
        public string DataEncryptionMethod { get; set; }
        public TimeSpan ClockSkew { get; set; }
        public string AuthnContext { get; set; }
    }

    public class PartnerIdentityProviderConfiguration : PartnerProviderConfiguration
    {
        public string SingleSignOnServiceUrl { get; set; }
        public string SingleSignOnServiceBinding { get; set; }
        public bool SignAuthnRequest { get; set; }
        public bool ForceAuthn { get; set; }
        public bool WantAssertionOrResponseSigned { get; set; }
        public bool WantSAMLResponseSigned { get; set; }
        public bool WantAssertionSigned { get; set; }
        public bool WantAssertionEncrypted { get; set; }
        public bool DisableAssertionReplayCheck { get; set; }
        public bool DisableRecipientCheck { get; set; }
        public bool DisableTimePeriodCheck { get; set; }
        public bool DisableAudienceRestrictionCheck { get; set; }
        public bool DisableAuthnContextCheck { get; set; }
        public bool OverridePendingAuthnRequest { get; set; }
        public string ProviderName { get; set; }
    }

    public class PartnerServiceProviderConfiguration : PartnerProviderConfiguration
    {
    }

    /// <summary>
    /// One SAML configuration: the local service provider and the partner identity providers by name.
    /// </summary>
    public class SAMLConfiguration
    {
        private readonly Dictionary<string, PartnerIdentityProviderConfiguration> partnerIdentityProviders =
            new Dictionary<string, PartnerIdentityProviderConfiguration>(StringComparer.Ordinal);

        public string ID { get; set; }

        public LocalServiceProviderConfiguration LocalServiceProviderConfiguration { get; set; }

        public IDictionary<string, PartnerIdentityProviderConfiguration> PartnerIdentityProviderConfigurations
        {
            get { return partnerIdentityProviders; }
        }

        public void AddPartnerIdentityProvider(PartnerIdentityProviderConfiguration partnerIdentityProviderConfiguration)
        {
            if (partnerIdentityProviderConfiguration == null)
            {
                throw new ArgumentNullException("partnerIdentityProviderConfiguration");
            }

            partnerIdentityProviders[partnerIdentityProviderConfiguration.Name ?? string.Empty] = partnerIdentityProviderConfiguration;
        }

        internal PartnerIdentityProviderConfiguration GetPartnerIdentityProvider(string partnerName)
        {
            if (string.IsNullOrEmpty(partnerName))
            {
                foreach (PartnerIdentityProviderConfiguration first in partnerIdentityProviders.Values)
                {
                    return first;
                }

                return null;
            }

            partnerIdentityProviders.TryGetValue(partnerName, out var partner);
            return partner;
        }
    }

    /// <summary>
    /// The configurations the controller holds, by ID (null or empty for the default one).
    /// </summary>
    public class SAMLConfigurations
    {
        private readonly List<SAMLConfiguration> configurations = new List<SAMLConfiguration>();

        public IList<SAMLConfiguration> Configurations
        {
            get { return configurations; }
        }

        public void AddConfiguration(SAMLConfiguration samlConfiguration)
        {
            if (samlConfiguration == null)
            {
                throw new ArgumentNullException("samlConfiguration");
            }

            lock (configurations)
            {
                configurations.Add(samlConfiguration);
            }
        }

        internal SAMLConfiguration GetConfiguration(string configurationID)
        {
            lock (configurations)
            {
                foreach (SAMLConfiguration configuration in configurations)
                {
                    if (string.IsNullOrEmpty(configurationID) || string.Equals(configuration.ID, configurationID, StringComparison.Ordinal))
                    {
                        return configuration;
                    }
                }
            }

            return null;
        }
    }
}

namespace ComponentSpace.SAML2.Configuration.Resolver
{
    /// <summary>
    /// Supplies configurations on demand, by configuration ID and partner name.
    /// </summary>
    public interface ISAMLConfigurationResolver
    {
        LocalIdentityProviderConfiguration GetLocalIdentityProviderConfiguration(string configurationID);

        LocalServiceProviderConfiguration GetLocalServiceProviderConfiguration(string configurationID);

        PartnerIdentityProviderConfiguration GetPartnerIdentityProviderConfiguration(string configurationID, string partnerName);

        PartnerServiceProviderConfiguration GetPartnerServiceProviderConfiguration(string configurationID, string partnerName);
    }
}
