using System;
using System.Security.Cryptography;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Security.Tokens;

namespace SelleZo.Sequence.Runtime.Security
{
    /// <summary>
    /// Issues one-click action tokens: a random token string stored with the end point, the action
    /// (the exact query string it is good for), the user and the expiry, through the engine's OCA
    /// authentication data provider, which later redeems it. The background runtime service
    /// (part 084) puts these tokens in the one-click links of the messages it sends.
    /// </summary>
    public static class OcaAuthenticationTokenGenerator
    {
        public static string GenerateTokenString(IWorkflowEngine engine, string endPoint, string action, int userId, DateTime validTo)
        {
            byte[] bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            string tokenString = Convert.ToBase64String(bytes);
            var token = new OcaAuthenticationToken(validTo, tokenString, endPoint, action, userId, true);
            engine.GetDataProviderWithCheck<IOcaAuthenticationDataProvider>().AddAuthenticationToken(token);

            return tokenString;
        }
    }
}
