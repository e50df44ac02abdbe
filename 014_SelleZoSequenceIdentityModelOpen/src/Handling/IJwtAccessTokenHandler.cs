/*
 * Declares access-token validation against TokenValidationParameters, selected by flow type. The
 * ID token's at_hash claim and header algorithm are passed in as inputs, and the validated token
 * comes back through an out parameter.
 */
using Microsoft.IdentityModel.Tokens;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages;
using System.Security.Claims;
using System.Security.Cryptography;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling
{
    internal interface IJwtAccessTokenHandler
    {
        ClaimsPrincipal ValidateAccessToken(string token, TokenValidationParameters validationParameters, eOpenIdAccessTokenValidation validationType, string atHashClaim, string idTokenHeaderAlgorithm, out SecurityToken validatedToken);
    }
}
