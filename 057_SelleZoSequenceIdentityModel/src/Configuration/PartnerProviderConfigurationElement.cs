/*
 * Defines a configuration element for one trust partner, turning a configuration file's attributes
 * into typed settings. It covers three certificate lookups (primary, secondary and tertiary),
 * single logout endpoints and switches, signing flags, and the name formats and XML security
 * algorithm URIs. Each setting is a static ConfigurationProperty that carries its attribute name,
 * type and default. The constructor registers these descriptors in the instance's Properties
 * collection, and each accessor reads or writes through the base indexer with that same
 * descriptor. Attributes left out of the configuration come back as the declared defaults, so
 * string settings read as empty text rather than null.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Configuration;

namespace SelleZo.Sequence.IdentityModel.Configuration
{
    /// <summary>
    /// The class is not sealed and has a protected constructor, so ordinary code can create it only
    /// through a derived type, such as the service provider element that adds its own attributes to
    /// these.
    /// </summary>
    class PartnerProviderConfigurationElement : ProviderConfigurationElement, IPartnerProviderOptions
    {
        /// <summary>
        /// Adds each descriptor to Properties so that the base indexer, which is keyed by
        /// descriptor, can resolve it. A new setting needs its static field, an Add call here and
        /// an accessor. The static fields are initialized by the type's static initializer before
        /// this body runs, even though they appear later in the source, so none of them is null
        /// here.
        /// </summary>
        protected PartnerProviderConfigurationElement()
        {
            // The primary certificate slot has five attributes: file, store location, serial
            // number, thumbprint and subject. Every text attribute in the slot defaults to empty.
            Properties.Add(propPartnerCertificateFile);
            Properties.Add(propPartnerCertificateStoreLocation);
            Properties.Add(propPartnerCertificateSerialNumber);
            Properties.Add(propPartnerCertificateThumbprint);
            Properties.Add(propPartnerCertificateSubject);
            // The secondary and tertiary slots repeat the primary slot's five attributes with the
            // same types and defaults, and differ only in the attribute name prefix.
            Properties.Add(propSecondaryPartnerCertificateFile);
            Properties.Add(propSecondaryPartnerCertificateStoreLocation);
            Properties.Add(propSecondaryPartnerCertificateSerialNumber);
            Properties.Add(propSecondaryPartnerCertificateThumbprint);
            Properties.Add(propSecondaryPartnerCertificateSubject);
            Properties.Add(propTertiaryPartnerCertificateFile);
            Properties.Add(propTertiaryPartnerCertificateStoreLocation);
            Properties.Add(propTertiaryPartnerCertificateSerialNumber);
            Properties.Add(propTertiaryPartnerCertificateThumbprint);
            Properties.Add(propTertiaryPartnerCertificateSubject);
            // The logout group holds the service endpoint, its response endpoint, the binding, the
            // request lifetime, and the switches named for individual checks and directions.
            Properties.Add(propSingleLogoutServiceUrl);
            Properties.Add(propSingleLogoutServiceResponseUrl);
            Properties.Add(propSingleLogoutServiceBinding);
            Properties.Add(propLogoutRequestLifeTime);
            // The five disable flags are registered as booleans that default to false, so each one
            // reads false unless the attribute is present and parses as true.
            Properties.Add(propDisableDestinationCheck);
            Properties.Add(propDisableInboundLogout);
            Properties.Add(propDisableOutboundLogout);
            Properties.Add(propDisableInResponseToCheck);
            Properties.Add(propDisablePendingLogoutCheck);
            Properties.Add(propSignLogoutRequest);
            Properties.Add(propSignLogoutResponse);
            Properties.Add(propWantLogoutRequestSigned);
            Properties.Add(propWantLogoutResponseSigned);
            Properties.Add(propUseEmbeddedCertificate);
            // Formats, algorithm URIs, clock skew and the authentication context end the list.
            // Among the text settings here, only issuerFormat and authnContext default to empty,
            // and the others carry URI defaults.
            Properties.Add(propIssuerFormat);
            Properties.Add(propNameIDFormat);
            Properties.Add(propDigestMethod);
            Properties.Add(propSignatureMethod);
            Properties.Add(propKeyEncryptionMethod);
            Properties.Add(propDataEncryptionMethod);
            Properties.Add(propClockSkew);
            Properties.Add(propAuthnContext);
        }

        /// <summary>
        /// Each setting follows one pattern: a static descriptor holding the attribute name, CLR
        /// type and default; an attribute on the accessor with the same name; and a getter and
        /// setter that go through base[descriptor]. The configuration file must use the name passed
        /// to the descriptor, so keep it identical to the attribute's name when renaming.
        /// </summary>
        private static readonly ConfigurationProperty propPartnerCertificateFile = new ConfigurationProperty("partnerCertificateFile", typeof(string), string.Empty);
        [ConfigurationProperty("partnerCertificateFile")]
        public string PartnerCertificateFile
        {
            // The base indexer returns the stored value boxed as object, or the descriptor's
            // default when the attribute is absent. The cast therefore yields an empty string
            // here, not null, when partnerCertificateFile is not set.
            get { return (string)base[propPartnerCertificateFile]; }
            // The write goes into the element's stored values through the base indexer, which
            // rejects writes once the element has been made read-only.
            set { base[propPartnerCertificateFile] = value; }
        }

        /// <summary>
        /// The setting is typed as the StoreLocation enum, so the attribute text is converted to an
        /// enum member by name, for example CurrentUser. It falls back to LocalMachine when
        /// omitted, and text that names no member raises a configuration error when the element is
        /// loaded.
        /// </summary>
        private static readonly ConfigurationProperty propPartnerCertificateStoreLocation = new ConfigurationProperty("partnerCertificateStoreLocation", typeof(StoreLocation), StoreLocation.LocalMachine);
        [ConfigurationProperty("partnerCertificateStoreLocation")]
        public StoreLocation PartnerCertificateStoreLocation
        {
            get { return (StoreLocation)base[propPartnerCertificateStoreLocation]; }
            set { base[propPartnerCertificateStoreLocation] = value; }
        }

        private static readonly ConfigurationProperty propPartnerCertificateSerialNumber = new ConfigurationProperty("partnerCertificateSerialNumber", typeof(string), string.Empty);
        [ConfigurationProperty("partnerCertificateSerialNumber")]
        public string PartnerCertificateSerialNumber
        {
            get { return (string)base[propPartnerCertificateSerialNumber]; }
            set { base[propPartnerCertificateSerialNumber] = value; }
        }

        /// <summary>
        /// Serial number, thumbprint and subject are kept as raw text. Nothing here removes spaces
        /// or changes case, so these values reach their users exactly as they were written.
        /// </summary>
        private static readonly ConfigurationProperty propPartnerCertificateThumbprint = new ConfigurationProperty("partnerCertificateThumbprint", typeof(string), string.Empty);
        [ConfigurationProperty("partnerCertificateThumbprint")]
        public string PartnerCertificateThumbprint
        {
            get { return (string)base[propPartnerCertificateThumbprint]; }
            set { base[propPartnerCertificateThumbprint] = value; }
        }

        private static readonly ConfigurationProperty propPartnerCertificateSubject = new ConfigurationProperty("partnerCertificateSubject", typeof(string), string.Empty);
        [ConfigurationProperty("partnerCertificateSubject")]
        public string PartnerCertificateSubject
        {
            get { return (string)base[propPartnerCertificateSubject]; }
            set { base[propPartnerCertificateSubject] = value; }
        }

        private static readonly ConfigurationProperty propSecondaryPartnerCertificateFile = new ConfigurationProperty("secondaryPartnerCertificateFile", typeof(string), string.Empty);
        [ConfigurationProperty("secondaryPartnerCertificateFile")]
        public string SecondaryPartnerCertificateFile
        {
            get { return (string)base[propSecondaryPartnerCertificateFile]; }
            set { base[propSecondaryPartnerCertificateFile] = value; }
        }

        /// <summary>
        /// Each certificate slot has its own store location, which defaults to LocalMachine
        /// independently of the other slots.
        /// </summary>
        private static readonly ConfigurationProperty propSecondaryPartnerCertificateStoreLocation = new ConfigurationProperty("secondaryPartnerCertificateStoreLocation", typeof(StoreLocation), StoreLocation.LocalMachine);
        [ConfigurationProperty("secondaryPartnerCertificateStoreLocation")]
        public StoreLocation SecondaryPartnerCertificateStoreLocation
        {
            get { return (StoreLocation)base[propSecondaryPartnerCertificateStoreLocation]; }
            set { base[propSecondaryPartnerCertificateStoreLocation] = value; }
        }

        private static readonly ConfigurationProperty propSecondaryPartnerCertificateSerialNumber = new ConfigurationProperty("secondaryPartnerCertificateSerialNumber", typeof(string), string.Empty);
        [ConfigurationProperty("secondaryPartnerCertificateSerialNumber")]
        public string SecondaryPartnerCertificateSerialNumber
        {
            get { return (string)base[propSecondaryPartnerCertificateSerialNumber]; }
            set { base[propSecondaryPartnerCertificateSerialNumber] = value; }
        }

        private static readonly ConfigurationProperty propSecondaryPartnerCertificateThumbprint = new ConfigurationProperty("secondaryPartnerCertificateThumbprint", typeof(string), string.Empty);
        [ConfigurationProperty("secondaryPartnerCertificateThumbprint")]
        public string SecondaryPartnerCertificateThumbprint
        {
            get { return (string)base[propSecondaryPartnerCertificateThumbprint]; }
            set { base[propSecondaryPartnerCertificateThumbprint] = value; }
        }

        private static readonly ConfigurationProperty propSecondaryPartnerCertificateSubject = new ConfigurationProperty("secondaryPartnerCertificateSubject", typeof(string), string.Empty);
        [ConfigurationProperty("secondaryPartnerCertificateSubject")]
        public string SecondaryPartnerCertificateSubject
        {
            get { return (string)base[propSecondaryPartnerCertificateSubject]; }
            set { base[propSecondaryPartnerCertificateSubject] = value; }
        }

        private static readonly ConfigurationProperty propTertiaryPartnerCertificateFile = new ConfigurationProperty("tertiaryPartnerCertificateFile", typeof(string), string.Empty);
        [ConfigurationProperty("tertiaryPartnerCertificateFile")]
        public string TertiaryPartnerCertificateFile
        {
            get { return (string)base[propTertiaryPartnerCertificateFile]; }
            set { base[propTertiaryPartnerCertificateFile] = value; }
        }

        private static readonly ConfigurationProperty propTertiaryPartnerCertificateStoreLocation = new ConfigurationProperty("tertiaryPartnerCertificateStoreLocation", typeof(StoreLocation), StoreLocation.LocalMachine);
        [ConfigurationProperty("tertiaryPartnerCertificateStoreLocation")]
        public StoreLocation TertiaryPartnerCertificateStoreLocation
        {
            get { return (StoreLocation)base[propTertiaryPartnerCertificateStoreLocation]; }
            set { base[propTertiaryPartnerCertificateStoreLocation] = value; }
        }

        private static readonly ConfigurationProperty propTertiaryPartnerCertificateSerialNumber = new ConfigurationProperty("tertiaryPartnerCertificateSerialNumber", typeof(string), string.Empty);
        [ConfigurationProperty("tertiaryPartnerCertificateSerialNumber")]
        public string TertiaryPartnerCertificateSerialNumber
        {
            get { return (string)base[propTertiaryPartnerCertificateSerialNumber]; }
            set { base[propTertiaryPartnerCertificateSerialNumber] = value; }
        }

        private static readonly ConfigurationProperty propTertiaryPartnerCertificateThumbprint = new ConfigurationProperty("tertiaryPartnerCertificateThumbprint", typeof(string), string.Empty);
        [ConfigurationProperty("tertiaryPartnerCertificateThumbprint")]
        public string TertiaryPartnerCertificateThumbprint
        {
            get { return (string)base[propTertiaryPartnerCertificateThumbprint]; }
            set { base[propTertiaryPartnerCertificateThumbprint] = value; }
        }

        private static readonly ConfigurationProperty propTertiaryPartnerCertificateSubject = new ConfigurationProperty("tertiaryPartnerCertificateSubject", typeof(string), string.Empty);
        [ConfigurationProperty("tertiaryPartnerCertificateSubject")]
        public string TertiaryPartnerCertificateSubject
        {
            get { return (string)base[propTertiaryPartnerCertificateSubject]; }
            set { base[propTertiaryPartnerCertificateSubject] = value; }
        }

        /// <summary>
        /// Endpoint addresses are stored as plain strings, not Uri values, so no URL format check
        /// happens at load. An absent attribute reads as empty.
        /// </summary>
        private static readonly ConfigurationProperty propSingleLogoutServiceUrl = new ConfigurationProperty("singleLogoutServiceUrl", typeof(string), string.Empty);
        [ConfigurationProperty("singleLogoutServiceUrl")]
        public string SingleLogoutServiceUrl
        {
            get { return (string)base[propSingleLogoutServiceUrl]; }
            set { base[propSingleLogoutServiceUrl] = value; }
        }

        private static readonly ConfigurationProperty propSingleLogoutServiceResponseUrl = new ConfigurationProperty("singleLogoutServiceResponseUrl", typeof(string), string.Empty);
        [ConfigurationProperty("singleLogoutServiceResponseUrl")]
        public string SingleLogoutServiceResponseUrl
        {
            get { return (string)base[propSingleLogoutServiceResponseUrl]; }
            set { base[propSingleLogoutServiceResponseUrl] = value; }
        }

        /// <summary>
        /// Defaults to the SAML 2.0 HTTP-Redirect binding URN. Any other binding must be supplied
        /// as its full URN text.
        /// </summary>
        private static readonly ConfigurationProperty propSingleLogoutServiceBinding = new ConfigurationProperty("singleLogoutServiceBinding", typeof(string), "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect");
        [ConfigurationProperty("singleLogoutServiceBinding")]
        public string SingleLogoutServiceBinding
        {
            get { return (string)base[propSingleLogoutServiceBinding]; }
            set { base[propSingleLogoutServiceBinding] = value; }
        }

        /// <summary>
        /// TimeSpan values are parsed from the attribute text by the type's converter, so
        /// logoutRequestLifeTime="00:05:00" gives five minutes. When the attribute is omitted, the
        /// value is three minutes.
        /// </summary>
        private static readonly ConfigurationProperty propLogoutRequestLifeTime = new ConfigurationProperty("logoutRequestLifeTime", typeof(TimeSpan), TimeSpan.FromMinutes(3));
        [ConfigurationProperty("logoutRequestLifeTime")]
        public TimeSpan LogoutRequestLifeTime
        {
            // The stored TimeSpan is unboxed directly. The cast never receives null, because the
            // descriptor's default fills in for an absent attribute.
            get { return (TimeSpan)base[propLogoutRequestLifeTime]; }
            set { base[propLogoutRequestLifeTime] = value; }
        }

        private static readonly ConfigurationProperty propDisableDestinationCheck = new ConfigurationProperty("disableDestinationCheck", typeof(bool), false);
        [ConfigurationProperty("disableDestinationCheck")]
        public bool DisableDestinationCheck
        {
            get { return (bool)base[propDisableDestinationCheck]; }
            set { base[propDisableDestinationCheck] = value; }
        }

        private static readonly ConfigurationProperty propDisableInboundLogout = new ConfigurationProperty("disableInboundLogout", typeof(bool), false);
        [ConfigurationProperty("disableInboundLogout")]
        public bool DisableInboundLogout
        {
            get { return (bool)base[propDisableInboundLogout]; }
            set { base[propDisableInboundLogout] = value; }
        }

        private static readonly ConfigurationProperty propDisableOutboundLogout = new ConfigurationProperty("disableOutboundLogout", typeof(bool), false);
        [ConfigurationProperty("disableOutboundLogout")]
        public bool DisableOutboundLogout
        {
            get { return (bool)base[propDisableOutboundLogout]; }
            set { base[propDisableOutboundLogout] = value; }
        }

        private static readonly ConfigurationProperty propDisableInResponseToCheck = new ConfigurationProperty("disableInResponseToCheck", typeof(bool), false);
        [ConfigurationProperty("disableInResponseToCheck")]
        public bool DisableInResponseToCheck
        {
            get { return (bool)base[propDisableInResponseToCheck]; }
            set { base[propDisableInResponseToCheck] = value; }
        }

        private static readonly ConfigurationProperty propDisablePendingLogoutCheck = new ConfigurationProperty("disablePendingLogoutCheck", typeof(bool), false);
        [ConfigurationProperty("disablePendingLogoutCheck")]
        public bool DisablePendingLogoutCheck
        {
            get { return (bool)base[propDisablePendingLogoutCheck]; }
            set { base[propDisablePendingLogoutCheck] = value; }
        }

        /// <summary>
        /// The signing and want-signed flags, along with useEmbeddedCertificate below, are
        /// independent booleans that default to false. Nothing in this element ties them to whether
        /// a certificate is configured.
        /// </summary>
        private static readonly ConfigurationProperty propSignLogoutRequest = new ConfigurationProperty("signLogoutRequest", typeof(bool), false);
        [ConfigurationProperty("signLogoutRequest")]
        public bool SignLogoutRequest
        {
            get { return (bool)base[propSignLogoutRequest]; }
            set { base[propSignLogoutRequest] = value; }
        }

        private static readonly ConfigurationProperty propSignLogoutResponse = new ConfigurationProperty("signLogoutResponse", typeof(bool), false);
        [ConfigurationProperty("signLogoutResponse")]
        public bool SignLogoutResponse
        {
            get { return (bool)base[propSignLogoutResponse]; }
            set { base[propSignLogoutResponse] = value; }
        }

        private static readonly ConfigurationProperty propWantLogoutRequestSigned = new ConfigurationProperty("wantLogoutRequestSigned", typeof(bool), false);
        [ConfigurationProperty("wantLogoutRequestSigned")]
        public bool WantLogoutRequestSigned
        {
            get { return (bool)base[propWantLogoutRequestSigned]; }
            set { base[propWantLogoutRequestSigned] = value; }
        }

        private static readonly ConfigurationProperty propWantLogoutResponseSigned = new ConfigurationProperty("wantLogoutResponseSigned", typeof(bool), false);
        [ConfigurationProperty("wantLogoutResponseSigned")]
        public bool WantLogoutResponseSigned
        {
            get { return (bool)base[propWantLogoutResponseSigned]; }
            set { base[propWantLogoutResponseSigned] = value; }
        }

        private static readonly ConfigurationProperty propUseEmbeddedCertificate = new ConfigurationProperty("useEmbeddedCertificate", typeof(bool), false);
        [ConfigurationProperty("useEmbeddedCertificate")]
        public bool UseEmbeddedCertificate
        {
            get { return (bool)base[propUseEmbeddedCertificate]; }
            set { base[propUseEmbeddedCertificate] = value; }
        }

        /// <summary>
        /// Unlike nameIDFormat, the issuer format has no URI default and reads as empty text when
        /// not configured.
        /// </summary>
        private static readonly ConfigurationProperty propIssuerFormat = new ConfigurationProperty("issuerFormat", typeof(string), string.Empty);
        [ConfigurationProperty("issuerFormat")]
        public string IssuerFormat
        {
            get { return (string)base[propIssuerFormat]; }
            set { base[propIssuerFormat] = value; }
        }

        /// <summary>
        /// Defaults to the SAML 1.1 unspecified NameID format URN.
        /// </summary>
        private static readonly ConfigurationProperty propNameIDFormat = new ConfigurationProperty("nameIDFormat", typeof(string), "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified");
        [ConfigurationProperty("nameIDFormat")]
        public string NameIDFormat
        {
            get { return (string)base[propNameIDFormat]; }
            set { base[propNameIDFormat] = value; }
        }

        /// <summary>
        /// Defaults to SHA-256, named by its XML Encryption namespace URI.
        /// </summary>
        private static readonly ConfigurationProperty propDigestMethod = new ConfigurationProperty("digestMethod", typeof(string), "http://www.w3.org/2001/04/xmlenc#sha256");
        [ConfigurationProperty("digestMethod")]
        public string DigestMethod
        {
            get { return (string)base[propDigestMethod]; }
            set { base[propDigestMethod] = value; }
        }

        /// <summary>
        /// Defaults to RSA with SHA-256, from the XML Signature additional-algorithms namespace.
        /// </summary>
        private static readonly ConfigurationProperty propSignatureMethod = new ConfigurationProperty("signatureMethod", typeof(string), "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
        [ConfigurationProperty("signatureMethod")]
        public string SignatureMethod
        {
            get { return (string)base[propSignatureMethod]; }
            set { base[propSignatureMethod] = value; }
        }

        /// <summary>
        /// Defaults to RSA PKCS#1 v1.5 key transport, identified by its XML Encryption URI.
        /// </summary>
        private static readonly ConfigurationProperty propKeyEncryptionMethod = new ConfigurationProperty("keyEncryptionMethod", typeof(string), "http://www.w3.org/2001/04/xmlenc#rsa-1_5");
        [ConfigurationProperty("keyEncryptionMethod")]
        public string KeyEncryptionMethod
        {
            get { return (string)base[propKeyEncryptionMethod]; }
            set { base[propKeyEncryptionMethod] = value; }
        }

        /// <summary>
        /// Defaults to AES-128 in CBC mode. Like the other algorithm settings, this is plain text,
        /// so any URI text is accepted at load.
        /// </summary>
        private static readonly ConfigurationProperty propDataEncryptionMethod = new ConfigurationProperty("dataEncryptionMethod", typeof(string), "http://www.w3.org/2001/04/xmlenc#aes128-cbc");
        [ConfigurationProperty("dataEncryptionMethod")]
        public string DataEncryptionMethod
        {
            get { return (string)base[propDataEncryptionMethod]; }
            set { base[propDataEncryptionMethod] = value; }
        }

        /// <summary>
        /// Clock skew defaults to TimeSpan.Zero. A value such as clockSkew="00:02:00" reads back as
        /// two minutes.
        /// </summary>
        private static readonly ConfigurationProperty propClockSkew = new ConfigurationProperty("clockSkew", typeof(TimeSpan), TimeSpan.Zero);
        [ConfigurationProperty("clockSkew")]
        public TimeSpan ClockSkew
        {
            get { return (TimeSpan)base[propClockSkew]; }
            set { base[propClockSkew] = value; }
        }

        /// <summary>
        /// The authentication context is free text that defaults to empty. This element does no
        /// parsing or splitting of multiple values.
        /// </summary>
        private static readonly ConfigurationProperty propAuthnContext = new ConfigurationProperty("authnContext", typeof(string), string.Empty);
        [ConfigurationProperty("authnContext")]
        public string AuthnContext
        {
            get { return (string)base[propAuthnContext]; }
            set { base[propAuthnContext] = value; }
        }
    }
}
