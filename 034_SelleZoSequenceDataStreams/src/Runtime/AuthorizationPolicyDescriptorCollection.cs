/*
 * Exposes the authorization policies of one data stream as descriptors that can be enumerated or
 * looked up by name, ignoring case. The name map is built on first access by the indexer or the
 * enumerator, using double-checked locking, and is then kept for the life of the collection. Each
 * descriptor gets the stream's configuration, so its handler factory resolves through the same
 * services.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public sealed class AuthorizationPolicyDescriptorCollection : IEnumerable<AuthorizationPolicyDescriptor>
    {
        private readonly DataStreamDescriptor dataStreamDescriptor;
        private Dictionary<string, AuthorizationPolicyDescriptor> authorizationPolicyDescriptors;
        private readonly object authorizationPolicyDescriptorsLockObject = new object();

        internal AuthorizationPolicyDescriptorCollection(DataStreamDescriptor dataStreamDescriptor)
        {
            this.dataStreamDescriptor = dataStreamDescriptor;
        }

        public AuthorizationPolicyDescriptor this[string name]
        {
            get
            {
                EnsureAuthorizationPolicyDescriptors();
                // An unknown name yields null rather than throwing, because TryGetValue leaves
                // result at its default.
                authorizationPolicyDescriptors.TryGetValue(name, out AuthorizationPolicyDescriptor result);
                return result;
            }
        }

        /// <summary>
        /// Counts the stream's policy list directly without building the map, so it reflects the
        /// number of policies, not the number of distinct names.
        /// </summary>
        public int Count => dataStreamDescriptor.DataStream.AuthorizationPolicies.Count;

        public IEnumerator<AuthorizationPolicyDescriptor> GetEnumerator()
        {
            EnsureAuthorizationPolicyDescriptors();
            return authorizationPolicyDescriptors.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private void EnsureAuthorizationPolicyDescriptors()
        {
            if (this.authorizationPolicyDescriptors == null)
            {
                lock (this.authorizationPolicyDescriptorsLockObject)
                {
                    // Checked again inside the lock because another thread may have built the map
                    // while this one waited.
                    if (this.authorizationPolicyDescriptors == null)
                    {
                        DataStream dataStream = dataStreamDescriptor.DataStream;
                        IDataStreamConfiguration configuration = dataStreamDescriptor.Configuration;

                        var descriptors = new Dictionary<string, AuthorizationPolicyDescriptor>(StringComparer.OrdinalIgnoreCase);

                        foreach (AuthorizationPolicy policy in dataStream.AuthorizationPolicies)
                        {
                            // Assigning by key rather than with Add means a later policy whose
                            // name matches an earlier one ignoring case, e.g. "Readers" and
                            // "readers", replaces it instead of throwing.
                            descriptors[policy.Name] = new AuthorizationPolicyDescriptor(policy, configuration);
                        }

                        // The field is assigned only after every descriptor is added, so the map
                        // is not exposed while it is still being filled.
                        this.authorizationPolicyDescriptors = descriptors;
                    }
                }
            }
        }
    }
}
