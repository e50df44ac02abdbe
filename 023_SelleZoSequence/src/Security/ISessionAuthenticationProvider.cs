using SelleZo.Sequence.Security.Tokens;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// An authentication provider that takes part in signing out and renewing sessions.
    /// </summary>
    public interface ISessionAuthenticationProvider
    {
        bool CanLogout(AuthenticatedUser user);

        void Logout(AuthenticatedUser user);

        bool CanRenew(IAuthenticationTokenInfo token);

        IAuthenticationTokenInfo Renew(IAuthenticationTokenInfo token);
    }
}
