/*
 * Resolves, through reflection, the concrete type registered for a component contract T on a
 * declared type. GetComponentType first checks ComponentControllerAttribute entries on the type
 * itself, including inherited ones, and then on each interface it implements. The first attribute
 * whose BaseTypeName names T wins, and its TypeName is loaded through the private GetType
 * overload. If no attribute matches, the result is null.
 */
using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents utility class that lets you retrieve the API components.
    /// </summary>
    internal static class ComponentControllerHelper
    {
        #region Static Methods

        internal static Type GetComponentType<T>(this Type declaredType)
        {
            Type type = null;

            if (TryGetDeclaredComponentType<T>(declaredType, out type))
            {
                return type;
            }

            // Interfaces are searched separately because attribute inheritance follows base
            // classes, not implemented interfaces.
            foreach (var interfaceType in declaredType.GetInterfaces())
            {
                if (TryGetDeclaredComponentType<T>(interfaceType, out type))
                {
                    return type;
                }
            }

            return type;
        }

        internal static Type GetType<T>(string typeName)
        {
            // A name without a comma is treated as short. For T in namespace A.B and typeName Foo,
            // the lookup string becomes "A.B.Foo, " followed by T's assembly full name.
            if (typeName.IndexOf(',') == -1)
            {
                // No assembly-qualified name.
                typeName = typeof(T).Namespace + "." + typeName;
                typeName = typeName + ", " + typeof(T).Assembly.FullName;
            }

            return Type.GetType(typeName);
        }

        private static bool TryGetDeclaredComponentType<T>(Type declaredType, out Type controllerType)
        {
            controllerType = null;

            foreach (ComponentControllerAttribute attribute in declaredType.GetCustomAttributes(typeof(ComponentControllerAttribute), true))
            {
                string baseTypeName = attribute.BaseTypeName;

                // BaseTypeName may hold T's full name or its assembly-qualified name; no other
                // spelling matches.
                if (baseTypeName == typeof(T).FullName || baseTypeName == typeof(T).AssemblyQualifiedName)
                {
                    controllerType = GetType(attribute.TypeName);

                    return true;
                }
            }

            return false;
        }

        private static Type GetType(string typeName)
        {
            // Only the assembly is appended here, so an unqualified TypeName must already include
            // its namespace and is looked up in DataViewDescriptor's assembly.
            if (typeName.IndexOf(',') == -1)
            {
                // No assembly-qualified name.
                typeName = typeName + ", " + typeof(DataViewDescriptor).Assembly.FullName;
            }

            return Type.GetType(typeName);
        }

        #endregion
    }
}
