#region Using Directives
using System;
using System.Collections.ObjectModel;
#endregion

namespace SelleZo.Sequence.Dynamic
{
    #region IDynamicProxyRuntime Interface
    /// <summary>
    /// Defines a dynamic proxy runtime environment.
    /// </summary>
    public interface IDynamicProxyRuntime : IServiceProvider
    {
        /// <summary>
        /// Gets a read-only collection of available providers.
        /// </summary>
        /// <returns>Returns a read-only collection of available providers.</returns>
        ReadOnlyCollection<IDynamicProxyFactoryProvider> GetProviders();
        /// <summary>
        /// Gets a specific provider instance.
        /// </summary>
        /// <param name="providerName">The target provider name.</param>
        /// <returns>Returns the provider instance.</returns>
        IDynamicProxyFactoryProvider GetProvider(string providerName);

        /// <summary>
        /// Registers a new provider in the runtime.
        /// </summary>
        /// <param name="providerName">The target provider name.</param>
        /// <param name="providerType">
        ///   The target provider type. This type should derive from
        ///   <see cref="IDynamicProxyFactoryProvider"/> and have a default constructor.
        /// </param>
        void RegisterProvider(string providerName, Type providerType);
        /// <summary>
        /// Unregisters a provider instance from the runtime.
        /// </summary>
        /// <param name="providerName">The target provider name.</param>
        void UnregisterProvider(string providerName);

        /// <summary>
        /// Creates a new proxy factory from the provider.
        /// </summary>
        /// <param name="providerName">
        ///   The target proxy factory provider name.
        /// </param>
        /// <param name="factoryName">The factory name.</param>
        /// <returns>Returns a new <see cref="IDynamicProxyFactory"/> instance.</returns>
        IDynamicProxyFactory CreateFactory(string providerName, string factoryName);
    }
    #endregion
}
