using SelleZo.Sequence.Security.Tokens;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// One way of signing in, asked by the <see cref="AuthenticationService"/>: it can make a token
    /// of what the host knows of the caller, and resolve tokens of its kind to a user.
    /// </summary>
    public abstract class AuthenticationProvider
    {
        public abstract bool CanCreateToken();

        public abstract AuthenticationToken CreateToken();

        public abstract bool CanAuthenticate(AuthenticationToken token);

        public abstract IUserInfo Authenticate(AuthenticationToken token);
    }
}
