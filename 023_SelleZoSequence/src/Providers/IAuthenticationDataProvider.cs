/*
 * Declares user authentication against the store, with one overload per token kind (username,
 * identity and session), each yielding user information.
 */
using SelleZo.Sequence.Security.Tokens;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Providers
{
    internal interface IAuthenticationDataProvider : IDataProvider
    {
        IUserInfo Authenticate(UsernameAuthenticationToken token);

        IUserInfo Authenticate(IdentityAuthenticationToken token);

        IUserInfo Authenticate(SessionAuthenticationToken token);
    }
}
