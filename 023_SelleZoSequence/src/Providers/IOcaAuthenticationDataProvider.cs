using SelleZo.Sequence.Security.Tokens;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Providers
{
    /// <summary>
    /// Storage of one-click action tokens and the user a token signs in.
    /// </summary>
    internal interface IOcaAuthenticationDataProvider : IDataProvider
    {
        bool TryCreateAuthenticationToken(string tokenString, out OcaAuthenticationToken token);

        void AddAuthenticationToken(OcaAuthenticationToken token);

        void RemoveAuthenticationToken(OcaAuthenticationToken token);

        IUserInfo Authenticate(OcaAuthenticationToken token);
    }
}
