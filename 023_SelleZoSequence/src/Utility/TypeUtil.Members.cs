using System;
using System.Collections.Generic;
using System.Reflection;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// What the designer's binding editors call besides the helpers above: setting a property or
    /// field, the name a type is stored under, a type's C# name with keywords.
    /// </summary>
    internal static partial class TypeUtil
    {
        private static readonly Dictionary<Type, string> keywords = new Dictionary<Type, string>
        {
            { typeof(bool), "bool" }, { typeof(byte), "byte" }, { typeof(sbyte), "sbyte" }, { typeof(char), "char" },
            { typeof(short), "short" }, { typeof(ushort), "ushort" }, { typeof(int), "int" }, { typeof(uint), "uint" },
            { typeof(long), "long" }, { typeof(ulong), "ulong" }, { typeof(float), "float" }, { typeof(double), "double" },
            { typeof(decimal), "decimal" }, { typeof(string), "string" }, { typeof(object), "object" }
        };

        internal static void SetPropertyOrFieldValue(MemberInfo member, object instance, object value)
        {
            PropertyInfo property = member as PropertyInfo;
            if (property != null)
                property.SetValue(instance, value, null);
            else
                ((FieldInfo)member).SetValue(instance, value);
        }

        /// <summary>
        /// The name a type is stored and looked up under (a reflector resolves the full names of
        /// its types); Object, which no proxy assembly holds, by its assembly-qualified name.
        /// </summary>
        internal static string GetTypeName(Type type)
        {
            return type == typeof(object) ? type.AssemblyQualifiedName : type.FullName;
        }

        /// <summary>
        /// The type's name as written in C#, with the C# keywords for the built-in types when
        /// useKeywords is set: List&lt;int&gt;, string[].
        /// </summary>
        internal static string GetTypeFriendlyName(Type type, bool useKeywords)
        {
            if (!useKeywords)
                return GetTypeFriendlyName(type);

            string keyword;
            if (keywords.TryGetValue(type, out keyword))
                return keyword;

            if (IsNullableType(type))
                return GetTypeFriendlyName(type.GetGenericArguments()[0], true) + "?";

            if (type.IsArray)
                return GetTypeFriendlyName(type.GetElementType(), true) + "[]";

            if (!type.IsGenericType)
                return type.Name;

            var name = type.Name;
            var tick = name.IndexOf('`');
            if (tick > 0)
                name = name.Substring(0, tick);

            var arguments = new List<string>();
            foreach (Type argument in type.GetGenericArguments())
                arguments.Add(GetTypeFriendlyName(argument, true));
            return name + "<" + string.Join(", ", arguments) + ">";
        }
    }
}
