using System.Collections.Generic;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// Base abstract class to Adapt the Token Issuer Signing Keys 
    /// in order to validate the incoming tokens.
    /// </summary>
    internal abstract class TokenIssuerSigningKeysAdapter
    {
        /// <summary>
        /// Implements the TokenIssuerSigningKeysAdapter to fetch (cache independent)
        /// the SigningKeys from the identity provider, based on the adapter
        /// selected by the <see cref="IServiceProvider"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerable"/> with the indentity provider
        /// TokenIssuerSigningKeys
        /// </returns>
        internal abstract IEnumerable<Microsoft.IdentityModel.Tokens.SecurityKey> FetchDefault();
    }
}
