using System;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.ServiceModel
{
	/// <summary>
	/// Creates the dynamic proxies of a consumer's compiled WCF client.
	/// </summary>
	public sealed class ServiceConsumerProxyFactory : DynamicProxyFactory
	{
		private readonly bool useConfigurationFile;

		public ServiceConsumerProxyFactory(DynamicProxyTypeResolver typeResolver, ServiceConsumerDefinition definition)
			: base(new ServiceConsumerProxyReflector(typeResolver, definition.ConfigurationXml))
		{
			useConfigurationFile = definition.UseConfigurationFile;
		}

		/// <summary>
		/// Whether the endpoints come from the application's configuration file.
		/// </summary>
		public bool UseConfigurationFile
		{
			get { return useConfigurationFile; }
		}

		protected override DynamicProxy CreateProxy(Type proxyType)
		{
			var settings = new DynamicProxySettings();
			settings.SupportsImpersonation = true;
			settings.SupportsOneWayMethod = true;
			settings.SupportsAuthentication = true;
			settings.ShouldReleaseInstance = true;
			return new DynamicProxy(proxyType, this, settings);
		}
	}
}
