namespace SelleZo.Sequence.IdentityModel.Commands
{
    using System;
    using System.IdentityModel.Services;
    using System.IdentityModel.Tokens;
    using System.Web;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.IdentityModel.Diagnostics;

    /// <summary>
    /// Carries out a command's result: the local session it starts or ends, and the response it
    /// describes, for the SAML module.
    /// </summary>
    internal static class CommandResultExtensions
    {
        /// <summary>
        /// A result with a principal signs it in to the session authentication module (a session token
        /// cookie, ending at <see cref="CommandResult.SessionNotOnOrAfter"/> when given); a result that
        /// terminates the local session deletes that cookie.
        /// </summary>
        internal static void SignInOrOutSessionAuthenticationModule(this CommandResult commandResult)
        {
            // The session module's work sits in methods of its own, so that a result that does neither
            // needs none of it (Mono has no System.IdentityModel.Services).
            if (commandResult.Principal != null)
            {
                SignIn(commandResult);
            }
            else if (commandResult.TerminateLocalSession)
            {
                SignOut();
            }
        }

        private static void SignIn(CommandResult commandResult)
        {
            var sessionToken = commandResult.SessionNotOnOrAfter.HasValue
                ? new SessionSecurityToken(commandResult.Principal, null, DateTime.UtcNow, commandResult.SessionNotOnOrAfter.Value)
                : new SessionSecurityToken(commandResult.Principal);

            DiagnosticUtility.Host.TraceSessionSecurityToken(sessionToken);
            SessionAuthenticationModule().AuthenticateSessionSecurityToken(sessionToken, true);
        }

        private static void SignOut()
        {
            DiagnosticUtility.Host.TraceDeleteSessionCookie();
            SessionAuthenticationModule().DeleteSessionTokenCookie();
        }

        /// <summary>
        /// Writes the result to the response (status, cacheability, redirect location or content) and
        /// ends the request, so nothing else in the pipeline answers the module's path.
        /// </summary>
        internal static void Apply(this CommandResult commandResult, HttpResponseBase response)
        {
            if (commandResult.Cacheability != Cacheability.NotSpecified)
            {
                // The two enumerations share their values.
                response.Cache.SetCacheability((HttpCacheability)commandResult.Cacheability);
            }

            response.StatusCode = (int)commandResult.HttpStatusCode;

            if (commandResult.Location != null)
            {
                response.RedirectLocation = commandResult.Location.OriginalString;
            }

            if (!string.IsNullOrEmpty(commandResult.ContentType))
            {
                response.ContentType = commandResult.ContentType;
            }

            if (commandResult.Content != null)
            {
                response.Write(commandResult.Content);
            }

            response.End();
        }

        private static SessionAuthenticationModule SessionAuthenticationModule()
        {
            if (FederatedAuthentication.SessionAuthenticationModule == null)
            {
                throw new InvalidOperationException("FederatedAuthentication.SessionAuthenticationModule is null, make sure you have loaded the SessionAuthenticationModule in web.config.");
            }

            return FederatedAuthentication.SessionAuthenticationModule;
        }
    }
}
