using System;
using System.Collections.Generic;
using System.Reflection;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// This assembly's argument checks.
    /// </summary>
    internal static class Guard
    {
        internal static void ArgumentNotNull(string paramName, object paramValue)
        {
            if (paramValue == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }
    }

    /// <summary>
    /// This assembly's exceptions.
    /// </summary>
    internal static class ThrowUtil
    {
        /// <summary>
        /// The exception of a member the design surface does not support.
        /// </summary>
        internal static NotSupportedException NotSupported(MethodBase method)
        {
            return new NotSupportedException(method == null ? null : method.DeclaringType.Name + "." + method.Name);
        }
    }

    /// <summary>
    /// This assembly's type helpers.
    /// </summary>
    internal static class TypeUtil
    {
        /// <summary>
        /// The type, then each of its base classes up to object.
        /// </summary>
        internal static IEnumerable<Type> GetSelfAndBaseClasses(Type type)
        {
            for (Type current = type; current != null; current = current.BaseType)
            {
                yield return current;
            }
        }
    }
}
