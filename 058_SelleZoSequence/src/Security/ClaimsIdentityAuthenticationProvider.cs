/*
 * Authentication provider that accepts a user only when the current ClaimsIdentity carries a claim
 * matching a configured mapping. CanCreateToken checks Thread.CurrentPrincipal and CreateToken
 * wraps the identity in a ClaimsIdentityAuthenticationToken. CanAuthenticate and Authenticate then
 * check that token. Each refusal stores the configured access-denied URL in HttpContext.Items,
 * where later request code can read it. Logout ends the federated session and can also queue a
 * sign-out redirect to the issuer.
 */
namespace SelleZo.Sequence.Security
{
    using System;
    using System.Security.Claims;
    using System.Threading;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Security.Tokens;
    using SelleZo.Sequence.Utility;
    using System.IdentityModel.Services;
    using System.Web;

    /// <summary>
    /// Provides authentication and accouting for user identified by <see cref="ClaimsIdentity"/>.
    /// </summary>
    public class ClaimsIdentityAuthenticationProvider
        : IdentityAuthenticationProvider<ClaimsIdentity>, ISessionAuthenticationProvider
    {
        private const string PostAuthenticateRedirectUrlKey = "__sqPostAuthenticateRedirectUrl";
        private const string PostLogoutRedirectUrlKey = "__sqPostLogoutRedirectUrl";
        /// <summary>
        /// These three settings are read once, when the type is first used, so configuration
        /// changes take effect only after the application restarts.
        /// </summary>
        private static bool enabled = ConfigUtil.GetAuthentication().Claims.Enabled;
        private static bool signoutFromSts = ConfigUtil.GetAuthentication().Claims.SignoutFromSts;
        private static string accessDeniedUrl = ConfigUtil.GetAuthentication().Claims.AccessDeniedUrl;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimsIdentityAuthenticationProvider"/> class.
        /// </summary>
        public ClaimsIdentityAuthenticationProvider()
        { }

        public override IUserInfo Authenticate(AuthenticationToken token)
        {
            var result = base.Authenticate(token);
            if (result == null)
            {
                // A null user from the base class counts as a failed sign-in, so the access-denied
                // URL is queued.
                SetPostAuthenticateRedirectUrl(accessDeniedUrl);
            }
            return result;
        }

        /// <summary>
        /// Checks if given token is valid.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>
        /// <c>True</c> if token is valid. Otherwise <c>false</c>.
        /// </returns>
        public override bool CanAuthenticate(AuthenticationToken token)
        {
            // All four checks must pass. A foreign token type, disabled claims authentication, a
            // base refusal or a token with no mapped authentication type each queue the
            // access-denied redirect.
            if (!(token is ClaimsIdentityAuthenticationToken) || !enabled || !base.CanAuthenticate(token) || string.IsNullOrEmpty(token.AuthenticationType))
            {
                SetPostAuthenticateRedirectUrl(accessDeniedUrl);
                return false;
            }
            return true;
        }

        public override bool CanCreateToken()
        {
            if (DiagnosticUtility.Runtime.ShouldTraceInformation)
            {
                Trace.TraceCanCreateTokenStarted(DiagnosticUtility.Runtime);
            }

            // The identity is null when the current principal's identity is not a ClaimsIdentity,
            // and the claims check below is then skipped.
            ClaimsIdentity identity = Thread.CurrentPrincipal.Identity as ClaimsIdentity;

            if (DiagnosticUtility.Runtime.ShouldTraceInformation)
            {
                DiagnosticUtility.Runtime.TraceInformation("Identity being used for authentication {0}", identity);
            }

            // Success needs a claim whose Type and OriginalIssuer both match a configured mapping.
            if (base.CanCreateToken() && identity != null && ClaimsIdentityAuthenticationToken.CanUseClaims(identity.Claims))
            {
                return true;
            }

            // An anonymous or non-claims identity returns false without queuing the access-denied
            // URL.
            if (identity != null && identity.IsAuthenticated) // only if user is authenticaed redirect to access denied page
            {
                SetPostAuthenticateRedirectUrl(accessDeniedUrl);
            }

            return false;
        }

        protected override AuthenticationToken CreateToken(ClaimsIdentity identity)
        {
            return new ClaimsIdentityAuthenticationToken(identity);
        }

        private static void SetPostAuthenticateRedirectUrl(string url)
        {
            // HttpContext.Current is null outside a web request, and the URL is then silently
            // dropped. Items lives only for the current request.
            var context = HttpContext.Current;
            if (context != null)
            {
                context.Items[PostAuthenticateRedirectUrlKey] = url;
            }
        }

        #region ISessionAuthenticationProvider Members

        bool ISessionAuthenticationProvider.CanLogout(AuthenticatedUser user)
        {
            // Returning false here would keep the session layer from calling Logout below.
            return true; // must return true to call ISessionAuthenticationProvider.Logout
        }

        bool ISessionAuthenticationProvider.CanRenew(IAuthenticationTokenInfo token)
        {
            return false;
        }

        void ISessionAuthenticationProvider.Logout(AuthenticatedUser user)
        {
            // The local session is always ended. Signing out at the issuer as well is controlled
            // by the SignoutFromSts setting.
            FederatedAuthentication.SessionAuthenticationModule.SignOut();
            if (signoutFromSts)
            {
			    HttpContext context = HttpContext.Current;
			    var signOut = new SignOutRequestMessage(
			        new Uri(FederatedAuthentication.FederationConfiguration.WsFederationConfiguration.Issuer)
                );
            
			    // The WS-Federation sign-out message names the issuer from federation
			    // configuration, and wtrealm tells it which relying party is leaving.
			    signOut.Parameters.Add("wtrealm", FederatedAuthentication.FederationConfiguration.WsFederationConfiguration.Realm);
			    
                // Only the query string is stored, under its own Items key, for later request code
                // to send the browser to.
                context.Items[PostLogoutRedirectUrlKey] = signOut.WriteQueryString();
            }
        }

        IAuthenticationTokenInfo ISessionAuthenticationProvider.Renew(IAuthenticationTokenInfo token)
        {
            return null;
        }

        #endregion
    }
}
