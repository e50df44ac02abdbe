/*
 * Settings common to local and partner providers: a name, a description and three local
 * certificate slots. The slots are plain, Secondary and Tertiary, and each has the same seven
 * fields: file, password, password key, serial number, store location, subject and thumbprint.
 */
using System.Security.Cryptography.X509Certificates;

namespace SelleZo.Sequence.IdentityModel
{
    internal interface IProviderOptions
    {
        string Description { get; }
        string LocalCertificateFile { get; }
        string LocalCertificatePassword { get; }
        string LocalCertificatePasswordKey { get; }
        string LocalCertificateSerialNumber { get; }
        StoreLocation LocalCertificateStoreLocation { get; }
        string LocalCertificateSubject { get; }
        string LocalCertificateThumbprint { get; }
        /// <summary>
        /// The service provider's Name becomes the logout request Issuer. An identity provider's
        /// Name is used in error messages, certificate lookups and metadata.
        /// </summary>
        string Name { get; }
        string SecondaryLocalCertificateFile { get; }
        string SecondaryLocalCertificatePassword { get; }
        string SecondaryLocalCertificatePasswordKey { get; }
        string SecondaryLocalCertificateSerialNumber { get; }
        StoreLocation SecondaryLocalCertificateStoreLocation { get; }
        string SecondaryLocalCertificateSubject { get; }
        string SecondaryLocalCertificateThumbprint { get; }
        string TertiaryLocalCertificateFile { get; }
        string TertiaryLocalCertificatePassword { get; }
        string TertiaryLocalCertificatePasswordKey { get; }
        string TertiaryLocalCertificateSerialNumber { get; }
        StoreLocation TertiaryLocalCertificateStoreLocation { get; }
        string TertiaryLocalCertificateSubject { get; }
        string TertiaryLocalCertificateThumbprint { get; }
    }
}
