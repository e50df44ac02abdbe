using System.Collections.Generic;

namespace SelleZo.Sequence.IdentityModel
{
    /// <summary>
    /// Interface that should allow implementors to describe how the authorities signing keys
    /// should be obtained. This interface should be returned as part of the IWorkflowProperties
    /// interface which describe the workflow configuration.
    /// </summary>
    public interface ISigningKeyRetrieverConfiguration
    {
        /// <summary>
        /// The endpoint or document where the discovery information needed to obtain the
        /// authority's signing keys can be obtained.
        /// </summary>
        string DiscoveryUri { get; }

        /// <summary>
        /// Type of resource is discovery uri refers to.
        /// </summary>
        OAuthDiscoveryKind DiscoveryKind { get; }

        /// <summary>
        /// The collection of the identity provider certificate options which tells how to retrieve the certificate where the security key of the identity provider resides
        /// </summary>
        IEnumerable<IIdentityProviderCertificateLoadOptions> IdentityProviderCertificateOptions { get; }
    }
}
