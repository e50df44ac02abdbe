using Microsoft.IdentityModel.Tokens;
using SelleZo.Sequence.Diagnostics;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// Caches the security keys that have been obtained from the IdentityProvider
    /// </summary>
    public class SigningKeysResolver
    {
        private SecurityKeyCache securityKeysCache;

        private TokenIssuerSigningKeysAdapter adapter;

        private readonly IServiceProvider serviceProvider;

        private IRejectionThrottle fetchKeysThrottle;

        ISigningKeyRetrieverConfiguration signingKeyRetrieverConfiguration;

        /// <summary>
        /// An object for locking
        /// </summary>
        object resolveLockObject = new object();

        /// <exception cref="ArgumentNullException">
        /// <paramref name="serviceProvider"/>.
        /// </exception>
        internal SigningKeysResolver(IServiceProvider serviceProvider, ISigningKeyRetrieverConfiguration signingKeyRetrieverConfiguration)
        {
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");

            // A missing throttle or cache fails construction, so Resolve never has to check either
            // for null.
            this.fetchKeysThrottle = this.serviceProvider.GetService<IRejectionThrottle>() ?? throw new Exception("no IRejectionThrottle instance obtained from the serviceProvider");

            this.securityKeysCache = this.serviceProvider.GetService<SecurityKeyCache>() ?? throw new Exception("no SecurityKeyCache instance returns from the serviceProvider");
            this.signingKeyRetrieverConfiguration = signingKeyRetrieverConfiguration ?? throw new ArgumentNullException("signingKeyRetrieverConfiguration");
        }

        public IssuerSigningKeyResolver IssuerSigningKeyResolver
        {
            // A new delegate is created on each read, but it always points to this instance.
            get { return new IssuerSigningKeyResolver(this.Resolve); }
        }

        /// <summary>
        /// Takes in a token and returns a list of security keys that satisfy the conditions.
        /// </summary>
        /// <param name="token">Token to validate</param>
        /// <param name="securityToken">Security token which is of the type JwtSecurityToken</param>
        /// <param name="kid">Key Identifier if any present in the token</param>
        /// <param name="validationParameters">TokenValidationParameters</param>
        /// <returns>List of security keys obtained after resolution</returns>
        /// <exception cref="Exception">
        /// "securityToken is not a JwtSecurityToken" when security token supplied is not a 
        /// JwtSecurityToken.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// When <paramref name="validationParameters"/> is null. 
        /// </exception>
        internal IEnumerable<SecurityKey> Resolve(string token, SecurityToken securityToken, string kid, TokenValidationParameters validationParameters)
        {
            // Only JWTs are handled, because key lookup reads the kid and x5t header fields.
            JwtSecurityToken jwtToken = securityToken as JwtSecurityToken;

            if (jwtToken == null)
            {
                throw new Exception("securityToken is not a JwtSecurityToken");
            }

            if (validationParameters == null)
            {
                throw new ArgumentNullException("validationParameters");
            }

            if (string.IsNullOrEmpty(securityToken.Issuer))
            {
                DiagnosticUtility.Runtime.TraceInformation("securityToken's issuer is null/empty");

                if (validationParameters.ValidateIssuer)
                {
                    // When issuer validation is on, a missing issuer returns null before the cache
                    // is touched, so bad tokens cannot trigger a refresh.
                    return null;
                }
            }
            else if (!securityToken.Issuer.Equals(validationParameters.ValidIssuer, StringComparison.OrdinalIgnoreCase) &&
                     (validationParameters.ValidIssuers == null || !validationParameters.ValidIssuers.Any(i => securityToken.Issuer.Equals(i, StringComparison.OrdinalIgnoreCase))))
            {
                DiagnosticUtility.Runtime.TraceInformation(string.Format("securityToken's issuer ({0}) does not match the issuer on the validationParameters.Issuer ({1}) or the ValidationParameters.Issuers({2}) ", securityToken.Issuer, validationParameters.ValidIssuer, (validationParameters.ValidIssuers == null ? "" : string.Join("; ", validationParameters.ValidIssuers))));

                if (validationParameters.ValidateIssuer)
                {
                    return null;
                }
            }


            SecurityKey signingKey = null;

            // This is the lock-free fast path; the lock is taken only when the cache is empty or
            // the key is unknown.
            if (securityKeysCache.SecurityKeys.IsNullOrEmpty() ||
                    (signingKey = this.ResolveIssuerSigningKey(token, jwtToken, securityKeysCache.SecurityKeys)) == null)
            {
                lock (resolveLockObject)
                {
                    // this check serves for subsequent threads which next attempt to obtain a lock due to having being blocked
                    // in the first if() condition in the outer context.
                    if (securityKeysCache.SecurityKeys.IsNullOrEmpty() ||
                          (signingKey = this.ResolveIssuerSigningKey(token, jwtToken, securityKeysCache.SecurityKeys)) == null)
                    {
                        // The throttle is consulted only for a cache miss, so tokens with unknown
                        // key ids cause at most one fetch per window.
                        if (fetchKeysThrottle.ShouldReject())
                        {
                            DiagnosticUtility.Runtime.TraceInformation("Call to fetch keys throttled - too near to previous call. Likely to be a fraudulent attempt. No keys being returned to validator. (authentication and authorisation will fail by design)");

                            return new List<SecurityKey>();
                        }

                        if (this.adapter == null)
                        {
                            // The adapter is created lazily under the lock and then reused for
                            // every later refresh.
                            this.adapter = this.serviceProvider.GetService<ITokenIssuerSigningKeyResolverAdapterFactory>().CreateAdapter(this.signingKeyRetrieverConfiguration);
                        }

                        this.securityKeysCache.LoadKeys(adapter);
                    }

                    if (securityKeysCache.SecurityKeys.IsNullOrEmpty())
                    {
                        DiagnosticUtility.Runtime.TraceInformation("Refresh of the security keys was attempted but the adapter didn't return any keys");

                        return new List<SecurityKey>();
                    }
                    else if ((signingKey = this.ResolveIssuerSigningKey(token, jwtToken, securityKeysCache.SecurityKeys)) == null)
                    {
                        DiagnosticUtility.Runtime.TraceInformation("Refresh of the security keys was done and yet the token's signing key fialed to resolve to any of the keys.");
                    }
                }
            }

            if (signingKey != null)
            {
                // Returning only the matched key lets the validator try a single signature.
                return new List<SecurityKey>() { signingKey };
            }

            // either we've tried to re-resolve keys AND STILL don't match or the caller set up the service provider
            // with a signing key resolver (basically this class) that we shouldn't call
            return securityKeysCache.SecurityKeys;
        }

        /// <summary>
        /// Tries to resolve the signing key.
        /// </summary>
        /// <param name="token"><see cref="string"/></param>
        /// <param name="jwtToken"><see cref="JwtSecurityToken"/></param>
        /// <param name="securityKeys"><see cref="IEnumerable"/> of <see cref="SecurityKey"/></param>
        /// <exception cref="ArgumentNullException">
        /// when either <paramref name="securityKeys"/> or <paramref name="jwtToken"/> is null.
        /// </exception>
        protected virtual SecurityKey ResolveIssuerSigningKey(string token, JwtSecurityToken jwtToken, IEnumerable<SecurityKey> securityKeys)
        {
            // Callers check for an empty cache first, so this throw is not reached from Resolve.
            if (securityKeys.IsNullOrEmpty())
            {
                throw new ArgumentNullException("securityKeys is null or empty");
            }

            if (jwtToken == null)
            {
                throw new ArgumentNullException("jwtToken");
            }

            // The kid header is tried first and must match the KeyId exactly, with case
            // sensitivity.
            if (!string.IsNullOrEmpty(jwtToken.Header.Kid))
            {
                string kid = jwtToken.Header.Kid;

                foreach (SecurityKey key in securityKeys)
                {
                    if (key != null && string.Equals(key.KeyId, kid, StringComparison.Ordinal))
                    {
                        return key;
                    }
                }
            }

            // If the kid does not match, x5t is tried against the KeyId and then against the
            // certificate thumbprint.
            if (!string.IsNullOrEmpty(jwtToken.Header.X5t))
            {
                string x5t = jwtToken.Header.X5t;

                foreach (SecurityKey key in securityKeys)
                {
                    if (key != null && string.Equals(key.KeyId, x5t, StringComparison.Ordinal))
                    {
                        return key;
                    }

                    X509SecurityKey x509Key = key as X509SecurityKey;
                    if (x509Key != null && string.Equals(x509Key.X5t, x5t, StringComparison.Ordinal))
                    {
                        return key;
                    }
                }
            }

            return null;
        }
    }
}
