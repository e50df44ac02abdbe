namespace SelleZo.Sequence.IdentityModel
{
    /// <summary>
    /// The options of an OAuth sign-in: whether it is on, the client, the authority and where the
    /// authority's signing keys come from; the options are themselves a signing key retriever configuration (the
    /// configuration section implements both through this interface).
    /// </summary>
    public interface IOAuthAuthenticationOptions : ISigningKeyRetrieverConfiguration
    {
        /// <summary>
        /// Whether the sign-in module is enabled.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// The client identifier registered at the authority.
        /// </summary>
        string ClientId { get; }

        /// <summary>
        /// The authority (authorization endpoint).
        /// </summary>
        string Authority { get; }

        /// <summary>
        /// How the authority's signing keys are obtained.
        /// </summary>
        ISigningKeyRetrieverConfiguration SigningKeyRetrieverConfiguration { get; }

        /// <summary>
        /// Whether the key that signed a token is itself validated.
        /// </summary>
        bool ValidateIssuerSigningKey { get; }

        /// <summary>
        /// The audience a token must be issued for.
        /// </summary>
        string ValidAudience { get; }
    }
}
