using System;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// The dashboard designer's own type helpers (each part keeps its own copy; the core's is internal
	/// to it): the date, number and nullable checks its editors make on a column's type.
	/// </summary>
	internal static class TypeUtil
	{
		internal static Type GetNonNullableType(Type type)
		{
			return Nullable.GetUnderlyingType(type) ?? type;
		}

		internal static bool IsNullableType(Type type)
		{
			return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
		}

		internal static bool IsDateType(Type type)
		{
			type = GetNonNullableType(type);
			return type == typeof(DateTime) || type == typeof(DateTimeOffset);
		}

		internal static bool HasFloatingPoint(Type type)
		{
			switch (Type.GetTypeCode(GetNonNullableType(type)))
			{
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
				default:
					return false;
			}
		}

		internal static bool IsNumeric(Type type)
		{
			type = GetNonNullableType(type);
			if (type.IsEnum)
			{
				return false;
			}
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
				default:
					return false;
			}
		}
	}
}
