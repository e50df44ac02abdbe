/*
 * Proxy factory for web service consumers that creates WebServiceConsumerProxy instances with
 * impersonation, one-way methods, authentication and formatting enabled and instance release
 * switched on. It creates one XmlDynamicMethodFormatBehavior per proxy type and reuses it. Every
 * proxy also gets a new binding extension.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
	public sealed class WebServiceConsumerProxyFactory : WebServiceProxyFactory
	{
		#region Constructors
		 
		public WebServiceConsumerProxyFactory(DynamicProxyTypeResolver typeResolver)
			: base(new WebServiceConsumerProxyReflector(typeResolver))
		{
			this.formatters = new Dictionary<Type, IDynamicProxyBehavior>();
		}
		
		#endregion // Constructors
		
		#region Fields
		
		/// <summary>
		/// One formatter per proxy type, shared by every proxy of that type. It is read and written
		/// only while the factory is locked.
		/// </summary>
		private Dictionary<Type, IDynamicProxyBehavior> formatters;
		
		#endregion
		
		#region DynamicProxyFactory Members
		
		protected override DynamicProxy CreateProxy(Type proxyType)
		{
			DynamicProxySettings settings = new DynamicProxySettings();
			settings.SupportsImpersonation = true;
			settings.SupportsOneWayMethod = true;
			settings.SupportsAuthentication = true;
			settings.SupportsFormatting = true;
			settings.ShouldReleaseInstance = true;
			
			// A new proxy is created on each call. Only the formatter is reused between proxies.
			DynamicProxy dynamicProxy = new WebServiceConsumerProxy(proxyType, this, settings);

			IDynamicProxyBehavior formatter;
			// The lookup runs under the lock, so the dictionary is never read while another
			// thread writes to it.
			lock (this)
			{
				if (!this.formatters.TryGetValue(proxyType, out formatter))
				{
					formatter = new XmlDynamicMethodFormatBehavior(proxyType);
					this.formatters[proxyType] = formatter;
				}
			}
			dynamicProxy.Behaviors.Add(formatter);
			dynamicProxy.Extensions.Add(new WebServiceConsumerBindingExtension());
			return dynamicProxy;
		}
		
		#endregion // DynamicProxyFactory Members
	}
}
