using System;

namespace SelleZo.Sequence.Dynamic
{
    #region IDynamicProxyFactory Interface
    /// <summary>
    /// Defines a dynamic proxy factory.
    /// </summary>
    public interface IDynamicProxyFactory : IDisposable
    {
        /// <summary>
        /// Gets the factory reflection context.
        /// </summary>
        IDynamicProxyReflector Reflector { get; }
        /// <summary>
        /// Gets the factory provider instance.
        /// </summary>
        IDynamicProxyFactoryProvider Provider { get; }

        /// <summary>
        /// Creates a new <see cref="DynamicProxy"/>.
        /// </summary>
        /// <param name="typeName">The fully qualified proxy type name.</param>
        /// <returns>Returns the dynamic proxy instance.</returns>
        DynamicProxy CreateProxy(string typeName);
    }
    #endregion
}
