using System;

namespace SelleZo.Sequence.Dynamic
{
    #region IDynamicProxyFactoryProvider Interface
    /// <summary>
    /// Defines a dynamic proxy factory provider.
    /// </summary>
    public interface IDynamicProxyFactoryProvider : IDisposable
    {
        /// <summary>
        /// Gets the provider runtime intance.
        /// </summary>
        IDynamicProxyRuntime Runtime { get; }

        /// <summary>
        /// Creates a new <see cref="IDynamicProxyFactory"/> instance.
        /// </summary>
        /// <param name="factoryName">The factory name.</param>
        /// <returns>Returns the factory instance.</returns>
        IDynamicProxyFactory CreateFactory(string factoryName);
    }
    #endregion
}
