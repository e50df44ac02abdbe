using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// Reads the discovery document and merges in the keys from its JWKS endpoint.
    /// </summary>
    internal class OpenIdTokenIssuerSigningKeysAdapter : TokenIssuerSigningKeysAdapter
    {
        /// <summary>
        /// The URL where the metadata resource is hosted.
        /// </summary>
        private string openIdDiscoveryDocumentUri;

        /// <summary>
        /// Instantiates a new instance of <see cref="OpenIdTokenIssuerSigningKeysAdapter"/>.
        /// </summary>
        /// <param name="openIdDiscoveryDocumentUri">
        /// <returns cref="string"/>
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="openIdDiscoveryDocumentUri"/>
        /// </exception>
        public OpenIdTokenIssuerSigningKeysAdapter(string openIdDiscoveryDocumentUri)
        {
            if (string.IsNullOrEmpty(openIdDiscoveryDocumentUri))
            {
                throw new System.ArgumentNullException("openIdDiscoveryDocumentUri");
            }

            this.openIdDiscoveryDocumentUri = openIdDiscoveryDocumentUri;
        }

        /// <summary>
        /// Implements the <see cref="TokenIssuerSigningKeysAdapter"/> to fetch (cache independent)
        /// the SigningKeys from the OIDC identity provider.
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerable"/> with the indentity provider
        /// TokenIssuerSigningKeys
        /// </returns>
        internal override IEnumerable<SecurityKey> FetchDefault()
        {
            // This blocks on the async retrieval; a failure surfaces as an AggregateException from
            // Result.
            OpenIdConnectConfiguration openIdDiscoveryDocument = OpenIdConnectConfigurationRetriever.GetAsync(this.openIdDiscoveryDocumentUri, default(System.Threading.CancellationToken)).Result;

            // The key set is fetched separately, so a document without jwks_uri returns only the
            // SigningKeys already present on the configuration object.
            if (!string.IsNullOrEmpty(openIdDiscoveryDocument.JwksUri))
            {
                openIdDiscoveryDocument.JsonWebKeySet = this.RetrieveObject<JsonWebKeySet>(openIdDiscoveryDocument.JwksUri);

                // Each key is appended to the existing SigningKeys, so duplicates are possible;
                // the cache removes them by key id and type.
                foreach (var signingKey in openIdDiscoveryDocument.JsonWebKeySet.GetSigningKeys())
                {
                    openIdDiscoveryDocument.SigningKeys.Add(signingKey);
                }
            }

            return openIdDiscoveryDocument.SigningKeys;
        }

        [ExcludeFromCodeCoverage]
        private T RetrieveObject<T>(string url)
        {
            using (var httpClient = new HttpClient())
            {
                // Blocks synchronously; a new HttpClient is created and disposed on every fetch.
                var result = httpClient.GetAsync(url).GetAwaiter().GetResult();
                // Non-success status codes throw here, which the cache catches and treats as a
                // fetch that returned no keys.
                result.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<T>(result.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            }
        }
    }
}
