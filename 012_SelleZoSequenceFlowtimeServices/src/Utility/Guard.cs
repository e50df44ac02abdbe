/*
 * Argument and type checks that throw with messages formatted from the Rs resources.
 */
using System;

namespace SelleZo.Sequence.Flowtime.Services.Utility
{
	internal static class Guard
	{
		internal static void ArgumentNotNull(string paramName, object paramValue)
		{
			if (paramValue == null)
			{
				throw new ArgumentNullException(string.Format(Rs.CannotBeNull, paramName));
			}
		}

		internal static void ArgumentNotNullOrEmpty(string paramName, string paramValue)
		{
			if (paramValue == null)
			{
				throw new ArgumentNullException(string.Format(Rs.CannotBeNull, paramName));
			}

			// Whitespace-only strings count as empty; for example, two spaces fail after Trim.
			if (paramValue.Trim().Length == 0)
			{
				throw new ArgumentNullException(string.Format(Rs.CannotBeEmpty, paramName));
			}
		}

		internal static void ArgumentNotNullOrEmpty(string paramName, Guid paramValue)
		{
			// Empty means Guid.Empty here and zero for the int and long overloads, so negative
			// numbers pass.
			if (paramValue == Guid.Empty)
			{
				throw new ArgumentNullException(string.Format(Rs.CannotBeEmpty, paramName));
			}
		}

		internal static void ArgumentNotNullOrEmpty(string paramName, int paramValue)
		{
			if (paramValue == 0)
			{
				throw new ArgumentNullException(string.Format(Rs.CannotBeEmpty, paramName));
			}
		}

		internal static void ArgumentNotNullOrEmpty(string paramName, long paramValue)
		{
			if (paramValue == 0)
			{
				throw new ArgumentNullException(string.Format(Rs.CannotBeEmpty, paramName));
			}
		}

		internal static void TypeInherit(Type type, Type baseType)
		{
			// IsAssignableFrom also accepts a type equal to baseType, or an interface baseType
			// that the type implements.
			if (!baseType.IsAssignableFrom(type))
			{
				throw new Exception(string.Format(Rs.TypeMustInheritance, type, baseType));
			}
		}

		internal static void TypeImplement(Type type, Type baseType)
		{
			if (!baseType.IsAssignableFrom(type))
			{
				// Same check as TypeInherit, differing only in the message resource.
				throw new Exception(string.Format(Rs.TypeMustImplement, type, baseType));
			}
		}
	}
}
