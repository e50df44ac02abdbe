using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.IdentityModel.Metadata;
using X509RawDataKeyIdentifierClause = System.IdentityModel.Tokens.X509RawDataKeyIdentifierClause;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using System.Xml;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// Class to adapt the ADFS Signing Keys 
    /// in order to validate the incoming tokens.
    /// </summary>
    internal class AdfsTokenIssuerSigningKeysAdapter : TokenIssuerSigningKeysAdapter
    {
        /// <summary>
        /// URL where the metadata resource is Hosted
        /// </summary>
        string metadataUrl;

        /// <summary>
        /// Instantiates a new AdfsTokenIssuerSigningKeysAdapter
        /// </summary>
        /// <param name="metadataUrl">
        /// A <see cref="string"/> containing
        /// URL where the metadata resource is Hosted
        /// </param>
        public AdfsTokenIssuerSigningKeysAdapter(string metadataUrl)
        {
            // Null and empty are both rejected, so an empty metadata address fails here rather
            // than inside the XML reader.
            if (string.IsNullOrEmpty(metadataUrl))
            {
                throw new ArgumentNullException("metadataUrl");
            }

            this.metadataUrl = metadataUrl;
        }

        /// <summary>
        /// Implements the TokenIssuerSigningKeysAdapter to fetch 
        /// (cache independent) the SigningKeys from 
        /// the ADFS metadata endpoint
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerable"/> with the indentity provider
        /// TokenIssuerSigningKeys
        /// </returns>
        internal override IEnumerable<SecurityKey> FetchDefault()
        {
            // Every failure path below throws, so a caller never receives a partly filled list
            // from this method.
            List<SecurityKey> securityKeys = new List<SecurityKey>();

            // open the resource to read the entity descriptor 
            // and then just get the signing and unspecified keys
            using (XmlReader reader = XmlReader.Create(this.metadataUrl))
            {
                // Certificate validation is switched off while reading the metadata, so the
                // returned keys are whatever certificates the document carries.
                MetadataSerializer serializer = new MetadataSerializer
                                                    {
                                                        CertificateValidationMode = X509CertificateValidationMode.None
                                                    };

                // Only an EntityDescriptor root is accepted; any other metadata element is treated
                // as an invalid document.
                if (!(serializer.ReadMetadata(reader) is EntityDescriptor entityDescriptor))
                {
                    throw new Exception("Invalid Federation Metadata document");
                }

                // Only the first security token service role is read; later role descriptors of
                // the same type are ignored.
                SecurityTokenServiceDescriptor securityTokenServiceDescriptor = entityDescriptor.RoleDescriptors.OfType<SecurityTokenServiceDescriptor>().FirstOrDefault();

                if (securityTokenServiceDescriptor == null)
                {
                    throw new InvalidOperationException("There is no RoleDescriptor of type SecurityTokenServiceType in the metadata");
                }

                // Keys marked for signing or with no stated use are kept, and encryption keys are
                // skipped. First() throws if a kept key has no raw X.509 clause.
                IEnumerable<X509RawDataKeyIdentifierClause> x509RawDataKeys = securityTokenServiceDescriptor.Keys
                    .Where(key => key.KeyInfo != null && (key.Use == KeyType.Signing || key.Use == KeyType.Unspecified))
                    .Select(key => key.KeyInfo.OfType<X509RawDataKeyIdentifierClause>().First());

                // Each raw certificate becomes one X509SecurityKey, so the list holds one key per
                // kept key descriptor.
                securityKeys.AddRange(x509RawDataKeys.Select(t => new X509SecurityKey(new X509Certificate2(t.GetX509RawData()))));
            }

            return securityKeys;
        }
    }
}
