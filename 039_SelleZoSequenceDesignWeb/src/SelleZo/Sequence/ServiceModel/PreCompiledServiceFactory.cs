using System;
using System.Collections.Generic;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.ServiceModel
{
	/// <summary>
	/// Compiles a consumer's client for the designer, once per version of the consumer (its
	/// hash), and joins the factory to the runtime's provider of that name when one is registered.
	/// </summary>
	internal static class PreCompiledServiceFactory
	{
		private static readonly Dictionary<string, ServiceConsumerProxyFactory> factories = new Dictionary<string, ServiceConsumerProxyFactory>();

		internal static ServiceConsumerProxyFactory Compile(IServiceProvider provider, string providerName, ServiceConsumerDefinition definition)
		{
			Guard.ArgumentNotNull("definition", definition);
			string key = providerName + "|" + definition.Id + "|" + definition.HashString;
			ServiceConsumerProxyFactory factory;
			lock (factories)
			{
				if (factories.TryGetValue(key, out factory))
					return factory;
			}

			var result = (ServiceConsumerProxyFactoryBuildResult)new ServiceConsumerProxyFactoryBuilder(definition, provider).Build();
			factory = result.CreateFactory();
			var runtime = provider != null ? provider.GetService(typeof(IDynamicProxyRuntime)) as IDynamicProxyRuntime : null;
			if (runtime != null)
			{
				var factoryProvider = runtime.GetProvider(providerName);
				if (factoryProvider != null)
					factory.SetProvider(factoryProvider);
			}

			lock (factories)
			{
				factories[key] = factory;
			}
			return factory;
		}
	}
}
