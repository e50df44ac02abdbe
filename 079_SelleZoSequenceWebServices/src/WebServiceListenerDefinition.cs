/*
 * Holds a listener's URL and access flags on top of the shared web-service definition data.
 * Lookups by name or id, listings and conversion to a system definition object are all handed to
 * WebServiceListenerSystemDefinitionObject. The constructor that takes a discovery protocol passes
 * a null name to the base. The full constructor requires a URL and passes an empty string as the
 * base's third argument.
 */
namespace SelleZo.Sequence.Web.Services
{
	using SelleZo.Sequence.Web.Services.Utility;
	using System;
	using System.Collections.Generic;
	using System.Web.Services.Discovery;

	[Serializable]
	public sealed class WebServiceListenerDefinition
		: WebServiceDefinition, ISystemDefinitionObjectConverter
	{
		string url;
		WebServiceListenerAccessFlags accessFlags;

		internal WebServiceListenerDefinition(DiscoveryClientProtocol protocol)
			: base((String)null, protocol)
		{
		}

		/// <summary>
		/// Only url is checked for null here; accessFlags is stored as given and the other values
		/// go to the base constructor.
		/// </summary>
		internal WebServiceListenerDefinition(Guid id, string name, string url, WebServiceListenerAccessFlags accessFlags, byte[] discoveryData, string protocolName, string ns, string hashString)
			: base(id, name, String.Empty, discoveryData, protocolName, ns, hashString)
		{
			WsGuard.ArgumentNotNull("url", url);
			this.url = url;
			this.accessFlags = accessFlags;
		}

		public string Url
		{
			get
			{
				return this.url;
			}
			set
			{
				// ValidateState runs before the write, so if it throws, the old URL stays in
				// place; AccessFlags follows the same rule.
				this.ValidateState();
				this.url = value;
			}
		}

		public WebServiceListenerAccessFlags AccessFlags
		{
			get
			{
				return this.accessFlags;
			}
			set
			{
				this.ValidateState();
				this.accessFlags = value;
			}
		}

		/// <summary>
		/// Listeners report a single protocol, the HTTP SOAP name defined on WebServiceDefinition.
		/// </summary>
		public override String[] GetSupportedProtocols()
		{
			return new String[] { WebServiceDefinition.HttpSoapProtocolName };
		}

		ISystemDefinitionObject ISystemDefinitionObjectConverter.ToSystemDefinitionObject()
		{
			return WebServiceListenerSystemDefinitionObject.ToSystemDefinitionObject(this);
		}

		public static WebServiceListenerDefinition GetWebServiceListener(IServiceProvider provider, String name)
		{
			return WebServiceListenerSystemDefinitionObject.GetWebServiceListener(provider, name);
		}

		public static WebServiceListenerDefinition GetWebServiceListener(IServiceProvider provider, Guid id)
		{
			return WebServiceListenerSystemDefinitionObject.GetWebServiceListener(provider, id);
		}

		public static IEnumerable<WebServiceListenerDefinition> GetWebServiceListeners(IServiceProvider provider)
		{
			return WebServiceListenerSystemDefinitionObject.GetWebServiceListeners(provider);
		}

		public static IEnumerable<WebServiceListenerDefinition> GetBrowsableWebServiceListeners(IServiceProvider provider)
		{
			return WebServiceListenerSystemDefinitionObject.GetBrowsableWebServiceListeners(provider);
		}
	}
}
