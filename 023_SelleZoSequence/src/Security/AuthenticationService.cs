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
    /// the user directory. Each sign-in opens a session of "sessionTimeout" (default 20 minutes),
    /// kept through the session data provider of the engine's persistence section, if it lists
    /// one, under the application's folder as the application id; a
    /// <see cref="SessionAuthenticationToken"/> signs in again with a kept session that is still
    /// active and valid.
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
            var now = DateTime.UtcNow;
            var sessions = Sessions;
            SessionAuthenticationTokenData kept = null;
            if (token is SessionAuthenticationToken)
            {
                kept = sessions != null ? sessions.GetAuthenticationToken(((SessionAuthenticationToken)token).Id, ApplicationId) : null;
                if (kept == null || !kept.IsActive || kept.ValidTo <= now)
                    return null;
                token = new SessionAuthenticationToken(kept);
            }

            var user = token != null ? FindUser(token) : null;
            if (user == null)
                return null;

            // A kept session signs in as the user who signed in, acting for the user it names.
            if (kept != null)
                return new AuthenticatedUser(kept.UserId == user.UserId ? user : GetService<IObsService>().GetUserByUserId(kept.UserId), user, kept);

            var session = new SessionAuthenticationTokenData
            {
                Id = Guid.NewGuid().ToString("N"),
                ApplicationId = ApplicationId,
                AuthenticationType = token.AuthenticationType,
                ValidFrom = now,
                ValidTo = now + sessionTimeout,
                UserId = user.UserId,
                OriginalUserId = user.UserId,
                IsActive = true,
            };
            if (sessions != null)
                sessions.AddAuthenticationToken(session);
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
            var sessions = Sessions;
            if (session != null)
            {
                session.IsActive = false;
                session.LogoutDate = DateTime.UtcNow;
                if (sessions != null)
                    sessions.RemoveAuthenticationToken(session.Id, session.ApplicationId);
            }
        }

        /// <summary>
        /// Starts the current user's session time anew.
        /// </summary>
        public void Renew()
        {
            var user = SecurityManager.CurrentAuthenticatedUser;
            var session = user != null ? user.TokenInfo as SessionAuthenticationTokenData : null;
            if (session == null || !session.IsActive)
                return;

            session.ValidTo = DateTime.UtcNow + sessionTimeout;
            var sessions = Sessions;
            var renewed = sessions != null ? sessions.RenewAuthenticationToken(session.Id, session.ApplicationId, session.ValidTo) : null;
            if (renewed != null)
                session.ValidTo = renewed.ValidTo;
        }

        /// <summary>
        /// The store of sessions: the session data provider of the persistence section; null when
        /// the engine has no persistence section or the section lists none.
        /// </summary>
        private ISessionAuthenticationDataProvider Sessions
        {
            get
            {
                var persistence = GetService<IWorkflowPersistenceService>();
                return persistence != null ? persistence.GetProvider<ISessionAuthenticationDataProvider>() : null;
            }
        }

        /// <summary>
        /// Sessions are kept per application: the folder the application runs from.
        /// </summary>
        private static string ApplicationId
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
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
