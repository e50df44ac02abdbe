#region Using Directives
using System;
using System.Collections.Generic;
using System.Reflection;
#endregion

namespace SelleZo.Sequence.Dynamic.Data
{
    #region IMethodDataSourceProxyReflector Interface
    /// <summary>
    /// Defines an dynamic proxy object reflector prepared to work with data source methods for data retrieval.
    /// </summary>
    public interface IMethodDataSourceProxyReflector : IDynamicProxyReflector
    {
        /// <summary>
        /// Gets all the available known compatible proxy types of this <see cref="IDynamicProxyReflector"/> instance.
        /// </summary>
        /// <returns>Returns all available known compatible proxy types of this <see cref="IDynamicProxyReflector"/> instance.</returns>
        IEnumerable<Type> GetCompatibleProxyTypes();
        /// <summary>
        /// Gets a specific known compatible proxy type of this <see cref="IMethodDataSourceProxyReflector"/> instance.
        /// </summary>
        /// <param name="typeName">The fully qualified type name.</param>
        /// <returns>Returns the type matching the provided type name.</returns>
        Type GetCompatibleProxyType(string typeName);

        /// <summary>
        /// Gets all the compatible methods of a previously reflected proxy type.
        /// </summary>
        /// <param name="typeName">The fully qualified type name.</param>
        /// <returns>Returns all the compatible members of a previously reflected proxy type.</returns>
        IEnumerable<MethodInfo> GetCompatibleMethods(string typeName);
        /// <summary>
        /// Gets all the compatible methods of a previously reflected proxy type.
        /// </summary>
        /// <param name="type">
        ///   The proxy type instance to get the compatible members for.
        /// </param>
        /// <returns>Returns all the compatible members of a previously reflected proxy type.</returns>
        IEnumerable<MethodInfo> GetCompatibleMethods(Type type);
    }
    #endregion
}
