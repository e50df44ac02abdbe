using System;

namespace SelleZo.Sequence.Dynamic
{
    #region IDynamicProxyTypeResolver Interface
    /// <summary>
    /// Defines an dynamic proxy object type resolver.
    /// </summary>
    public interface IDynamicProxyTypeResolver
    {
        /// <summary>
        /// Gets all the available local types.
        /// </summary>
        /// <returns>Returns all available local types.</returns>
        Type[] GetTypes();

        /// <summary>
        /// Resolves a local <see cref="Type"/> instance by the provided type name.
        /// </summary>
        /// <param name="typeName">
        ///   The fully qualified name of the target <see cref="Type"/>.
        /// </param>
        /// <returns>
        ///  Returns the <see cref="Type"/> instance matching the provided name.
        /// </returns>
        Type ResolveType(string typeName);

        /// <summary>
        /// Resolves a full qualified type name by the provided <see cref="Type"/> instance.
        /// </summary>
        /// <param name="type">
        ///   The target <see cref="Type"/> instance.
        /// </param>
        /// <returns>
        ///  Returns the fully qualified type name made from the provided <see cref="Type"/> instance.
        /// </returns>
        string ResolveTypeName(Type type);
    }
    #endregion
}
