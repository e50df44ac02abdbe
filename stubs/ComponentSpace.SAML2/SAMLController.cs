// Stands in for the controller of the SAML 2.0 library that part 057 calls (no registry serves it):
// it holds the configurations and their resolver, and loads the providers' certificates from files
// or certificate stores as the configuration names them.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using ComponentSpace.SAML2.Configuration;
using ComponentSpace.SAML2.Configuration.Resolver;
using ComponentSpace.SAML2.Exceptions;

namespace ComponentSpace.SAML2
{
    public static class SAMLController
    {
        private static readonly SAMLConfigurations configurations = new SAMLConfigurations();
        private static readonly CertificateManager certificateManager = new CertificateManager();

        public static ISAMLConfigurationResolver ConfigurationResolver { get; set; }

        public static SAMLConfigurations Configurations
        {
            get { return configurations; }
        }

        /// <summary>
        /// The default configuration (the first one added); an empty one when none is.
        /// </summary>
        public static SAMLConfiguration Configuration
        {
            get { return configurations.GetConfiguration(null) ?? new SAMLConfiguration(); }
        }

        public static CertificateManager CertificateManager
        {
            get { return certificateManager; }
        }

        internal static LocalServiceProviderConfiguration GetLocalServiceProvider(string configurationID)
        {
            return configurations.GetConfiguration(configurationID)?.LocalServiceProviderConfiguration
                ?? ConfigurationResolver?.GetLocalServiceProviderConfiguration(configurationID);
        }

        internal static PartnerIdentityProviderConfiguration GetPartnerIdentityProvider(string configurationID, string partnerName)
        {
            return configurations.GetConfiguration(configurationID)?.GetPartnerIdentityProvider(partnerName)
                ?? ConfigurationResolver?.GetPartnerIdentityProviderConfiguration(configurationID, partnerName);
        }
    }

    /// <summary>
    /// Loads the certificates a configuration names: the local provider's (with their private keys)
    /// and the partner providers' (public keys).
    /// </summary>
    public class CertificateManager
    {
        internal CertificateManager()
        {
        }

        public IList<X509Certificate2> GetLocalServiceProviderSignatureCertificates(string configurationID, string partnerName)
        {
            return LocalCertificates(SAMLController.GetLocalServiceProvider(configurationID));
        }

        public IList<X509Certificate2> GetLocalServiceProviderEncryptionCertificates(string configurationID, string partnerName)
        {
            return LocalCertificates(SAMLController.GetLocalServiceProvider(configurationID));
        }

        public IList<X509Certificate2> GetPartnerIdentityProviderSignatureCertificates(string configurationID, string partnerName)
        {
            var certificates = new List<X509Certificate2>();
            PartnerIdentityProviderConfiguration partner = SAMLController.GetPartnerIdentityProvider(configurationID, partnerName);
            if (partner == null)
            {
                throw new SAMLConfigurationException("The partner identity provider " + partnerName + " is not configured.");
            }

            Add(certificates, Load(partner.PartnerCertificateFile, null, null, partner.PartnerCertificateStoreLocation, partner.PartnerCertificateSerialNumber, partner.PartnerCertificateSubject, partner.PartnerCertificateThumbprint));
            Add(certificates, Load(partner.SecondaryPartnerCertificateFile, null, null, partner.SecondaryPartnerCertificateStoreLocation, partner.SecondaryPartnerCertificateSerialNumber, partner.SecondaryPartnerCertificateSubject, partner.SecondaryPartnerCertificateThumbprint));
            Add(certificates, Load(partner.TertiaryPartnerCertificateFile, null, null, partner.TertiaryPartnerCertificateStoreLocation, partner.TertiaryPartnerCertificateSerialNumber, partner.TertiaryPartnerCertificateSubject, partner.TertiaryPartnerCertificateThumbprint));
            return certificates;
        }

        private static IList<X509Certificate2> LocalCertificates(LocalProviderConfiguration local)
        {
            var certificates = new List<X509Certificate2>();
            if (local == null)
            {
                throw new SAMLConfigurationException("The local service provider is not configured.");
            }

            Add(certificates, Load(local.LocalCertificateFile, local.LocalCertificatePassword, local.LocalCertificatePasswordKey, local.LocalCertificateStoreLocation, local.LocalCertificateSerialNumber, local.LocalCertificateSubject, local.LocalCertificateThumbprint));
            Add(certificates, Load(local.SecondaryLocalCertificateFile, local.SecondaryLocalCertificatePassword, local.SecondaryLocalCertificatePasswordKey, local.SecondaryLocalCertificateStoreLocation, local.SecondaryLocalCertificateSerialNumber, local.SecondaryLocalCertificateSubject, local.SecondaryLocalCertificateThumbprint));
            Add(certificates, Load(local.TertiaryLocalCertificateFile, local.TertiaryLocalCertificatePassword, local.TertiaryLocalCertificatePasswordKey, local.TertiaryLocalCertificateStoreLocation, local.TertiaryLocalCertificateSerialNumber, local.TertiaryLocalCertificateSubject, local.TertiaryLocalCertificateThumbprint));
            return certificates;
        }

        private static void Add(List<X509Certificate2> certificates, X509Certificate2 certificate)
        {
            if (certificate != null)
            {
                certificates.Add(certificate);
            }
        }

        /// <summary>
        /// A file (relative paths from the application folder) wins over a store entry, which is found
        /// by thumbprint, serial number or subject, in that order.
        /// </summary>
        private static X509Certificate2 Load(string file, string password, string passwordKey, StoreLocation storeLocation, string serialNumber, string subject, string thumbprint)
        {
            try
            {
                if (!string.IsNullOrEmpty(file))
                {
                    string path = Path.IsPathRooted(file) ? file : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                    if (string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(passwordKey))
                    {
                        password = ConfigurationManager.AppSettings[passwordKey];
                    }

                    return string.IsNullOrEmpty(password) ? new X509Certificate2(path) : new X509Certificate2(path, password);
                }

                X509FindType findType;
                string findValue;
                if (!string.IsNullOrEmpty(thumbprint))
                {
                    findType = X509FindType.FindByThumbprint;
                    findValue = thumbprint;
                }
                else if (!string.IsNullOrEmpty(serialNumber))
                {
                    findType = X509FindType.FindBySerialNumber;
                    findValue = serialNumber;
                }
                else if (!string.IsNullOrEmpty(subject))
                {
                    findType = X509FindType.FindBySubjectName;
                    findValue = subject;
                }
                else
                {
                    return null;
                }

                var store = new X509Store(StoreName.My, storeLocation);
                try
                {
                    store.Open(OpenFlags.ReadOnly);
                    X509Certificate2Collection found = store.Certificates.Find(findType, findValue, false);
                    if (found.Count == 0)
                    {
                        throw new SAMLConfigurationException("No certificate in the " + storeLocation + " store matches " + findValue + ".");
                    }

                    return found[0];
                }
                finally
                {
                    store.Close();
                }
            }
            catch (SAMLConfigurationException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SAMLConfigurationException("The certificate could not be loaded: " + e.Message, e);
            }
        }
    }
}
