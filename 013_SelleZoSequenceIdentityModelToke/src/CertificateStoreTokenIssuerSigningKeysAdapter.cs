using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// Class to adapt the Token Issuer Signing Keys stored in a Certificate Store
    /// </summary>
    internal class CertificateStoreTokenIssuerSigningKeysAdapter : TokenIssuerSigningKeysAdapter
    {
        /// <summary>
        /// A <see cref="IIdentityProviderCertificateLoadOptions"> containing load options for the identity provider certificate cert
        /// </see>
        /// </summary>
        IEnumerable<IIdentityProviderCertificateLoadOptions> idPCertificateOptions;

        /// <summary>
        /// Instantiates a new instance of <see cref="CertificateStoreTokenIssuerSigningKeysAdapter"/>
        /// </summary>
        /// <param name="idPCertificateOptions">
        /// A <see cref="IEnumerable"> of <see cref="IIdentityProviderCertificateLoadOptions"/>
        /// </see>
        /// </param>
        public CertificateStoreTokenIssuerSigningKeysAdapter(IEnumerable<IIdentityProviderCertificateLoadOptions> idPCertificateOptions)
        {
            // An empty sequence is accepted and yields an empty key list, which the cache treats
            // as a failed fetch.
            this.idPCertificateOptions = idPCertificateOptions ?? throw new ArgumentNullException("idPCertificateOptions");
        }

        /// <summary>
        /// Implements the <see cref="TokenIssuerSigningKeysAdapter"/> to fetch (cache independent)
        /// the SigningKeys from custom certificate store
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerable"/> with the indentity provider
        /// TokenIssuerSigningKeys
        /// </returns>
        internal override IEnumerable<SecurityKey> FetchDefault()
        {
            List<SecurityKey> securityKeys = new List<SecurityKey>();

            // One certificate is taken per load option, so the result has as many keys as there
            // are options.
            foreach (IIdentityProviderCertificateLoadOptions certLoadOptions in this.idPCertificateOptions)
            {
                using (X509Store store = new X509Store(certLoadOptions.StoreLocation))
                {
                    // OpenExistingOnly keeps the call from creating a missing store; opening a
                    // store that does not exist throws.
                    store.Open(OpenFlags.OpenExistingOnly);

                    // With ValidOnly set, expired or untrusted certificates are filtered out and
                    // can leave the result empty.
                    X509Certificate2Collection tokenIssuingCert = store.Certificates.Find(certLoadOptions.CertificateFindType, certLoadOptions.CertificateFindValue, certLoadOptions.ValidOnly);

                    // Only the first match is used. An empty result throws here, which aborts the
                    // whole fetch for every option.
                    securityKeys.Add(new X509SecurityKey(tokenIssuingCert[0]));
                }
            }

            return securityKeys;
        }
    }
}
