/*
 * Serializable definition of a consumed web service that adds the credential type and name its
 * proxies use. Both constructors require a non-empty discovery URL. One builds the definition from
 * a live discovery protocol, and the other restores stored data with an existing id and hash. The
 * credential setters respect the inherited read-only flag. The static lookups and the system
 * definition conversion hand off to WebServiceConsumerSystemDefinitionObject.
 */
using System;
using System.Collections.Generic;
using System.Web.Services.Discovery;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
	[Serializable]
	public sealed class WebServiceConsumerDefinition : WebServiceDefinition, ISystemDefinitionObjectConverter
	{
		#region Fields

		private CredentialType credentialType;
		private string credentialName;

		#endregion // Fields

		#region Constructors

		internal WebServiceConsumerDefinition(string discoveryUrl, DiscoveryClientProtocol protocol, CredentialType credentialType, string credentialName)
			: base(discoveryUrl, protocol)
		{
			// The base constructor runs first, so the protocol is already packed before this check
			// can reject an empty URL.
			WsGuard.ArgumentNotNullOrEmpty("discoveryUrl", discoveryUrl);
			this.credentialType = credentialType;
			this.credentialName = credentialName;
		}

		internal WebServiceConsumerDefinition(Guid id, string name, string discoveryUrl, byte[] discoveryData, string protocolName, string ns, string hashString, CredentialType credentialType, string credentialName)
			: base(id, name, discoveryUrl, discoveryData, protocolName, ns, hashString)
		{
			WsGuard.ArgumentNotNullOrEmpty("discoveryUrl", discoveryUrl);
			this.credentialType = credentialType;
			this.credentialName = credentialName;
		}

		#endregion // Constructors

		#region Properties

		public CredentialType CredentialType
		{
			get
			{
				return this.credentialType;
			}
			set
			{
				this.ValidateState();
				if (value != this.credentialType)
				{
					this.credentialType = value;
				}
			}
		}

		public string CredentialName
		{
			get
			{
				return this.credentialName;
			}
			set
			{
				this.ValidateState();
				// A new name that is not empty also switches the type to Store, the only type
				// under which WebServiceConsumerProxy reads a named credential. Clearing the name
				// leaves the type as it is.
				if (value != this.credentialName)
				{
					this.credentialName = value;
					if (!string.IsNullOrEmpty(value))
					{
						this.credentialType = CredentialType.Store;
					}
				}
			}
		}

		#endregion // Properties

		#region Methods

		public override string[] GetSupportedProtocols()
		{
			return new string[]
				{
					HttpSoapProtocolName,
					HttpSoap12ProtocolName,
					HttpPostProtocolName,
					HttpGetProtocolName
				};
		}

		/// <summary>
		/// Unlike the setters, this does not call ValidateState. base.Update drops the packed data
		/// and the cached hash so both follow the new protocol.
		/// </summary>
		internal void Update(string discoveryUrl, DiscoveryClientProtocol protocol, CredentialType credentialType, string credentialName)
		{
			base.Update(discoveryUrl, protocol);
			this.credentialType = credentialType;
			this.credentialName = credentialName;
		}

		#endregion // Methods

		#region ISystemDefinitionObjectConverter Members

		ISystemDefinitionObject ISystemDefinitionObjectConverter.ToSystemDefinitionObject()
		{
			return WebServiceConsumerSystemDefinitionObject.ToSystemDefinitionObject(this);
		}

		#endregion // ISystemDefinitionObjectConverter Members

		#region Static Methods

		/// <summary>
		/// The name and id overloads and GetWebServiceConsumers all look up stored consumers
		/// through the given provider.
		/// </summary>
		public static WebServiceConsumerDefinition GetWebServiceConsumer(IServiceProvider provider, string name)
		{
			return WebServiceConsumerSystemDefinitionObject.GetWebServiceConsumer(provider, name);
		}

		public static WebServiceConsumerDefinition GetWebServiceConsumer(IServiceProvider provider, Guid id)
		{
			return WebServiceConsumerSystemDefinitionObject.GetWebServiceConsumer(provider, id);
		}

		public static IEnumerable<WebServiceConsumerDefinition> GetWebServiceConsumers(IServiceProvider provider)
		{
			return WebServiceConsumerSystemDefinitionObject.GetWebServiceConsumers(provider);
		}

		#endregion // Static Methods
	}
}
