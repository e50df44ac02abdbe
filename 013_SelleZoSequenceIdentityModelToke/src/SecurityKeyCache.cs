using Microsoft.IdentityModel.Tokens;
using SelleZo.Sequence.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// Holds the last known keys for one resolver. Each non-empty fetch replaces the keys, so a
    /// rotated-out key is no longer valid for lookup.
    /// </summary>
    internal class SecurityKeyCache
    {
        IEnumerable<SecurityKey> cache;
        protected object lockObj = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        internal SecurityKeyCache()
        {
            this.cache = new List<SecurityKey>();
        }

        /// <summary>
        /// Property that returns the list of SecurityKeys
        /// </summary>
        public IEnumerable<SecurityKey> SecurityKeys
        {
            get { return cache; }
        }

        /// <summary>
        /// Method that loads the list of securityKeys given by the adapter.
        /// </summary>
        /// <param name="adapter">Adapter that obtains the security keys</param>
        public void LoadKeys(TokenIssuerSigningKeysAdapter adapter)
        {
            DiagnosticUtility.Runtime.TraceVerbose("SecurityKeyCache.LoadKeys");

            // Starting from an empty list lets a failed fetch fall through to the "no keys" path
            // below.
            IEnumerable<SecurityKey> keys = new List<SecurityKey>();

            try
            {
                // Exceptions from any adapter are swallowed here, so a failing identity provider
                // leaves the cache as it was.
                keys = adapter.FetchDefault();
            }
            catch (Exception e)
            {
                DiagnosticUtility.Runtime.TraceWarning("Error while fetching keys ", e);
            }

            // An empty fetch never clears the cache; the previous keys stay in use.
            if (keys == null || keys.Count() == 0)
            {
                DiagnosticUtility.Runtime.TraceInformation("No Security Keys obtained from IdP with which to authenticate tokens");

                if (cache != null && cache.Count() > 0)
                {
                    DiagnosticUtility.Runtime.TraceInformation("Current set of keys will be used for authenticating");
                }

                return;
            }

            // On Lock, replace the cache with the obtained list of keys, obtaining a distinct one.
            lock (lockObj)
            {
                if (cache != null)
                {
                    // the new keys replace the previous cache, so keys the identity
                    // provider no longer publishes stop being trusted.
                    // Only the freshly fetched keys are kept; when a key id and type match,
                    // the duplicate is dropped.
                    keys = keys.Distinct(new SecurityKeyIdComparer()).ToList();
                }

                // The list is published as a read-only copy, so readers outside the lock never see
                // a half-built list.
                cache = keys.ToList().AsReadOnly();
            }
        }
    }
}
