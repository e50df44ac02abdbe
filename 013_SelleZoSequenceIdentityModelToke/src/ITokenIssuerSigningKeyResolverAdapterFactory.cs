/*
 * Declares the factory that turns a signing-key retriever configuration into a key-fetching
 * adapter.
 */
namespace SelleZo.Sequence.IdentityModel.Tokens
{
    internal interface ITokenIssuerSigningKeyResolverAdapterFactory
    {
        TokenIssuerSigningKeysAdapter CreateAdapter(ISigningKeyRetrieverConfiguration signingKeyRetreiverConfiguration);
    }
}
