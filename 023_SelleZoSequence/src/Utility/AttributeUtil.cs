using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Typed lookups of the custom attributes of a type, member or parameter; a missing attribute
    /// gives null. Other assemblies call these too, so the class is public.
    /// </summary>
    public static class AttributeUtil
    {
        /// <summary>
        /// The first attribute of type T, inherited ones included.
        /// </summary>
        public static T GetAttribute<T>(this ICustomAttributeProvider provider) where T : Attribute
        {
            return GetAttribute<T>(provider, true);
        }

        public static T GetAttribute<T>(this ICustomAttributeProvider provider, bool inherit) where T : Attribute
        {
            return GetCustomAttributes<T>(provider, inherit).FirstOrDefault();
        }

        public static IEnumerable<T> GetCustomAttributes<T>(ICustomAttributeProvider provider, bool inherit) where T : Attribute
        {
            return provider.GetCustomAttributes(typeof(T), inherit).Cast<T>();
        }
    }
}
