/*
 * Reflection helpers that find which IEnumerable<T> a type implements, produce default values for
 * types and members, classify parameter directions, and close IDataRow's generic Field method over
 * a property type. The static constructor resolves two MethodInfo handles once. GetDefault and
 * GetEntityDataRowFieldGenericMethod then build closed generic methods from those handles for each
 * call.
 */
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;


namespace SelleZo.Sequence.Utility
{
    static internal class TypeUtilEx
    {
        /// <summary>
        /// Returns null for string, so text is never treated as a sequence of chars. Arrays map to
        /// IEnumerable of their element type. Generic types test IEnumerable&lt;arg&gt; for each of
        /// their own type arguments. Otherwise it recurses through interfaces and then base types.
        /// Example: List&lt;int&gt; tests IEnumerable&lt;int&gt;, which is assignable, so that type
        /// is returned.
        /// </summary>
        internal static Type FindIEnumerable(Type seqType)
        {
            if (seqType == null || seqType == typeof(string))
                return null;
            if (seqType.IsArray)
                return typeof(IEnumerable<>).MakeGenericType(seqType.GetElementType());
            if (seqType.IsGenericType)
            {
                foreach (Type arg in seqType.GetGenericArguments())
                {
                    Type ienum = typeof(IEnumerable<>).MakeGenericType(arg);
                    if (ienum.IsAssignableFrom(seqType))
                    {
                        return ienum;
                    }
                }
            }
            Type[] ifaces = seqType.GetInterfaces();
            if (ifaces != null && ifaces.Length > 0)
            {
                foreach (Type iface in ifaces)
                {
                    Type ienum = FindIEnumerable(iface);
                    if (ienum != null) return ienum;
                }
            }
            if (seqType.BaseType != null && seqType.BaseType != typeof(object))
            {
                return FindIEnumerable(seqType.BaseType);
            }
            return null;
        }

        /// <summary>
        /// Excludes string, byte[] and char[] before searching, so these are handled as scalar
        /// values even though they implement IEnumerable.
        /// </summary>
        internal static bool IsEnumerableType(Type seqType)
        {
            if (seqType == typeof(string) || seqType == typeof(byte[]) || seqType == typeof(char[]))
                return false;
            return FindIEnumerable(seqType) != null;
        }

        /// <summary>
        /// Falls back to the type itself when no IEnumerable&lt;T&gt; is found: int[] gives int,
        /// and int gives int.
        /// </summary>
        internal static Type GetElementType(Type seqType)
        {
            Type ienum = FindIEnumerable(seqType);
            if (ienum == null) return seqType;
            return ienum.GetGenericArguments()[0];
        }

        static private readonly MethodInfo getDefaultMethod;

        /// <summary>
        /// Picks the first public, instance, declared generic method named Field on IDataRow. If
        /// there is none, the field stays null and GetEntityDataRowFieldGenericMethod fails. The
        /// lookup by name means renaming GetDefaultInternal breaks GetDefault.
        /// </summary>
        static TypeUtilEx()
        {
            foreach (MethodInfo mi in typeof(IDataRow).FindMembers(MemberTypes.Method,
             BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly,
              Type.FilterName, "Field"))
            {
                if (mi.IsGenericMethodDefinition)
                {
                    entityDataRowFieldGenericMethodDefinition = mi;
                    break;
                }
            }

            getDefaultMethod = typeof(TypeUtilEx).GetMethod("GetDefaultInternal",
                System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        }

        /// <summary>
        /// Reference types and Nullable&lt;T&gt; give null. For an enum with no member equal to 0,
        /// the first value from Enum.GetValues is returned, so enum { A = 1, B = 2 } gives A
        /// instead of an undefined 0.
        /// </summary>
        internal static object GetDefault(Type type)
        {
            if (type.IsValueType)
            {
                if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Nullable<>))
                {
                    if (type.IsEnum && !Enum.IsDefined(type, 0))
                    {
                        Array values = Enum.GetValues(type);
                        if (values.Length > 0)
                            return values.GetValue(0);
                    }

                    return getDefaultMethod.MakeGenericMethod(type).Invoke(null, new object[0]);
                }
            }

            return null;
        }


        /// <summary>
        /// A DefaultValueAttribute on the member, inherited ones included, takes precedence over
        /// the type default.
        /// </summary>
        internal static object GetDefault(MemberInfo member)
        {
            DefaultValueAttribute attr = AttributeUtil.GetAttribute<DefaultValueAttribute>(member, true);
            if (attr != null)
            {
                return attr.Value;
            }

            return GetDefault(member.GetMemberType());
        }

        /// <summary>
        /// Because IsOutParameter counts ByRef types, a ref parameter is both in and out and gives
        /// InOut. An out parameter gives Out, and a plain parameter gives In.
        /// </summary>
        internal static ParameterDirection GetParameterDirection(ParameterInfo parameter)
        {
            bool isIn = IsInParameter(parameter);
            bool isOut = IsOutParameter(parameter);

            if (isIn && isOut) return ParameterDirection.InOut;
            if (isOut) return ParameterDirection.Out;

            return ParameterDirection.In;
        }

        internal static bool IsOutParameter(ParameterInfo parameter)
        {
            return parameter.IsOut || parameter.ParameterType.IsByRef;
        }

        internal static bool IsInParameter(ParameterInfo paramInfo)
        {
            return !paramInfo.IsOut;
        }

        private static MethodInfo entityDataRowFieldGenericMethodDefinition;

        internal static MethodInfo GetEntityDataRowFieldGenericMethod(Type propertyType)
        {
            return entityDataRowFieldGenericMethodDefinition.MakeGenericMethod(propertyType);
        }

        /// <summary>
        /// Invoked only through reflection, closed over the requested value type to produce
        /// default(T).
        /// </summary>
        private static T GetDefaultInternal<T>()
        {
            return default(T);
        }

    }
}
