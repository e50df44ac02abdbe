/*
 * Declares storage of session authentication tokens, each identified by a token id together with
 * an application id. Renewal takes the new expiry and returns the updated token data.
 */
using System;

using SelleZo.Sequence.Security.Tokens;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Providers
{
    internal interface ISessionAuthenticationDataProvider : IDataProvider
    {
        SessionAuthenticationTokenData GetAuthenticationToken(string id, string appId);

        SessionAuthenticationTokenData RenewAuthenticationToken(string id, string appId, DateTime validTo);

        void AddAuthenticationToken(SessionAuthenticationTokenData token);

        void UpdateAuthenticationToken(SessionAuthenticationTokenData token);

        void RemoveAuthenticationToken(string id, string appId);
    }
}
