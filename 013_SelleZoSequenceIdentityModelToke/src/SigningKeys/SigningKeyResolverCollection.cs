/*
 * Keeps one SigningKeysResolver per distinct key-retriever configuration behind a process-wide
 * lazy singleton. GetResolver looks the configuration up in a concurrent dictionary whose nested
 * comparer decides which configurations count as the same provider. On a miss it builds a resolver
 * and hands it the collection's current service provider, which supplies that resolver's throttle,
 * key cache and adapter factory. SetServiceProvider must therefore run before GetResolver for the
 * replacement to reach a resolver. ClearResolvers and DeconstructSingleton discard state so that
 * later calls start afresh.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.IdentityModel.Tokens.SigningKeys
{
    /// <summary>
    /// Collection of SigningKeysResolvers for different identity providers
    /// </summary>
    public class SigningKeyResolverCollection : ISigningKeyResolverCollection
    {
        /// <summary>
        /// Read only when a resolver is created; resolvers already in the dictionary keep the
        /// provider they were built with.
        /// </summary>
        IServiceProvider resolverServiceProvider;

        /// <summary>
        /// Instance of the SigningKeyResolverCollection
        /// </summary>
        public static SigningKeyResolverCollection Instance
        {
            get { return _lazilyInitializedInstance.Value; }
        }

        /// <summary>
        /// Created on first use with ExecutionAndPublication thread safety, so concurrent first
        /// callers share one dictionary keyed by the comparer below.
        /// </summary>
        Lazy<ConcurrentDictionary<ISigningKeyRetrieverConfiguration, SigningKeysResolver>> _resolverCollectionInitializer = new Lazy<ConcurrentDictionary<ISigningKeyRetrieverConfiguration, SigningKeysResolver>>(() =>
        {
            return new ConcurrentDictionary<ISigningKeyRetrieverConfiguration, SigningKeysResolver>(new SigningKeyRetrieverConfigurationComparer());
        }, true);

        /// <summary>
        /// private constructor
        /// </summary>
        private SigningKeyResolverCollection()
        {
            // Wraps the workflow engine as the parent provider; ResolverServiceProvider registers
            // its default services on top of it.
            this.resolverServiceProvider = new ResolverServiceProvider(WorkflowRuntime.Engine);
        }

        internal void SetServiceProvider(IServiceProvider serviceProvider)
        {
            this.resolverServiceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
        }

        /// <summary>
        /// Empties the dictionary, so the next GetResolver call for any configuration builds a new
        /// resolver from the current service provider.
        /// </summary>
        internal void ClearResolvers()
        {
            _resolverCollectionInitializer.Value.Clear();
        }

        internal class SigningKeyRetrieverConfigurationComparer : System.Collections.Generic.EqualityComparer<ISigningKeyRetrieverConfiguration>
        {
            public override bool Equals(ISigningKeyRetrieverConfiguration c1, ISigningKeyRetrieverConfiguration c2)
            {
                // If both are null return true
                if (c1 == null && c2 == null)
                {
                    return true;
                }

                // if one is null return false
                if ((c1 == null) || (c2 == null))
                {
                    return false;
                }

                if (c1.DiscoveryKind == c2.DiscoveryKind)
                {
                    // The URI-based kinds are identified by DiscoveryUri alone, compared ordinally
                    // and case-sensitively.
                    if (c1.DiscoveryKind == OAuthDiscoveryKind.JsonWebKeySet || c1.DiscoveryKind == OAuthDiscoveryKind.OpenIdDiscoveryDocument || c1.DiscoveryKind == OAuthDiscoveryKind.Federation)
                    {
                        return (c1.DiscoveryUri == null && c2.DiscoveryUri == null || c1.DiscoveryUri.Equals(c2.DiscoveryUri)) ? true : false;
                    }

                    // Any other kind, such as Store, is identified by its certificate options
                    // compared pairwise in order; for example, options [A, B] and [B, A] are not
                    // equal.
                    return (c1.IdentityProviderCertificateOptions == null && c2.IdentityProviderCertificateOptions == null)
                            ? true
                            : c1.IdentityProviderCertificateOptions.SequenceEqual(c2.IdentityProviderCertificateOptions, new IdentityProviderCertificateLoadOptionsComparer());
                }

                // Configurations of different kinds never match, even when they have the same
                // DiscoveryUri.
                return false;
            }

            public override int GetHashCode(ISigningKeyRetrieverConfiguration c)
            {
                // Hashes the runtime type name plus DiscoveryUri, with a null URI joined as empty;
                // Store configurations without a URI therefore hash by type only, and Equals tells
                // them apart.
                return string.Concat(c.GetType().ToString(), c.DiscoveryUri).GetHashCode();
            }
        }

        internal class IdentityProviderCertificateLoadOptionsComparer : System.Collections.Generic.EqualityComparer<IIdentityProviderCertificateLoadOptions>
        {
            public override bool Equals(IIdentityProviderCertificateLoadOptions o1, IIdentityProviderCertificateLoadOptions o2)
            {
                // If both are null return true
                if (o1 == null && o2 == null)
                {
                    return true;
                }

                // if one is null return false
                if ((o1 == null) || (o2 == null))
                {
                    return false;
                }

                // ValidOnly is not compared, so options that differ only in it are treated as the
                // same certificate source.
                if (o1.CertificateFindValue.Equals(o2.CertificateFindValue, StringComparison.Ordinal)
                        && o1.CertificateFindType == o2.CertificateFindType
                        && o1.StoreLocation == o2.StoreLocation)
                {
                    return true;
                }

                return false;
            }

            public override int GetHashCode(IIdentityProviderCertificateLoadOptions o)
            {
                // Joins the type name, find value, find type and store location, with the enum
                // values written as their names.
                return string.Concat(o.GetType().ToString(), o.CertificateFindValue, o.CertificateFindType, o.StoreLocation.ToString()).GetHashCode();
            }
        }

        /// <summary>
        /// Gets a instance of the <see cref="ISigningKeyResolver"/> for the specific identity provider configuration.
        /// </summary>
        /// <param name="signingKeyRetrieverConfiguration">
        /// A <see cref="ISigningKeyRetrieverConfiguration"/>, containing the configured value for the security token handler
        /// to which a the instance of <see cref="ISigningKeyResolver"/> will be assigned internally.
        /// </param>
        /// <returns>
        /// An instance of a <see cref="SigningKeysResolver"/> which implements the <see cref="ISigningKeyResolver"/>
        /// </returns>
        /// <exception cref="System.Security.Cryptography.CryptographicException">If the Provider keys are invalid</exception>
        public SigningKeysResolver GetResolver(ISigningKeyRetrieverConfiguration signingKeyRetrieverConfiguration)
        {
            // Under contention, ConcurrentDictionary can run the factory more than once, but only
            // one resolver is stored and returned to every caller.
            return _resolverCollectionInitializer.Value.GetOrAdd(signingKeyRetrieverConfiguration, (ISigningKeyRetrieverConfiguration aSigningKeyRetrieverConfiguration) =>
                               {
                                   return new SigningKeysResolver(resolverServiceProvider, signingKeyRetrieverConfiguration);
                               });
        }

        /// <summary>
        /// Deconstructor (used for testing).
        /// </summary>
        internal static void DeconstructSingleton()
        {
            // Replaces the lazy holder so the next Instance access builds a fresh collection and
            // service provider; references obtained earlier still point at the old one.
            _lazilyInitializedInstance = new Lazy<SigningKeyResolverCollection>(() => { return new SigningKeyResolverCollection(); }, true);
        }

        /// <summary>
        /// Thread-safe lazy creation defers the private constructor, and with it the
        /// ResolverServiceProvider setup, until Instance is first read.
        /// </summary>
        static Lazy<SigningKeyResolverCollection> _lazilyInitializedInstance = new Lazy<SigningKeyResolverCollection>(() =>
        {
            return new SigningKeyResolverCollection();
        },
            true);
    }
}
