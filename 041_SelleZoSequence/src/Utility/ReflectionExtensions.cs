using System;
using System.Reflection;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// Reads and writes fields and properties through their MemberInfo, and other small reflection
	/// and string helpers.
	/// </summary>
	internal static class ReflectionExtensions
	{
		/// <summary>
		/// The type of a field or property, the return type of a method, or the type itself; null
		/// for other members.
		/// </summary>
		internal static Type GetMemberType(this MemberInfo member)
		{
			switch (member.MemberType)
			{
				case MemberTypes.Field:
					return ((FieldInfo)member).FieldType;
				case MemberTypes.Property:
					return ((PropertyInfo)member).PropertyType;
				case MemberTypes.Method:
					return ((MethodInfo)member).ReturnType;
				case MemberTypes.TypeInfo:
				case MemberTypes.NestedType:
					return (Type)member;
				default:
					return null;
			}
		}

		internal static object GetValue(this MemberInfo member, object instance)
		{
			var field = member as FieldInfo;
			if (field != null)
				return field.GetValue(instance);

			var property = member as PropertyInfo;
			if (property != null)
				return property.GetValue(instance, null);

			throw new InvalidOperationException(string.Format("The member '{0}' is neither a field nor a property.", member.Name));
		}

		internal static void SetValue(this MemberInfo member, object instance, object value)
		{
			var field = member as FieldInfo;
			if (field != null)
			{
				field.SetValue(instance, value);
				return;
			}

			var property = member as PropertyInfo;
			if (property != null)
			{
				property.SetValue(instance, value, null);
				return;
			}

			throw new InvalidOperationException(string.Format("The member '{0}' is neither a field nor a property.", member.Name));
		}

		/// <summary>
		/// The type of a property or field (the designer's expression trees list members so).
		/// </summary>
		internal static Type GetPropertyOrFieldType(this MemberInfo member)
		{
			var property = member as PropertyInfo;
			return property != null ? property.PropertyType : ((FieldInfo)member).FieldType;
		}

		/// <summary>
		/// The type of the public instance property or field of the given name (case ignored), or
		/// null when the type has none.
		/// </summary>
		internal static Type GetPropertyOrFieldType(this Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
			var property = type.GetProperty(name, flags);
			if (property != null)
				return property.PropertyType;

			var field = type.GetField(name, flags);
			return field == null ? null : field.FieldType;
		}

		/// <summary>
		/// True for a type that is a sequence of some T (strings excluded).
		/// </summary>
		internal static bool IsEnumerableType(this Type type)
		{
			return TypeUtilEx.FindIEnumerable(type) != null;
		}

		internal static object GetDefaultValue(this Type type)
		{
			return TypeUtil.GetDefaultValue(type);
		}

		internal static bool EqualsIgnoreCase(this string value, string other)
		{
			return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
		}
	}
}
