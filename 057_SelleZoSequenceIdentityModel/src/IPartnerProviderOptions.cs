/*
 * Partner-facing settings shared by identity provider options: algorithms, checks that can be
 * disabled, logout behaviour, and three partner certificate slots. The slots are plain, Secondary
 * and Tertiary, and each has the same five fields: file, serial number, store location, subject
 * and thumbprint.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace SelleZo.Sequence.IdentityModel
{
    internal interface IPartnerProviderOptions : IProviderOptions
    {
        string AuthnContext { get; }
        TimeSpan ClockSkew { get; }
        string DataEncryptionMethod { get; }
        string DigestMethod { get; }
        bool DisableDestinationCheck { get; }
        bool DisableInboundLogout { get; }
        bool DisableInResponseToCheck { get; }
        /// <summary>
        /// When true, LogoutCommand refuses to send a logout request and throws
        /// SAMLProtocolException naming the provider.
        /// </summary>
        bool DisableOutboundLogout { get; }
        bool DisablePendingLogoutCheck { get; }
        string IssuerFormat { get; }
        string KeyEncryptionMethod { get; }
        /// <summary>
        /// Added to UTC now to set the NotOnOrAfter of outgoing logout requests.
        /// </summary>
        TimeSpan LogoutRequestLifeTime { get; }
        string NameIDFormat { get; }
        string PartnerCertificateFile { get; }
        string PartnerCertificateSerialNumber { get; }
        StoreLocation PartnerCertificateStoreLocation { get; }
        string PartnerCertificateSubject { get; }
        string PartnerCertificateThumbprint { get; }
        string SecondaryPartnerCertificateFile { get; }
        string SecondaryPartnerCertificateSerialNumber { get; }
        StoreLocation SecondaryPartnerCertificateStoreLocation { get; }
        string SecondaryPartnerCertificateSubject { get; }
        string SecondaryPartnerCertificateThumbprint { get; }
        string SignatureMethod { get; }
        /// <summary>
        /// When true, the outgoing logout request XML is signed with the local signature
        /// certificate, using DigestMethod and SignatureMethod.
        /// </summary>
        bool SignLogoutRequest { get; }
        bool SignLogoutResponse { get; }
        /// <summary>
        /// Passed to SamlBinding.Get to choose how the logout request is sent.
        /// </summary>
        string SingleLogoutServiceBinding { get; }
        string SingleLogoutServiceResponseUrl { get; }
        /// <summary>
        /// Must be non-empty, or LogoutCommand throws SAMLConfigurationException. It is also
        /// written into the request's Destination.
        /// </summary>
        string SingleLogoutServiceUrl { get; }
        string TertiaryPartnerCertificateFile { get; }
        string TertiaryPartnerCertificateSerialNumber { get; }
        StoreLocation TertiaryPartnerCertificateStoreLocation { get; }
        string TertiaryPartnerCertificateSubject { get; }
        string TertiaryPartnerCertificateThumbprint { get; }
        bool UseEmbeddedCertificate { get; }
        bool WantLogoutRequestSigned { get; }
        bool WantLogoutResponseSigned { get; }
    }
}
