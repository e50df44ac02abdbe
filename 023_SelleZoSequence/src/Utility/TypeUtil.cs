/*
 * Answers reflection questions for the dynamic and binding code. These cover whether a type can be
 * created, its base chain and element type, and whether it counts as a plain value or a
 * collection. It also reads properties, fields and parameter directions, and tests for web client
 * and SOAP proxy types. TryConvertValue builds on these, using GetDefaultValue for nulls and
 * GetNonNullableType so that nullable targets convert through the converters of their underlying
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web.Services.Protocols;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Reflection helpers.
    /// </summary>
    internal static partial class TypeUtil
    {
        internal static bool TypeHasPublicParameterlessConstructor(Type type)
        {
            // Returns false for null, for abstract types and interfaces, and for types without a
            // public constructor that takes no arguments, because GetConstructor(Type.EmptyTypes)
            // searches public instance constructors only.
            return type != null && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null;
        }

        /// <summary>
        /// The type, then each base class up to object.
        /// </summary>
        internal static IEnumerable<Type> GetSelfAndBaseClasses(this Type type)
        {
            // Lazy iterator: nothing runs until it is enumerated. An interface has no BaseType, so
            // it yields only itself, and a null type yields nothing. string yields System.String,
            // then System.Object.
            for (Type current = type; current != null; current = current.BaseType)
            {
                yield return current;
            }
        }

        internal static object GetDefaultValue(Type type)
        {
            // A value type gives a boxed zero value, for example 0 for int and false for bool.
            // int? gives null, because an empty boxed nullable is null. Reference types give null.
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        internal static Type GetNonNullableType(Type type)
        {
            // Unwraps one nullable layer: int? becomes int, while int and string come back
            // unchanged.
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        /// <summary>
        /// A date: DateTime or DateTimeOffset, nullable or not (the dashboard designer's column checks).
        /// </summary>
        internal static bool IsDateType(Type type)
        {
            type = GetNonNullableType(type);
            return type == typeof(DateTime) || type == typeof(DateTimeOffset);
        }

        /// <summary>
        /// Strings and value types are primitive here: they are values, not objects to walk.
        /// </summary>
        internal static bool IsPrimitiveType(this Type type)
        {
            type = GetNonNullableType(type);
            // byte[] counts as primitive even though it is an array. Enums and the nullable forms
            // of every listed type, such as Guid?, count as well.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan)
                || type == typeof(Guid) || type == typeof(byte[]);
        }

        internal static bool IsEnumerable(this Type type)
        {
            // string is excluded even though it implements IEnumerable over its characters, so
            // text is never treated as a collection.
            return type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);
        }

        /// <summary>
        /// The T of the IEnumerable&lt;T&gt; the type implements; object for a plain enumerable.
        /// </summary>
        internal static Type GetEnumerableElementType(this Type type)
        {
            if (type.IsArray)
            {
                // Arrays answer directly: int[] gives int.
                return type.GetElementType();
            }

            // A type that is itself IEnumerable<T> is checked before its interfaces, because
            // GetInterfaces does not list the type itself.
            Type enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));

            // List<int> gives int, Dictionary<string,int> gives KeyValuePair<string,int> and
            // ArrayList gives object. A type that implements IEnumerable<T> for two different T
            // gives whichever one GetInterfaces lists first.
            return enumerable != null ? enumerable.GetGenericArguments()[0] : typeof(object);
        }

        internal static MemberInfo GetPropertyOrField(Type type, string name)
        {
            // Finds public members only. A property wins over a field of the same name, and null
            // comes back when neither exists.
            return (MemberInfo)type.GetProperty(name) ?? type.GetField(name);
        }

        internal static Type GetPropertyOrFieldType(MemberInfo member)
        {
            PropertyInfo property = member as PropertyInfo;
            // member must be a PropertyInfo or a FieldInfo; any other MemberInfo fails on the
            // FieldInfo cast.
            return property != null ? property.PropertyType : ((FieldInfo)member).FieldType;
        }

        internal static object GetPropertyOrFieldValue(MemberInfo member, object instance)
        {
            PropertyInfo property = member as PropertyInfo;
            return property != null ? property.GetValue(instance, null) : ((FieldInfo)member).GetValue(instance);
        }

        internal static bool IsInParameter(ParameterInfo parameter)
        {
            // Only an out parameter without [In] fails this test; ref and plain parameters pass.
            return !parameter.IsOut || parameter.IsIn;
        }

        internal static bool IsOutParameter(ParameterInfo parameter)
        {
            // A ref parameter has IsOut false but a by-ref type, so it also counts as out.
            return parameter.IsOut || parameter.ParameterType.IsByRef;
        }

        internal static ParameterDirection GetParameterDirection(ParameterInfo parameter)
        {
            // Starts with no flags and adds one per test. For example, int x gives In, ref int x
            // gives In | Out, and out int x gives Out.
            ParameterDirection direction = 0;
            if (IsInParameter(parameter))
            {
                direction |= ParameterDirection.In;
            }
            if (IsOutParameter(parameter))
            {
                direction |= ParameterDirection.Out;
            }
            return direction;
        }

        internal static bool IsWebClient(Type type)
        {
            return typeof(System.Net.WebClient).IsAssignableFrom(type);
        }

        internal static bool IsWebService(Type type)
        {
            // WebClientProtocol is the base of the generated SOAP client proxies, so any such
            // proxy class passes this test.
            return typeof(WebClientProtocol).IsAssignableFrom(type);
        }

        /// <summary>
        /// Converts through the type converters; false when neither side can convert.
        /// </summary>
        internal static bool TryConvertValue(object value, Type targetType, out object result)
        {
            // Fixes the invariant culture, so "1.5" converts to the same number on every machine.
            return TryConvertValue(value, targetType, System.Globalization.CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// As above, with the culture the converters format and parse in.
        /// </summary>
        internal static bool TryConvertValue(object value, Type targetType, System.Globalization.CultureInfo culture, out object result)
        {
            result = null;
            // A null value always succeeds and gives the target's default: 0 for int, null for
            // string and int?.
            if (value == null)
            {
                result = GetDefaultValue(targetType);
                return true;
            }

            // A value that is already of the target type, or derives from it, is returned as it
            // is.
            if (targetType.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }

            // Only the five exception types listed in the filter turn into a false result. Any
            // other exception thrown by a converter reaches the caller.
            try
            {
                // Converters are looked up for the non-nullable type, so with a target of int?,
                // "42" goes through the int converter and gives a boxed 42.
                Type type = GetNonNullableType(targetType);
                TypeConverter converter = TypeDescriptor.GetConverter(type);
                if (converter.CanConvertFrom(value.GetType()))
                {
                    result = converter.ConvertFrom(null, culture, value);
                    return true;
                }

                // The second attempt lets the value's own type convert itself to the target when
                // the target's converter cannot convert from it.
                TypeConverter sourceConverter = TypeDescriptor.GetConverter(value.GetType());
                if (sourceConverter.CanConvertTo(type))
                {
                    result = sourceConverter.ConvertTo(null, culture, value, type);
                    return true;
                }

                // The last attempt covers IConvertible pairs. For example, the double 3.7
                // converted to int gives 4, because Convert rounds to the nearest integer.
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    result = Convert.ChangeType(value, type, culture);
                    return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is NotSupportedException || ex is ArgumentException || ex is OverflowException)
            {
            }

            result = null;
            return false;
        }
    }
}
