namespace SelleZo.Sequence.IdentityModel.Saml2
{
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Services;
    using System.IdentityModel.Tokens;
    using System.Security.Claims;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Reads the assertions of a SAML 2.0 protocol (samlp) response as tokens and makes claims of them.
    /// The assertion consumer checks the response's signatures against the partner's certificates
    /// before this handler reads it, so the signing key here is the certificate the assertion embeds;
    /// the issuer name is the one the assertion states, and the audiences allowed are the federation
    /// configuration's. (No part holds this type; written from its caller, the assertion consumer.)
    /// </summary>
    internal class Saml2PSecurityTokenHandler : Saml2SecurityTokenHandler
    {
        public Saml2PSecurityTokenHandler()
        {
            Configuration = new SecurityTokenHandlerConfiguration
            {
                IssuerNameRegistry = new ReturnRequestedIssuerNameRegistry(),
                IssuerTokenResolver = new EmbeddedCertificateTokenResolver(),
                CertificateValidator = X509CertificateValidator.None,
                AudienceRestriction = FederatedAuthentication.FederationConfiguration.IdentityConfiguration.AudienceRestriction
            };
        }

        public new void DetectReplayedToken(SecurityToken token)
        {
            base.DetectReplayedToken(token);
        }

        public new void ValidateConditions(Saml2Conditions conditions, bool enforceAudienceRestriction)
        {
            base.ValidateConditions(conditions, enforceAudienceRestriction);
        }

        public new ClaimsIdentity CreateClaims(Saml2SecurityToken samlToken)
        {
            return base.CreateClaims(samlToken);
        }

        /// <summary>
        /// Resolves a signing key from the X.509 certificate that a signature's KeyInfo carries.
        /// </summary>
        private sealed class EmbeddedCertificateTokenResolver : SecurityTokenResolver
        {
            protected override bool TryResolveTokenCore(SecurityKeyIdentifier keyIdentifier, out SecurityToken token)
            {
                foreach (SecurityKeyIdentifierClause clause in keyIdentifier)
                {
                    if (TryResolveTokenCore(clause, out token))
                    {
                        return true;
                    }
                }

                token = null;
                return false;
            }

            protected override bool TryResolveTokenCore(SecurityKeyIdentifierClause keyIdentifierClause, out SecurityToken token)
            {
                var rawData = keyIdentifierClause as X509RawDataKeyIdentifierClause;
                token = rawData == null ? null : new X509SecurityToken(new X509Certificate2(rawData.GetX509RawData()));
                return token != null;
            }

            protected override bool TryResolveSecurityKeyCore(SecurityKeyIdentifierClause keyIdentifierClause, out SecurityKey key)
            {
                SecurityToken token;
                key = TryResolveTokenCore(keyIdentifierClause, out token) ? token.SecurityKeys[0] : null;
                return key != null;
            }
        }
    }
}
