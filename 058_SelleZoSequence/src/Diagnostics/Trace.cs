/*
 * Extension helpers on WorkflowEngineTrace that write information-level messages for the
 * claims-based sign-in path, mainly dumps of the claims on an identity and of the configured claim
 * mappings. Callers in the shown code check ShouldTraceInformation before calling, so the
 * StringBuilder work is skipped when information tracing is off.
 */
namespace SelleZo.Sequence.Diagnostics
{
    using System.Collections.Generic;
    using System.Security.Claims;
    using System.Text;
	using SelleZo.Sequence.Security.Tokens;

    /// <summary>
    /// Provides access to tracing operation in identity authentication provider.
    /// </summary>
    static class Trace
    {
        internal static void TraceClaims(this WorkflowEngineTrace trace, IEnumerable<Claim> claims)
        {
            // One header line, then one line per claim; an empty claims sequence still produces
            // the header.
            StringBuilder infoMessage = new StringBuilder();
            infoMessage.AppendLine("Provided claims for current ClaimsIdentity");
            foreach (Claim claim in claims)
            {
                // Each line ends with an explicit "\n" rather than AppendLine, so the line ending
                // does not follow the platform default.
                infoMessage.AppendFormat("Claim information: Type {0}, Value {1}, Issuer {2}, OriginalIssuer {3}\n", claim.Type, claim.Value, claim.Issuer, claim.OriginalIssuer);
            }
            trace.TraceInformation(infoMessage.ToString());
        }

        internal static void TraceRedirectingToAccessDeniedPage(this WorkflowEngineTrace trace)
        {
            trace.TraceInformation("WSFederationAuthenticationPolicy redirect to Access Denied page");
        }

        internal static void TraceClaimMappingToUse(this WorkflowEngineTrace trace, IList<ClaimsIdentityAuthenticationToken.ClaimsMapping> mapping)
        {
            StringBuilder infoMessage = new StringBuilder();
            infoMessage.AppendLine("Configured mapping for current application");
            foreach (var item in mapping)
            {
                // Only the three match fields are written, one line per mapping, in the order the
                // list holds them.
                infoMessage.AppendFormat("ClaimType: {0}, OriginalIssuer: {1}, AuthenticationType: {2}\n", item.Type, item.OriginalIssuer, item.AuthenticationType);
            }
            trace.TraceInformation(infoMessage.ToString());
        }

        internal static void TraceCanUseClaimsStarted(this WorkflowEngineTrace trace, IEnumerable<Claim> claims)
        {
            trace.TraceInformation("Starting CanUseClaims");
            // The start message is written first, then the full claim list, so the two always
            // appear together and in that order.
            TraceClaims(trace, claims);
        }

        internal static void TraceCanUseClaimsEnded(this WorkflowEngineTrace trace, bool canUseClaims)
        {
            trace.TraceInformation("CanUseClaims Ended with {0}", canUseClaims);
        }

        internal static void TraceCanCreateTokenStarted(this WorkflowEngineTrace trace)
        {
            trace.TraceInformation(Rs.TraceStartCanCreateToken);
        }

        internal static void TraceCreatingClaimsIdentityAuthenticationToken(this WorkflowEngineTrace trace, string name, string authenticationType)
        {
            // The array is passed as the format arguments, filling {0} with the name and {1} with
            // the authentication type.
            trace.TraceInformation("Creating token for {0} with {1} authentication type", new[] { name, authenticationType });
        }

    }
}
