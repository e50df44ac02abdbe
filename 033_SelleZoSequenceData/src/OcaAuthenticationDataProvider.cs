/*
 * Narrows the general authentication provider contract to one token type. The sealed Authenticate
 * override casts the incoming token and forwards it to the typed Authenticate. The explicit
 * interface members forward to internal abstract methods, so subclasses implement only those
 * methods, and calls arriving through either interface reach the same overrides.
 */
namespace SelleZo.Sequence.Data
{
    using SelleZo.Sequence.Providers;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Security.Tokens;

    internal abstract class OcaAuthenticationDataProvider : AuthenticationDataProviderBase, IOcaAuthenticationDataProvider
    {
        #region IAuthenticationDataProvider Members

        public sealed override SelleZo.Sequence.IUserInfo Authenticate(AuthenticationToken token)
        {
            // This is a hard cast, so a token of any other type throws InvalidCastException
            // instead of failing authentication quietly; a null token passes the cast unchanged.
            return this.Authenticate((OcaAuthenticationToken)token);
        }

        #endregion

        #region IOcaAuthenticationDataProvider Members

        bool IOcaAuthenticationDataProvider.TryCreateAuthenticationToken(string tokenString, out OcaAuthenticationToken token)
        {
            return this.TryCreateAuthenticationToken(tokenString, out token);
        }

        void IOcaAuthenticationDataProvider.AddAuthenticationToken(OcaAuthenticationToken token)
        {
            this.AddAuthenticationToken(token);
        }

        void IOcaAuthenticationDataProvider.RemoveAuthenticationToken(OcaAuthenticationToken token)
        {
            this.RemoveAuthenticationToken(token);
        }

        SelleZo.Sequence.IUserInfo IOcaAuthenticationDataProvider.Authenticate(OcaAuthenticationToken token)
        {
            return this.Authenticate(token);
        }

        #endregion

        /// <summary>
        /// Subclasses supply these four operations; the explicit interface implementations above
        /// are the only public route to them.
        /// </summary>
        abstract internal bool TryCreateAuthenticationToken(string tokenString, out OcaAuthenticationToken token);

        abstract internal void AddAuthenticationToken(OcaAuthenticationToken token);

        abstract internal void RemoveAuthenticationToken(OcaAuthenticationToken token);

        abstract internal SelleZo.Sequence.IUserInfo Authenticate(OcaAuthenticationToken token);
    }
}
