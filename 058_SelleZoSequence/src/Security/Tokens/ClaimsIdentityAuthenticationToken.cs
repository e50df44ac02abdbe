/*
 * Authentication token built from a ClaimsIdentity, whose name and authentication type come from
 * configured claim mappings. The mapping list is loaded from configuration once per type.
 * CanUseClaims tells the provider whether any claim matches a mapping, and the constructor takes
 * the values from the first match.
 */
namespace SelleZo.Sequence.Security.Tokens
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Security.Claims;
    using SelleZo.Sequence.Canonicalization;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Utility;


    /// <summary>
    /// Identified user by <see cref="ClaimsIdentity"/>.
    /// </summary>
    internal sealed class ClaimsIdentityAuthenticationToken : IdentityAuthenticationToken
    {
        private string authenticationType;
        private string name;

        internal ClaimsIdentityAuthenticationToken(ClaimsIdentity identity) : base(identity)
        {
            // The join pairs mappings with claims when Type and OriginalIssuer both match. Results
            // keep the mapping list's order, so the first configured mapping that matches wins.
            // Example: mapping (upn, IssuerA, Windows) and claim (upn, IssuerA, value "user1")
            // give Name "user1" and AuthenticationType "Windows".
            var domainClaim = mapping.Join(identity.Claims,
                                            im => new { im.Type, im.OriginalIssuer }, m => new { m.Type, m.OriginalIssuer },
                                            (im, m) => new { Value = m.Value, AuthenticationType = im.AuthenticationType }
                                           )
                                     .FirstOrDefault();
            // When nothing matches, both fields stay null. The provider's CanAuthenticate then
            // rejects the token because its AuthenticationType is empty.
            if (domainClaim != null)
            {
                authenticationType = domainClaim.AuthenticationType;
                name = domainClaim.Value;
            }

            if (DiagnosticUtility.Runtime.ShouldTraceInformation)
            {
                // The trace logs the identity's own Name, which may differ from the mapped claim
                // value stored in name.
                Trace.TraceCreatingClaimsIdentityAuthenticationToken(DiagnosticUtility.Runtime, identity.Name,
                                                                     authenticationType);
            }
        }

        public override string AuthenticationType
        {
            get
            {
                return authenticationType;
            }
        }

        public override string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// The mapping list is built once, from configuration, when the type is first used, and is
        /// shared by CanUseClaims and every constructor call.
        /// </summary>
        private static readonly IList<ClaimsMapping> mapping = InitializeMapping();

        internal static bool CanUseClaims(IEnumerable<Claim> claims)
        {
            if (DiagnosticUtility.Runtime.ShouldTraceInformation)
            {
                Trace.TraceClaimMappingToUse(DiagnosticUtility.Runtime, mapping);
                Trace.TraceCanUseClaimsStarted(DiagnosticUtility.Runtime, claims);
            }
            bool canUseClaims = false;
            // Each mapping is compared with each claim until the first pair matches on both
            // OriginalIssuer and Type. These are the same criteria as the constructor's join, so a
            // true result means the constructor will find values. No mappings or no claims give
            // false.
            foreach (ClaimsMapping im in mapping)
            {
                foreach (Claim m in claims)
                {
                    if (im.OriginalIssuer.Equals(m.OriginalIssuer) && im.Type.Equals(m.Type))
                    {
                        canUseClaims = true;
                        break;
                    }
                }
                if (canUseClaims)
                    break;
            }
            if (DiagnosticUtility.Runtime.ShouldTraceInformation)
            {
                Trace.TraceCanUseClaimsEnded(DiagnosticUtility.Runtime, canUseClaims);
            }
            return canUseClaims;
        }

        private static IList<ClaimsMapping> InitializeMapping()
        {
            IList<ClaimsMapping> result = new List<ClaimsMapping>();
            // Mappings keep configuration order, and that order decides which claim the
            // constructor uses when several match.
            foreach (SelleZo.Sequence.Security.Configuration.ClaimConfigurationElement item in
                    ConfigUtil.GetAuthentication().Claims.IdentityClaims)
            {
                var claim = new ClaimsMapping(item.ClaimType, item.OriginalIssuer, item.AuthenticationType);
                result.Add(claim);
            }
            return result;
        }

        #region Nested Types

        /// <summary>
        /// One configured rule: a claim with this Type and OriginalIssuer yields a user under this
        /// AuthenticationType.
        /// </summary>
        internal class ClaimsMapping
        {
            public string Type { get; set; }
            public string OriginalIssuer { get; set; }
            public string AuthenticationType { get; set; }

            public ClaimsMapping(string claimType, string issuer, string authenticationType)
            {
                Type = claimType;
                OriginalIssuer = issuer;
                AuthenticationType = authenticationType;
            }
        }
        #endregion
    }
}
