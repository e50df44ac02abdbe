namespace SelleZo.Sequence.IdentityModel.Saml2
{
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Services;
    using System.IdentityModel.Tokens;
    using System.Security.Claims;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml;

    /// <summary>
    /// Reads the assertions of a SAML 2.0 protocol (samlp) response as tokens and makes claims of them,
    /// through the framework's SAML 2.0 token handler. The assertion consumer checks the response's
    /// signatures against the partner's certificates before this handler reads it, so the signing key
    /// here is the certificate the assertion embeds; the issuer name is the one the assertion states,
    /// and the audiences allowed are the federation configuration's. The framework's handler is reached
    /// only when this one is first used, so a runtime without it (Mono) fails at that point and not
    /// before. The assertion consumer uses it.
    /// </summary>
    internal class Saml2PSecurityTokenHandler
    {
        // Held as an object, so that loading this class does not load the framework's handler.
        private object handler;

        private Handler Inner
        {
            get { return (Handler)(handler ?? (handler = new Handler())); }
        }

        public SamlSecurityTokenRequirement SamlSecurityTokenRequirement
        {
            get { return Inner.SamlSecurityTokenRequirement; }
        }

        public bool CanReadToken(XmlReader reader)
        {
            return Inner.CanReadToken(reader);
        }

        public SecurityToken ReadToken(XmlReader reader)
        {
            return Inner.ReadToken(reader);
        }

        public void DetectReplayedToken(SecurityToken token)
        {
            Inner.DetectReplayedTokenOf(token);
        }

        public void ValidateConditions(Saml2Conditions conditions, bool enforceAudienceRestriction)
        {
            Inner.ValidateConditionsOf(conditions, enforceAudienceRestriction);
        }

        public ClaimsIdentity CreateClaims(Saml2SecurityToken samlToken)
        {
            return Inner.CreateClaimsOf(samlToken);
        }

        private sealed class Handler : Saml2SecurityTokenHandler
        {
            public Handler()
            {
                Configuration = new SecurityTokenHandlerConfiguration
                {
                    IssuerNameRegistry = new ReturnRequestedIssuerNameRegistry(),
                    IssuerTokenResolver = new EmbeddedCertificateTokenResolver(),
                    CertificateValidator = X509CertificateValidator.None,
                    AudienceRestriction = FederatedAuthentication.FederationConfiguration.IdentityConfiguration.AudienceRestriction
                };
            }

            public void DetectReplayedTokenOf(SecurityToken token)
            {
                DetectReplayedToken(token);
            }

            public void ValidateConditionsOf(Saml2Conditions conditions, bool enforceAudienceRestriction)
            {
                ValidateConditions(conditions, enforceAudienceRestriction);
            }

            public ClaimsIdentity CreateClaimsOf(Saml2SecurityToken samlToken)
            {
                return CreateClaims(samlToken);
            }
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
