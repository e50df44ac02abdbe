using System;
using System.Linq;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Type helpers the data binding of part 041 (SelleZo.Sequence.Extensions) calls.
    /// </summary>
    internal static partial class TypeUtil
    {
        internal static bool IsNullableType(this Type type)
        {
            return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        /// <summary>
        /// True for null and for the default value of the type (0 for an int, false for a bool).
        /// </summary>
        internal static bool IsDefaultValue(object value, Type type)
        {
            return value == null || (type != null && Equals(value, GetDefaultValue(type)));
        }

        /// <summary>
        /// The type's name as written in C#: List&lt;String&gt;, Int32?.
        /// </summary>
        internal static string GetTypeFriendlyName(Type type)
        {
            if (IsNullableType(type))
                return GetTypeFriendlyName(type.GetGenericArguments()[0]) + "?";

            if (type.IsArray)
                return GetTypeFriendlyName(type.GetElementType()) + "[]";

            if (!type.IsGenericType)
                return type.Name;

            var name = type.Name;
            var tick = name.IndexOf('`');
            if (tick > 0)
                name = name.Substring(0, tick);

            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(GetTypeFriendlyName)) + ">";
        }
    }
}
