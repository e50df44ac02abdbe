using System.Web.Services.Discovery;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
    /// <summary>
    /// Defines web service discovery result.
    /// </summary>
    public sealed class WebServiceDiscoveryResult
    {
        private DiscoveryClientProtocol protocol;
        private CredentialType credentialType;
        private string credentialName;

        private string discoveryUrl;

        /// <summary>
        /// Without credentials the credential type keeps its default value and the name stays null.
        /// </summary>
        internal WebServiceDiscoveryResult(string discoveryUrl, DiscoveryClientProtocol protocol)
        {
            this.discoveryUrl = discoveryUrl;
            this.protocol = protocol;
        }

        internal WebServiceDiscoveryResult(string discoveryUrl, DiscoveryClientProtocol protocol, CredentialType credentialType, string credentialName)
        {
            this.discoveryUrl = discoveryUrl;
            this.protocol = protocol;
            this.credentialType = credentialType;
            this.credentialName = credentialName;
        }

        /// <summary>
        /// Gets discovery url.
        /// </summary>
        /// <value>
        /// The discovery url.
        /// </value>
        public string DiscoveryUrl
        {
            get { return discoveryUrl; }
        }

        /// <summary>
        /// Gets discovery client protocol documents.
        /// </summary>
        /// <value>
        /// The discovery client protocol documents.
        /// </value>
        public DiscoveryClientDocumentCollection Documents
        {
            get
            {
                // Documents, References and Errors all return null when no protocol was given.
                return protocol != null ? protocol.Documents : null;
            }
        }

        /// <summary>
        /// Gets discovery client protocol references.
        /// </summary>
        /// <value>
        /// The discovery client protocol references.
        /// </value>
        public DiscoveryClientReferenceCollection References
        {
            get { return protocol != null ? protocol.References : null; }
        }

        /// <summary>
        /// Gets discovery client protocol errors.
        /// </summary>
        /// <value>
        /// The discovery client protocol errors.
        /// </value>
        public DiscoveryExceptionDictionary Errors
        {
            get { return protocol != null ? protocol.Errors : null; }
        }

        /// <summary>
        /// Creates a web service consumer definition from the discovery result.
        /// </summary>
        /// <returns>The consumer definition, or null when no protocol is available.</returns>
        public WebServiceConsumerDefinition CreateWebServiceConsumer()
        {
            // With no protocol this returns null rather than throwing. With a protocol, any
            // discovery error throws before the definition is built.
            if (protocol != null)
            {
                // Errors is read only after the null check, so the protocol's error dictionary is
                // always present at this point.
                if (Errors.Count > 0)
                {
                    throw WsThrowUtil.WebServiceDiscoveryException(discoveryUrl, Errors);
                }

                return new WebServiceConsumerDefinition(discoveryUrl, protocol, credentialType, credentialName);
            }

            return null;
        }

        /// <summary>
        /// Updates the specified web service consumer definition from the discovery result.
        /// </summary>
        /// <param name="definition">The consumer definition to update.</param>
        public void UpdateWebServiceConsumer(WebServiceConsumerDefinition definition)
        {
            if (protocol != null)
            {
                if (Errors.Count > 0)
                {
                    throw WsThrowUtil.WebServiceDiscoveryException(discoveryUrl, Errors);
                }

                // The read-only flag is lifted before Update; a definition loaded from storage
                // would otherwise reject the change. The flag is left off afterwards.
                definition.SetReadOnly(false);
                definition.Update(discoveryUrl, protocol, credentialType, credentialName);
            }
        }

        /// <summary>
        /// Creates a web service listener definition from the discovery result.
        /// </summary>
        /// <returns>The listener definition, or null when no protocol is available.</returns>
        public WebServiceListenerDefinition CreateWebServiceListener()
        {
            if (protocol != null)
            {
                if (Errors.Count > 0)
                {
                    throw WsThrowUtil.WebServiceDiscoveryException(discoveryUrl, Errors);
                }

                // Listener definitions take no discovery URL or credentials, only the protocol.
                return new WebServiceListenerDefinition(protocol);
            }

            return null;
        }

        /// <summary>
        /// Updates the specified web service listener definition from the discovery result.
        /// </summary>
        /// <param name="definition">The listener definition to update.</param>
        public void UpdateWebServiceListener(WebServiceListenerDefinition definition)
        {
            if (protocol != null)
            {
                if (Errors.Count > 0)
                {
                    throw WsThrowUtil.WebServiceDiscoveryException(discoveryUrl, Errors);
                }

                definition.SetReadOnly(false);
                // Passing null as the URL leaves URL handling to Update. No credentials are
                // applied to a listener.
                definition.Update(null, protocol);
            }
        }
    }
}
