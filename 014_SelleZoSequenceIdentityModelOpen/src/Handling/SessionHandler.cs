/*
 * Connects a completed sign-in to the WIF SessionAuthenticationModule. Sign-in wraps the current
 * user in a SessionSecurityToken and has the module authenticate it; sign-out asks the module to
 * sign out. Both throw InvalidOperationException when the module is not loaded.
 */
using System;
using System.IdentityModel.Services;
using System.IdentityModel.Tokens;
using System.Security.Claims;
using System.Web;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling
{
    class SessionHandler : ISessionHandler
    {
        public void SignInSessionAuthenticationModule(HandlingContext context, DateTime? expirationDate)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // With no user or no HttpContext.Current, the call returns without creating a session.
            if (context.HttpContext.User != null && HttpContext.Current != null)
            {
                // A user that is not a ClaimsPrincipal gives a null principal here.
                var principal = context.HttpContext.User as ClaimsPrincipal;

                // Valid from now in UTC; without an explicit expiry, the end is now plus the
                // TokenLifetime of the configured SessionSecurityTokenHandler.
                var sessionToken = new SessionSecurityToken(principal, null, DateTime.UtcNow, expirationDate ?? CalculateSessionNotOnOrAfter());
                EnsureSessionAuthenticationModuleAvailable();
                // The true argument makes the module write the session cookie while
                // authenticating.
                FederatedAuthentication.SessionAuthenticationModule.AuthenticateSessionSecurityToken(sessionToken, true);
            }
        }

        public void SignOutSessionAuthenticationModule()
        {
            EnsureSessionAuthenticationModuleAvailable();
            FederatedAuthentication.SessionAuthenticationModule.SignOut();
        }

        private DateTime CalculateSessionNotOnOrAfter()
        {
            var tokenLifetime = (FederatedAuthentication.FederationConfiguration.IdentityConfiguration.SecurityTokenHandlers[typeof(SessionSecurityToken)] as SessionSecurityTokenHandler).TokenLifetime;

            return DateTime.UtcNow.Add(tokenLifetime);
        }

        private void EnsureSessionAuthenticationModuleAvailable()
        {
            if (FederatedAuthentication.SessionAuthenticationModule == null)
            {
                throw new InvalidOperationException("FederatedAuthentication.SessionAuthenticationModule is null, make sure you have loaded the SessionAuthenticationModule in web.config. ");
            }
        }
    }
}
