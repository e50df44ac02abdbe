/*
 * Validates an access token in JWT form and turns its claims into a ClaimsPrincipal. The token
 * must be present, no longer than MaximumTokenSizeInBytes and split into three or five
 * dot-separated segments; it is then parsed with ReadJwtToken. When the flow is implicit or an
 * at_hash value is given, the token is also checked against that value. The principal's identity
 * is built by the base handler from the token's own issuer and the validation parameters.
 */
using Microsoft.IdentityModel.Logging;
using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling
{
    public class JwtAccessTokenHandler : JwtSecurityTokenHandler, IJwtAccessTokenHandler
    {
        public ClaimsPrincipal ValidateAccessToken(string token, TokenValidationParameters validationParameters,
            eOpenIdAccessTokenValidation validationType, string atHashClaim, string idTokenHeaderAlgorithm,
            out SecurityToken validatedToken)
        {
            if (string.IsNullOrWhiteSpace(token))
            {
                throw LogHelper.LogArgumentNullException(nameof(token));
            }

            if (validationParameters == null)
            {
                throw LogHelper.LogArgumentNullException(nameof(validationParameters));
            }

            // The limit is compared with the character count of the string.
            if (token.Length > this.MaximumTokenSizeInBytes)
            {
                throw LogHelper.LogExceptionMessage(
                    new ArgumentException(
                        string.Format("token too long - it is {0} and maximum is {1}",
                            token.Length, this.MaximumTokenSizeInBytes)));
            }

            const char JWT_TOKEN_SEGMENT_SEPARATOR = '.';

            const int JWT_TOKEN_SEGMENTS_WITHOUT_ENCRYPTION = 3;
            const int JWT_TOKEN_SEGMENTS_WITH_ENCRYPTION = 5;

            // Splitting is capped at six parts so surplus dots still give a count that fails
            // below: "a.b.c" gives 3 and passes, "a.b.c.d" gives 4 and is rejected.
            string[] tokenParts = token.Split(new[] { JWT_TOKEN_SEGMENT_SEPARATOR }, JWT_TOKEN_SEGMENTS_WITH_ENCRYPTION + 1);
            if (tokenParts.Length != JWT_TOKEN_SEGMENTS_WITHOUT_ENCRYPTION &&
                tokenParts.Length != JWT_TOKEN_SEGMENTS_WITH_ENCRYPTION)
            {
                throw LogHelper.LogExceptionMessage(
                    new ArgumentException("wrong number of segments in jwt token"));
            }

            JwtSecurityToken jwtToken = ReadJwtToken(token);

            // An implicit flow with an empty at_hash still reaches the helper, which throws
            // ArgumentNullException rather than returning false.
            if (validationType == eOpenIdAccessTokenValidation.Implicit ||
                !string.IsNullOrWhiteSpace(atHashClaim))
            {
                if (!ValidateAccessToken(token, atHashClaim, idTokenHeaderAlgorithm))
                {
                    throw new SecurityTokenException("Invalid access token. Incompatible athash value");
                }
            }

            validatedToken = jwtToken;

            return new ClaimsPrincipal(CreateClaimsIdentity(jwtToken, jwtToken.Issuer, validationParameters));
        }

        /// <summary>
        /// Applies the at_hash rule: hash the ASCII bytes of the token with the algorithm named in
        /// the id token header, keep the first half of the digest, Base64 it and compare the result
        /// with the claim.
        /// </summary>
        bool ValidateAccessToken(string token, string atHashClaim, string idTokenHeaderAlgo)
        {
            if (string.IsNullOrWhiteSpace(token))
            {
                throw LogHelper.LogArgumentNullException(nameof(token));
            }
            if (string.IsNullOrWhiteSpace(atHashClaim))
            {
                throw LogHelper.LogArgumentNullException(nameof(atHashClaim));
            }

            byte[] tokenHash;

            using (var hashAlgorithm = OpenIdConnectHandlingEnvironment.Environment.ProtocolValidator
                .GetHashAlgorithm(idTokenHeaderAlgo))
            {
                tokenHash = hashAlgorithm.ComputeHash(System.Text.Encoding.ASCII.GetBytes(token));
            }

            // For SHA-256 the 32-byte digest yields 16 bytes; an odd length such as 33 is floored
            // to 16.
            byte[] halfRightHash = new byte[Convert.ToInt32(Math.Floor(tokenHash.Length / 2.0))];
            Array.Copy(tokenHash, halfRightHash, halfRightHash.Length);

            string halfRightHashBase64 = Convert.ToBase64String(halfRightHash);
            // Stripping everything but letters and digits from both sides lets padded standard
            // Base64 match an unpadded Base64url claim, because '+', '/', '-', '_' and '=' are all
            // removed.
            halfRightHashBase64 = ReplaceAllNonAlphanumeric(halfRightHashBase64);

            var atHashClaimSafe = ReplaceAllNonAlphanumeric(atHashClaim);

            if (string.Equals(halfRightHashBase64, atHashClaimSafe, StringComparison.Ordinal))
            {
                return true;
            }

            return false;
        }

        string ReplaceAllNonAlphanumeric(string input)
        {
            return new string(
                Array.FindAll(
                    input.ToCharArray(),
                    (char c) => char.IsLetterOrDigit(c)
            ));
        }
    }
}
