using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// 024's own copy of the core's internal type helper (the one member this assembly calls).
	/// </summary>
	internal static class TypeUtil
	{
		/// <summary>
		/// The T of the IEnumerable&lt;T&gt; the type implements; object for a plain enumerable.
		/// </summary>
		internal static Type GetEnumerableElementType(this Type type)
		{
			if (type.IsArray)
			{
				return type.GetElementType();
			}

			Type enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
				? type
				: type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));

			return enumerable != null ? enumerable.GetGenericArguments()[0] : typeof(object);
		}
	}
}
