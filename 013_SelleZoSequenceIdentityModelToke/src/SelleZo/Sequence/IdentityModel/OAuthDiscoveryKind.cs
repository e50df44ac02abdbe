namespace SelleZo.Sequence.IdentityModel
{
    /// <summary>
    /// Type of resource that <see cref="ISigningKeyRetrieverConfiguration.DiscoveryUri"/> refers to, which decides
    /// how the authority's signing keys are obtained.
    /// </summary>
    public enum OAuthDiscoveryKind
    {
        /// <summary>
        /// An OpenID Connect discovery document, whose jwks_uri gives the key set.
        /// </summary>
        OpenIdDiscoveryDocument,

        /// <summary>
        /// A JSON web key set.
        /// </summary>
        JsonWebKeySet,

        /// <summary>
        /// A federation metadata document (ADFS).
        /// </summary>
        Federation,

        /// <summary>
        /// Certificates in a certificate store, described by
        /// <see cref="ISigningKeyRetrieverConfiguration.IdentityProviderCertificateOptions"/>.
        /// </summary>
        Store
    }
}
