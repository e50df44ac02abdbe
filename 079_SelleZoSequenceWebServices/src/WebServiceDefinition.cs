using System;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
    /// <summary>
    /// Defines the base class of web service definitions.
    /// </summary>
    [Serializable]
    public abstract class WebServiceDefinition : WebReferenceDefinition
    {
        /// <summary>
        /// GetSupportedProtocols lists only SOAP 1.1 here, so the default constructor's protocol
        /// always passes validation unless a subclass narrows the list.
        /// </summary>
        private static StringCollection emptyStringCollection = new StringCollection();

        /// <summary>
        /// Define the name of HTTP-SOAP 1.1 protocol.
        /// </summary>
        public const string HttpSoapProtocolName = "Soap";

        /// <summary>
        /// Define the name of HTTP-SOAP 1.2 protocol.
        /// </summary>
        public const string HttpSoap12ProtocolName = "Soap12";

        /// <summary>
        /// Define the name of HTTP-GET protocol.
        /// </summary>
        public const string HttpGetProtocolName = "HttpGet";

        /// <summary>
        /// Define the name of HTTP-POST protocol.
        /// </summary>
        public const string HttpPostProtocolName = "HttpPost";

        private string protocolName;
        private string ns;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServiceDefinition" /> class.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="protocol">The web services client protocol.</param>
        protected WebServiceDefinition(string discoveryUrl, System.Web.Services.Discovery.DiscoveryClientProtocol protocol)
            : this(discoveryUrl, protocol, HttpSoapProtocolName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServiceDefinition" /> class.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="protocol">The web services client protocol.</param>
        /// <param name="protocolName">The protocol name.</param>
        protected WebServiceDefinition(string discoveryUrl, System.Web.Services.Discovery.DiscoveryClientProtocol protocol, string protocolName)
            : base(discoveryUrl, protocol)
        {
            WsGuard.ArgumentNotNullOrEmpty("protocolName", protocolName);

            // This is a virtual call from the constructor, so an override of GetSupportedProtocols
            // runs before the subclass constructor has set its own fields.
            ValidateProtocol(protocolName);
            this.protocolName = protocolName;

            this.ns = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServiceDefinition" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="dicoveryUrl">The discovery URL.</param>
        /// <param name="discoveryData">The discovery data.</param>
        /// <param name="protocolName">The name of service protocol.</param>
        /// <param name="ns">The target namespace.</param>
        /// <param name="hashString">The hash string used for modification checking.</param>
        protected WebServiceDefinition(Guid id,
            string name,
            string dicoveryUrl,
            byte[] discoveryData,
            string protocolName,
            string ns,
            string hashString)
            : base(id, name, dicoveryUrl, discoveryData, hashString)
        {
            WsGuard.ArgumentNotNullOrEmpty("protocolName", protocolName);

            ValidateProtocol(protocolName);
            this.protocolName = protocolName;

            this.ns = ns == null ? string.Empty : ns;
        }

        /// <summary>
        /// Gets or sets name of the protocol.
        /// </summary>
        /// <value>
        /// The name of the protocol.
        /// </value>
        public string ProtocolName
        {
            get { return protocolName; }

            set
            {
                // Setters throw when the definition is read-only. The hash is cleared on every
                // change so that a modified definition no longer matches its stored hash.
                ValidateState();
                ValidateProtocol(value);
                ClearHashString();

                protocolName = value;
            }
        }

        /// <summary>
        /// Gets or sets the target namespace.
        /// </summary>
        /// <value>
        /// The target namespace.
        /// </value>
        public string Namespace
        {
            get { return ns; }

            set
            {
                ValidateState();
                ClearHashString();

                // Unlike the constructors, this setter does not turn null into an empty string.
                ns = value;
            }
        }

        /// <summary>
        /// Returns array of supported protocol names for the web service.
        /// </summary>
        /// <returns>The supported protocol names.</returns>
        public virtual string[] GetSupportedProtocols()
        {
            return new string[] { HttpSoapProtocolName };
        }

        /// <summary>
        /// Returns the hash string used for modification checking.
        /// </summary>
        protected override string GetHashString()
        {
            // Plain concatenation, so "a"+"bc"+"Soap" and "ab"+"c"+"Soap" give the same hash.
            return DiscoveryUrl + Namespace + ProtocolName;
        }

        private void ValidateProtocol(string protocolName)
        {
            if (!GetSupportedProtocols().Contains(protocolName))
            {
                throw WsThrowUtil.NotSupportedProtocol(protocolName);
            }
        }
    }
}
