/*
 * Authenticates users by token type and stores session tokens. The public Authenticate override
 * tests the incoming token against three concrete token types and calls the matching internal
 * abstract overload. The explicit IAuthenticationDataProvider members reach those overloads
 * directly, without the type tests. The ISessionAuthenticationDataProvider members forward to the
 * session-token methods, whose internal names differ slightly. Configuration and the shared
 * DataProvider come from AuthenticationDataProviderBase.
 */
using System;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Tokens;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Data.Utility;
using SelleZo.Sequence.Globalization;
using System.Data.Common;

namespace SelleZo.Sequence.Data
{
    abstract class AuthenticationDataProvider : AuthenticationDataProviderBase, IAuthenticationDataProvider, ISessionAuthenticationDataProvider
    {
        internal abstract IUserInfo Authenticate(IdentityAuthenticationToken token);
        internal abstract IUserInfo Authenticate(UsernameAuthenticationToken token);
        internal abstract IUserInfo Authenticate(SessionAuthenticationToken token);
        internal abstract SessionAuthenticationTokenData GetSessionAuthenticationToken(string id, string appId);
        internal abstract SessionAuthenticationTokenData RenewAuthenticationToken(string id, string appId, DateTime validTo);
        internal abstract void AddSessionAuthenticationToken(SessionAuthenticationTokenData token);
        internal abstract void UpdateSessionAuthenticationToken(SessionAuthenticationTokenData token);
        internal abstract void RemoveSessionAuthenticationToken(string id, string appId);

        /// <summary>
        /// Sealed, so subclasses cannot change the dispatch. A token of any other type, or a null
        /// token, fails every test and yields null instead of throwing. If one token type derived
        /// from another, the first matching test would win.
        /// </summary>
        public sealed override IUserInfo Authenticate(AuthenticationToken token)
        {
            if (token is IdentityAuthenticationToken)
            {
                // The cast makes the call bind to the internal overload; without it, the call
                // would bind to this method again and recurse without end.
                return Authenticate((IdentityAuthenticationToken)token);
            }
            else if (token is UsernameAuthenticationToken)
            {
                return Authenticate((UsernameAuthenticationToken)token);
            }
            else if (token is SessionAuthenticationToken)
            {
                return Authenticate((SessionAuthenticationToken)token);
            }

            return null;
        }

        /// <summary>
        /// The token here already has its concrete type, so the call goes straight to its overload.
        /// </summary>
        IUserInfo IAuthenticationDataProvider.Authenticate(UsernameAuthenticationToken token)
        {
            return Authenticate(token);
        }

        IUserInfo IAuthenticationDataProvider.Authenticate(IdentityAuthenticationToken token)
        {
            return Authenticate(token);
        }

        IUserInfo IAuthenticationDataProvider.Authenticate(SessionAuthenticationToken token)
        {
            return Authenticate(token);
        }

        /// <summary>
        /// The interface's Get, Add, Update and Remove map one-to-one onto the internal methods
        /// with "Session" in their names; Renew keeps the same name.
        /// </summary>
        SessionAuthenticationTokenData ISessionAuthenticationDataProvider.GetAuthenticationToken(string id, string appId)
        {
            return GetSessionAuthenticationToken(id, appId);
        }

        SessionAuthenticationTokenData ISessionAuthenticationDataProvider.RenewAuthenticationToken(string id, string appId, DateTime validTo)
        {
            return RenewAuthenticationToken(id, appId, validTo);
        }

        void ISessionAuthenticationDataProvider.AddAuthenticationToken(SessionAuthenticationTokenData token)
        {
            AddSessionAuthenticationToken(token);
        }

        void ISessionAuthenticationDataProvider.UpdateAuthenticationToken(SessionAuthenticationTokenData token)
        {
            UpdateSessionAuthenticationToken(token);
        }

        void ISessionAuthenticationDataProvider.RemoveAuthenticationToken(string id, string appId)
        {
            RemoveSessionAuthenticationToken(id, appId);
        }
    }
}
