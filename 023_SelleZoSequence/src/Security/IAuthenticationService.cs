using SelleZo.Sequence.Security.Tokens;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Signs users in: the user the host already identified, or the one a token names.
    /// Null when nobody could be signed in.
    /// </summary>
    public interface IAuthenticationService
    {
        AuthenticatedUser Authenticate();

        AuthenticatedUser Authenticate(AuthenticationToken token);
    }
}
