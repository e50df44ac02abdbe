#region Using Directives
using System;
using System.Collections.Generic;
using System.Reflection;
#endregion

namespace SelleZo.Sequence.Dynamic
{
    #region IDynamicProxyReflector Interface
    /// <summary>
    /// Defines an dynamic proxy object reflector.
    /// </summary>
    public interface IDynamicProxyReflector
    {
        /// <summary>
        /// Gets all the available types of this <see cref="IDynamicProxyReflector"/> instance.
        /// </summary>
        /// <returns>Returns all available types of this <see cref="IDynamicProxyReflector"/> instance.</returns>
        IEnumerable<Type> GetTypes();
        /// <summary>
        /// Gets all types matching the provided member type.
        /// </summary>
        /// <param name="member">The target member type.</param>
        /// <returns>Returns all types matching the provided member type.</returns>
        IEnumerable<Type> GetTypes(MemberInfo member);
        /// <summary>
        /// Gets a specific type of this <see cref="IDynamicProxyReflector"/> instance.
        /// </summary>
        /// <param name="typeName">The fully qualified type name.</param>
        /// <returns>Returns the type matching the provided type name.</returns>
        Type GetType(string typeName);
        /// <summary>
        /// Gets all types derived from the provided base type.
        /// </summary>
        /// <param name="baseType">The base type.</param>
        /// <param name="member">The target member type.</param>
        /// <returns>Returns all types derived from the base type.</returns>
        IEnumerable<Type> GetDerivedTypes(Type baseType, MemberInfo member);

        /// <summary>
        /// Gets all the available known proxy types of this <see cref="IDynamicProxyReflector"/> instance.
        /// </summary>
        /// <returns>Returns all available known proxy types of this <see cref="IDynamicProxyReflector"/> instance.</returns>
        IEnumerable<Type> GetProxyTypes();
        /// <summary>
        /// Gets a specific known proxy type of this <see cref="IDynamicProxyReflector"/> instance.
        /// </summary>
        /// <param name="typeName">The fully qualified type name.</param>
        /// <returns>Returns the type matching the provided type name.</returns>
        Type GetProxyType(string typeName);

        /// <summary>
        /// Gets all the members of a previously reflected proxy type.
        /// </summary>
        /// <param name="typeName">The fully qualified type name.</param>
        /// <returns>Returns all the members of a previously reflected proxy type.</returns>
        IEnumerable<MethodInfo> GetMethods(string typeName);
        /// <summary>
        /// Gets all the members of a previously reflected proxy type.
        /// </summary>
        /// <param name="type">
        ///   The proxy type instance to get the members for.
        /// </param>
        /// <returns>Returns all the members of a previously reflected proxy type.</returns>
        IEnumerable<MethodInfo> GetMethods(Type type);
        /// <summary>
        /// Gets a specific proxy member.
        /// </summary>
        /// <param name="typeName">The fully qualified type name.</param>
        /// <param name="methodSignature">The target method signature.</param>
        /// <returns>Returns a specific proxy method.</returns>
        MethodInfo GetMethod(string typeName, string methodSignature);
        /// <summary>
        /// Gets a specific proxy member.
        /// </summary>
        /// <param name="type">
        ///   The proxy type instance to get the method for.
        /// </param>
        /// <param name="methodSignature">The target method signature.</param>
        /// <returns>Returns a specific proxy method.</returns>
        MethodInfo GetMethod(Type type, string methodSignature);

        /// <summary>
        /// Checks whether the provided <see cref="Type"/> can be resolved to a known object type.
        /// </summary>
        /// <param name="type">
        ///   The <see cref="Type"/> instance to be resolved.
        /// </param>
        /// <returns>
        ///   Returns a boolean value indicating whether the provided <see cref="Type"/> can be resolved
        ///   to a known object type.
        /// </returns>
        bool IsKnownType(Type type);
        /// <summary>
        /// Checks whether the provided <see cref="Type"/> can be resolved to a known proxy type.
        /// </summary>
        /// <param name="type">
        ///   The <see cref="Type"/> instance to be resolved.
        /// </param>
        /// <returns>
        ///   Returns a boolean value indicating whether the provided <see cref="Type"/> can be resolved
        ///   to a known proxy type.
        /// </returns>
        bool IsKnownProxyType(Type type);

        /// <summary>
        /// Gets the fully qualified type name of a type.
        /// </summary>
        /// <param name="type">
        ///   The <see cref="Type"/> instance to get the fully qualified type name for.
        /// </param>
        /// <returns>
        ///   Returns the fully qualified type name.
        /// </returns>
        string GetTypeName(Type type);
    }
    #endregion
}
