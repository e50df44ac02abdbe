namespace SelleZo.Sequence.IdentityModel.Tokens.SigningKeys
{
    /// <summary>
    /// Interface to provide a collection of resolvers, each resolving a security information token's signing keys to the appropriate authority.
    /// </summary>
    public interface ISigningKeyResolverCollection
    {
        /// <summary>
        /// Gets a resolver instance, singleton instance per identity provider configuration
        /// </summary>
        /// <exception cref="System.Security.Cryptography.CryptographicException">
        /// If the Provider keys are invalid
        /// </exception>
        SigningKeysResolver GetResolver(ISigningKeyRetrieverConfiguration signingKeyRetrieverConfiguration);
    }
}
