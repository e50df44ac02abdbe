// Part of the LINQ data source assembly (see LinqDataSourceExecutor.cs).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SelleZo.Sequence.Linq
{
	internal static class TypeHelper
	{
		/// <summary>
		/// The T of the IEnumerable&lt;T&gt; a sequence type implements; the type itself otherwise.
		/// </summary>
		internal static Type GetElementType(Type sequenceType)
		{
			if (sequenceType.IsGenericType && sequenceType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
				return sequenceType.GetGenericArguments()[0];

			foreach (var type in sequenceType.GetInterfaces())
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
					return type.GetGenericArguments()[0];
			}

			return sequenceType;
		}

		/// <summary>
		/// A value read from the store as the member's type: DBNull and null give the type's
		/// default, enums and Guids are parsed, other values converted with the invariant culture.
		/// </summary>
		internal static object ConvertValue(object value, Type type)
		{
			if (value == null || value is DBNull)
				return type.IsValueType ? Activator.CreateInstance(type) : null;

			if (type.IsInstanceOfType(value))
				return value;

			var target = Nullable.GetUnderlyingType(type) ?? type;
			if (target.IsInstanceOfType(value))
				return value;

			if (target.IsEnum)
				return value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, value);

			if (target == typeof(Guid))
				return value is byte[] ? new Guid((byte[])value) : new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));

			return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
		}
	}
}
