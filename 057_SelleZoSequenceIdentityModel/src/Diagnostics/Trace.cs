/*
 * Extension methods that write SAML workflow events to a WorkflowEngineTrace: decryption,
 * signature checks, command success, results and failures, cookie deletion, session tokens and
 * assertions. Most messages are built only after DiagnosticUtility.Host reports the matching
 * information or error level as enabled, so formatting costs nothing when tracing is off. Each
 * method is called as an extension on the host trace, as SamlAuthenticationModule does for command
 * success.
 */
namespace SelleZo.Sequence.IdentityModel.Diagnostics
{
    using System;
    using System.IdentityModel.Tokens;
    using System.Security.Cryptography.X509Certificates;
    using SelleZo.Sequence.IdentityModel.Commands;
    using global::ComponentSpace.SAML2.Assertions;
    using AudienceRestriction = global::ComponentSpace.SAML2.Assertions.AudienceRestriction;
    using SelleZo.Sequence.Diagnostics;
    using System.Text;
    using System.Security.Claims;
    using System.Linq;

    internal static class Trace
    {
        internal static void TraceDecryption(this WorkflowEngineTrace trace, X509Certificate2 certificate) 
        {
            if (DiagnosticUtility.Host.ShouldTraceInformation)
            {
                // ToString(true) gives the verbose certificate text, including subject, issuer and
                // thumbprint.
                trace.TraceInformation(String.Format("Decrypting assertion. Certificate: {0}", certificate.ToString(true)));
            }
        }

        internal static void TraceSignature(this WorkflowEngineTrace trace)
        {
            if (DiagnosticUtility.Host.ShouldTraceInformation)
            {
                trace.TraceInformation("Verifying assertion signature");
            }
        }

        internal static void TraceCommandSuccess(this WorkflowEngineTrace trace, string commandName)
        {
            if (DiagnosticUtility.Host.ShouldTraceInformation)
            {
                trace.TraceInformation($"Command {commandName} run successfully");
            }
        }

        internal static void TraceCommandResult(this WorkflowEngineTrace trace, CommandResult result)
        {
            if (DiagnosticUtility.Host.ShouldTraceInformation)
            {
                // The null-conditionals stop a result with no principal or identity from throwing;
                // the name then prints empty.
                trace.TraceInformation($"CommandResult: Status Code {result.HttpStatusCode}, Location {result.Location}, Principal {result.Principal?.Identity?.Name}, Content {result.Content}, TerminateLocalSession: {result.TerminateLocalSession}\n");
            }
        }

        internal static void TraceDeleteSessionCookie(this WorkflowEngineTrace trace)
        {
            if (DiagnosticUtility.Host.ShouldTraceInformation)
            {
                trace.TraceInformation("Deleting session cookie.\n");
            }
        }

        internal static void TraceSessionSecurityToken(this WorkflowEngineTrace trace, SessionSecurityToken token)
        {
            if (DiagnosticUtility.Host.ShouldTraceInformation)
            {
                // All claims and then all identities go into one buffer, one line each, so the
                // whole token shows up as a single trace entry.
                StringBuilder claims = new StringBuilder();

                foreach (var claim in token.ClaimsPrincipal.Claims)
                {
                    claims.AppendFormat("Claim information: Issuer{0}, OriginalIssuer {1}, Subject {2}, Value {3}\n", claim.Issuer, claim.OriginalIssuer, claim.Subject, claim.Value);
                }

                foreach (var identity in token.ClaimsPrincipal.Identities)
                {
                    claims.AppendFormat("Identities information: AuthenticationType {0}, IsAuthenticated {1}, Name {2}\n", identity.AuthenticationType, identity.IsAuthenticated, identity.Name);
                }

                trace.TraceInformation(claims.ToString());
            }
        }

        internal static void TraceAssertion(this WorkflowEngineTrace trace, SAMLAssertion assertion)
        {
            if (DiagnosticUtility.Host.ShouldTraceInformation)
            {
                // An assertion may lack a subject, issuer or conditions, so each is read with
                // null-conditionals and prints empty when missing.
                trace.TraceInformation($"Assertion Information: Subject {assertion.Subject?.NameID?.NameIdentifier}, Issuer {assertion.Issuer?.NameIdentifier}, Not Before {assertion.Conditions?.NotBefore}, Not On Or After {assertion.Conditions?.NotOnOrAfter}\n");
            }

            StringBuilder conditions = new StringBuilder();

            // A missing Conditions element gives an empty loop; only AudienceRestriction
            // conditions add a line, listing their audience URIs separated by commas.
            foreach (var condition in assertion.Conditions?.ConditionsList ?? Enumerable.Empty<Condition>())
            {
                AudienceRestriction audience = condition as AudienceRestriction;
                if (audience != null)
                {
                    conditions.AppendFormat("AudienceRestriction information: {0}\n", string.Join(", ", audience.Audiences.Select(a => a.URI).ToArray()));
                }
            }

            trace.TraceInformation(conditions.ToString());
        }

        internal static void TraceCommandFailure(this WorkflowEngineTrace trace, string commandName, Exception ex)
        {
            // Only the exception message is written, not its type or stack trace.
            if (DiagnosticUtility.Host.ShouldTraceError)
            {
                trace.TraceInformation($"Command {commandName} run failed with error: {ex.Message}");
            }
        }
    }
}
