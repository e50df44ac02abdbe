using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.Tokens;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Signs users in through the authentication providers named in the service's "providers"
    /// parameter (type names separated by ';', asked in that order); tokens no provider takes go to
    /// the engine's authentication data provider, and a <see cref="UserAuthenticationToken"/> to
    /// the user directory. Each sign-in opens a session of "sessionTimeout" (default 20 minutes).
    /// </summary>
    public class AuthenticationService : WorkflowEngineService, IAuthenticationService, ISessionAuthenticationService
    {
        private readonly List<AuthenticationProvider> providers = new List<AuthenticationProvider>();
        private TimeSpan sessionTimeout = TimeSpan.FromMinutes(20);

        protected internal override void Initialize(NameValueCollection config)
        {
            var names = config != null ? config["providers"] : null;
            if (!string.IsNullOrEmpty(names))
            {
                foreach (var name in names.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    providers.Add((AuthenticationProvider)Activator.CreateInstance(Type.GetType(name.Trim(), true)));
            }

            var timeout = config != null ? config["sessionTimeout"] : null;
            if (!string.IsNullOrEmpty(timeout))
                sessionTimeout = TimeSpan.Parse(timeout);
        }

        /// <summary>
        /// Signs in the caller as known to the first provider able to make a token.
        /// </summary>
        public AuthenticatedUser Authenticate()
        {
            foreach (var provider in providers)
            {
                if (provider.CanCreateToken())
                    return Authenticate(provider.CreateToken());
            }
            return null;
        }

        public AuthenticatedUser Authenticate(AuthenticationToken token)
        {
            var user = token != null ? FindUser(token) : null;
            if (user == null)
                return null;

            var now = DateTime.UtcNow;
            var session = new SessionAuthenticationTokenData
            {
                Id = Guid.NewGuid().ToString("N"),
                AuthenticationType = token.AuthenticationType,
                ValidFrom = now,
                ValidTo = now + sessionTimeout,
                UserId = user.UserId,
                OriginalUserId = user.UserId,
                IsActive = true,
            };
            return new AuthenticatedUser(user, null, session);
        }

        /// <summary>
        /// Ends the current user's session and signs them out of the providers that take part in
        /// sessions.
        /// </summary>
        public void Logout()
        {
            var user = SecurityManager.CurrentAuthenticatedUser;
            if (user == null)
                return;

            foreach (var provider in providers)
            {
                var sessionProvider = provider as ISessionAuthenticationProvider;
                if (sessionProvider != null && sessionProvider.CanLogout(user))
                    sessionProvider.Logout(user);
            }

            var session = user.TokenInfo as SessionAuthenticationTokenData;
            if (session != null)
            {
                session.IsActive = false;
                session.LogoutDate = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Starts the current user's session time anew.
        /// </summary>
        public void Renew()
        {
            var user = SecurityManager.CurrentAuthenticatedUser;
            var session = user != null ? user.TokenInfo as SessionAuthenticationTokenData : null;
            if (session != null && session.IsActive)
                session.ValidTo = DateTime.UtcNow + sessionTimeout;
        }

        private IUserInfo FindUser(AuthenticationToken token)
        {
            var byId = token as UserAuthenticationToken;
            if (byId != null)
                return GetService<IObsService>().GetUserByUserId(byId.UserId);

            foreach (var provider in providers)
            {
                if (provider.CanAuthenticate(token))
                    return provider.Authenticate(token);
            }

            var data = Engine.GetDataProviderWithCheck<IAuthenticationDataProvider>();
            if (token is UsernameAuthenticationToken)
                return data.Authenticate((UsernameAuthenticationToken)token);
            if (token is IdentityAuthenticationToken)
                return data.Authenticate((IdentityAuthenticationToken)token);
            if (token is SessionAuthenticationToken)
                return data.Authenticate((SessionAuthenticationToken)token);
            return null;
        }
    }
}
