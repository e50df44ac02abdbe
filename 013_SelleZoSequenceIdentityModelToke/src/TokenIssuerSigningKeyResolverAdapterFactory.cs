/*
 * Maps a retriever configuration's discovery kind to the adapter that fetches its signing keys:
 * the three URI-based kinds receive DiscoveryUri, Store receives the certificate load options, and
 * any other kind throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    internal class TokenIssuerSigningKeyResolverAdapterFactory : ITokenIssuerSigningKeyResolverAdapterFactory
    {
        [ExcludeFromCodeCoverage]
        TokenIssuerSigningKeysAdapter ITokenIssuerSigningKeyResolverAdapterFactory.CreateAdapter(ISigningKeyRetrieverConfiguration signingKeyRetreiverConfiguration)
        {
            // The URI adapters reject a null or empty DiscoveryUri and the store adapter rejects
            // null options, so a bad configuration fails here, when a resolver first needs keys.
            switch (signingKeyRetreiverConfiguration.DiscoveryKind)
            {
                case OAuthDiscoveryKind.OpenIdDiscoveryDocument:
                    return new OpenIdTokenIssuerSigningKeysAdapter(signingKeyRetreiverConfiguration.DiscoveryUri);

                case OAuthDiscoveryKind.JsonWebKeySet:
                    return new JsonWebKeySetIssuerSigningKeysAdapter(signingKeyRetreiverConfiguration.DiscoveryUri);

                case OAuthDiscoveryKind.Federation:
                    return new AdfsTokenIssuerSigningKeysAdapter(signingKeyRetreiverConfiguration.DiscoveryUri);

                case OAuthDiscoveryKind.Store:
                    return new CertificateStoreTokenIssuerSigningKeysAdapter(signingKeyRetreiverConfiguration.IdentityProviderCertificateOptions);

                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
