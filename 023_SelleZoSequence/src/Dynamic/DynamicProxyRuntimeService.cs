using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// The engine service through which consumer and listener activities reach their proxies: it
	/// holds the dynamic proxy factory providers by name. A host lists it in the engine's
	/// "services" section with the providers to register in its "providers" parameter
	/// (name=type entries separated by ';'):
	/// <code>&lt;add type="SelleZo.Sequence.Dynamic.DynamicProxyRuntimeService, SelleZo.Sequence"
	///   providers="WebServiceConsumerProvider=SelleZo.Sequence.Web.Services.WebServiceConsumerProxyFactoryProvider, SelleZo.Sequence.Web.Services" /&gt;</code>
	/// Engine services (e.g. a connector's runtime) register further providers when they start.
	/// Services asked of it come from the engine.
	/// </summary>
	public sealed class DynamicProxyRuntimeService : WorkflowEngineService, IDynamicProxyRuntime
	{
		private readonly object syncRoot = new object();
		private readonly Dictionary<string, IDynamicProxyFactoryProvider> providers = new Dictionary<string, IDynamicProxyFactoryProvider>(StringComparer.Ordinal);

		protected internal override void Initialize(NameValueCollection config)
		{
			base.Initialize(config);

			var entries = config != null ? config["providers"] : null;
			if (!string.IsNullOrEmpty(entries))
			{
				foreach (var entry in entries.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (entry.Trim().Length == 0)
						continue;

					int separator = entry.IndexOf('=');
					if (separator <= 0)
						throw ThrowUtil.DynamicProxyProviderEntryInvalid(entry.Trim());

					RegisterProvider(entry.Substring(0, separator).Trim(), Type.GetType(entry.Substring(separator + 1).Trim(), true));
				}
			}
		}

		public object GetService(Type serviceType)
		{
			if (serviceType.IsInstanceOfType(this))
				return this;

			return Engine != null ? Engine.GetService(serviceType) : null;
		}

		public ReadOnlyCollection<IDynamicProxyFactoryProvider> GetProviders()
		{
			lock (syncRoot)
			{
				return providers.Values.ToList().AsReadOnly();
			}
		}

		/// <summary>
		/// Null when no provider is registered under the name.
		/// </summary>
		public IDynamicProxyFactoryProvider GetProvider(string providerName)
		{
			Guard.ArgumentNotNullOrEmpty("providerName", providerName);

			lock (syncRoot)
			{
				IDynamicProxyFactoryProvider provider;
				providers.TryGetValue(providerName, out provider);
				return provider;
			}
		}

		public void RegisterProvider(string providerName, Type providerType)
		{
			Guard.ArgumentNotNullOrEmpty("providerName", providerName);
			Guard.ArgumentNotNull("providerType", providerType);

			if (!typeof(IDynamicProxyFactoryProvider).IsAssignableFrom(providerType))
				throw ThrowUtil.DynamicProxyProviderTypeInvalid(providerType);

			lock (syncRoot)
			{
				if (providers.ContainsKey(providerName))
					throw ThrowUtil.DynamicProxyProviderAlreadyRegistered(providerName);

				var provider = (IDynamicProxyFactoryProvider)Activator.CreateInstance(providerType, true);
				var baseProvider = provider as DynamicProxyFactoryProvider;
				if (baseProvider != null)
					baseProvider.Initialize(providerName, this);

				providers.Add(providerName, provider);
			}
		}

		/// <summary>
		/// Removes the provider and disposes it with its factories; an unknown name does nothing.
		/// </summary>
		public void UnregisterProvider(string providerName)
		{
			Guard.ArgumentNotNullOrEmpty("providerName", providerName);

			IDynamicProxyFactoryProvider provider;
			lock (syncRoot)
			{
				if (!providers.TryGetValue(providerName, out provider))
					return;

				providers.Remove(providerName);
			}

			provider.Dispose();
		}

		public IDynamicProxyFactory CreateFactory(string providerName, string factoryName)
		{
			IDynamicProxyFactoryProvider provider = GetProvider(providerName);
			if (provider == null)
				throw ThrowUtil.DynamicProxyProviderDoesNotExist(providerName);

			return provider.CreateFactory(factoryName);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				List<IDynamicProxyFactoryProvider> registered;
				lock (syncRoot)
				{
					registered = providers.Values.ToList();
					providers.Clear();
				}

				foreach (var provider in registered)
					provider.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
