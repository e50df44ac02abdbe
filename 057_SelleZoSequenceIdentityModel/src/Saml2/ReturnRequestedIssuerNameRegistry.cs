namespace SelleZo.Sequence.IdentityModel.Saml2
{
    using System.IdentityModel.Tokens;

    /// <summary>
    /// Issuer name registry that returns the requested issuer name.
    /// </summary>
    internal class ReturnRequestedIssuerNameRegistry : IssuerNameRegistry
    {
        /// <summary>
        /// No lookup is done: the issuer name is whatever the caller requested.
        /// </summary>
        public override string GetIssuerName(SecurityToken securityToken, string requestedIssuerName)
        {
            return requestedIssuerName;
        }

        /// <summary>
        /// Without a requested name, every token maps to an empty issuer name.
        /// </summary>
        public override string GetIssuerName(SecurityToken securityToken)
        {
            return string.Empty;
        }
    }
}
