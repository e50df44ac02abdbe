using System;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// 039's type helpers, called as extensions of a type (the core's TypeUtil holds the same as plain
	/// static methods).
	/// </summary>
	internal static class TypeExtensions
	{
		/// <summary>
		/// The type a nullable type wraps, or the type itself.
		/// </summary>
		internal static Type GetNonNullableType(this Type type)
		{
			return Nullable.GetUnderlyingType(type) ?? type;
		}

		/// <summary>
		/// The type's TypeCode (Object for a type with none of its own), as the expression wizards
		/// take their expression type.
		/// </summary>
		internal static TypeCode TypeToTypeCode(this Type type)
		{
			return Type.GetTypeCode(type);
		}
	}
}
