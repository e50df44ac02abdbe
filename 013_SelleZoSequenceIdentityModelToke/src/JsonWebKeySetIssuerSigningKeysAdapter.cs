using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// Class to adapt the Token Issuer Signing Keys which are
    /// returned as JsonWebKeySets
    /// </summary>
    internal class JsonWebKeySetIssuerSigningKeysAdapter : TokenIssuerSigningKeysAdapter
    {
        /// <summary>
        /// The URL where the metadata resource is hosted
        /// </summary>
        private string jsonWebKeySetUri;

        /// <summary>
        /// Instantiates a new instance of JsonWebKeySetTokenIssuerSigningKeysAdapter
        /// </summary>
        /// <param name="jsonWebKeySetUri">
        /// A <see cref="string"/> containing the json web key set adfs endpoint
        /// </param>
        /// <exception cref="System.ArgumentNullException"> <paramref name="jsonWebKeySetUri"/> </exception>
        public JsonWebKeySetIssuerSigningKeysAdapter(string jsonWebKeySetUri)
        {
            if (string.IsNullOrEmpty(jsonWebKeySetUri))
            {
                throw new System.ArgumentNullException("jsonWebKeySetUri");
            }

            this.jsonWebKeySetUri = jsonWebKeySetUri;
        }

        /// <summary>
        /// Implements the TokenIssuerSigningKeysAdapter to fetch (cache independent)
        /// the SigningKeys from the JsonWebKeySetUri identity provider
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerable"/> with the indentity provider
        /// TokenIssuerSigningKeys
        /// </returns>
        internal override IEnumerable<SecurityKey> FetchDefault()
        {
            // A JSON body of null deserializes to null, and GetSigningKeys then throws.
            return this.RetrieveObject<JsonWebKeySet>(jsonWebKeySetUri).GetSigningKeys();
        }

        [ExcludeFromCodeCoverage]
        private T RetrieveObject<T>(string url)
        {
            using (var httpClient = new HttpClient())
            {
                // The configured URI is requested, not the url argument, so every call fetches the
                // key set address.
                var result = httpClient.GetAsync(jsonWebKeySetUri).GetAwaiter().GetResult();
                result.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<T>(result.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            }
        }
    }
}
