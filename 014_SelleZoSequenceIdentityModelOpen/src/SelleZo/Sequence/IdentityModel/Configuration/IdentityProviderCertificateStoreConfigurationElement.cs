/*
 * Describes one certificate lookup read from configuration: the store location (default
 * LocalMachine), the X509 find type (default FindByThumbprint), a required find value and a
 * validOnly flag (default false). The typed properties expose these to callers through
 * IIdentityProviderCertificateLoadOptions. The collection creates these elements and keys each one
 * by its location, find type and value together.
 */
using System.Configuration;
using System.Security.Cryptography.X509Certificates;

namespace SelleZo.Sequence.IdentityModel.Configuration
{
    /// <summary>
    /// One identity provider certificate in a certificate store, as an element of
    /// <see cref="IdentityProviderCertificateStoreConfigurationElementCollection"/>.
    /// </summary>
    public class IdentityProviderCertificateStoreConfigurationElement : ConfigurationElement, IIdentityProviderCertificateLoadOptions
    {
        private static readonly ConfigurationProperty propStoreLocation = new ConfigurationProperty("storeLocation", typeof(StoreLocation), StoreLocation.LocalMachine, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propFindType = new ConfigurationProperty("findType", typeof(X509FindType), X509FindType.FindByThumbprint, ConfigurationPropertyOptions.None);
        /// <summary>
        /// This is the only required attribute; an element without findValue fails configuration
        /// validation.
        /// </summary>
        private static readonly ConfigurationProperty propFindValue = new ConfigurationProperty("findValue", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
        private static readonly ConfigurationProperty propValidOnly = new ConfigurationProperty("validOnly", typeof(bool), false, ConfigurationPropertyOptions.None);
        /// <summary>
        /// One static property set is shared by all instances, and Properties returns it, so the
        /// base class reads only these four attributes.
        /// </summary>
        private static readonly ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection { propStoreLocation, propFindType, propFindValue, propValidOnly };

        protected override ConfigurationPropertyCollection Properties => properties;

        public StoreLocation StoreLocation => (StoreLocation)this[propStoreLocation];

        public X509FindType CertificateFindType => (X509FindType)this[propFindType];

        public string CertificateFindValue => (string)this[propFindValue];

        public bool ValidOnly => (bool)this[propValidOnly];
    }

    /// <summary>
    /// The identityProviderCertificates collection of the sign-in configuration.
    /// </summary>
    public class IdentityProviderCertificateStoreConfigurationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new IdentityProviderCertificateStoreConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            var certificate = (IdentityProviderCertificateStoreConfigurationElement)element;
            // The key joins all three lookup fields. For example, findValue "abc" with the
            // defaults gives "LocalMachine/FindByThumbprint/abc", so the same value in another
            // store or under another find type counts as a separate entry.
            return certificate.StoreLocation + "/" + certificate.CertificateFindType + "/" + certificate.CertificateFindValue;
        }
    }
}
