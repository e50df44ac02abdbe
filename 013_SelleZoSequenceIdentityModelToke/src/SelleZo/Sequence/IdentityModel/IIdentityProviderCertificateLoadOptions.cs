using System.Security.Cryptography.X509Certificates;

namespace SelleZo.Sequence.IdentityModel
{
    /// <summary>
    /// Tells where and how to find an identity provider's certificate in a certificate store.
    /// </summary>
    public interface IIdentityProviderCertificateLoadOptions
    {
        /// <summary>
        /// The location of the store that holds the certificate.
        /// </summary>
        StoreLocation StoreLocation { get; }

        /// <summary>
        /// What <see cref="CertificateFindValue"/> is matched against.
        /// </summary>
        X509FindType CertificateFindType { get; }

        /// <summary>
        /// The value to find the certificate by.
        /// </summary>
        string CertificateFindValue { get; }

        /// <summary>
        /// Whether only valid certificates are found.
        /// </summary>
        bool ValidOnly { get; }
    }
}
