/*
 * Static argument checks that throw when a value breaks a rule and return quietly otherwise. Each
 * check builds its exception through ThrowUtil and throws it itself, with messages taken from Rs
 * resources. The string-array check reuses the single-string check on every element.
 */
using System;
using System.Reflection;

namespace SelleZo.Sequence.HotOperations.Utility
{
	internal static class Guard
	{
		internal static void ArgumentNotNull(string paramName, object paramValue)
		{
			if (paramValue == null)
			{
				throw ThrowUtil.ArgumentNullException(paramName);
			}
		}

		internal static void ArgumentNotNullOrEmpty(string paramName, string paramValue)
		{
			if (paramValue == null)
			{
				throw ThrowUtil.ArgumentNullException(paramName);
			}

			if (paramValue.Length == 0)
			{
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty, paramName);
			}
		}

		/// <summary>
		/// An empty array throws through ArgumentArrayEmpty. After that, every element must pass
		/// the single-string check, and a null or empty element is reported under the array's
		/// parameter name rather than by its index.
		/// </summary>
		internal static void ArgumentNotNullOrEmpty(string paramName, string[] paramValues)
		{
			if (paramValues == null)
			{
				throw ThrowUtil.ArgumentNullException(paramName);
			}

			if (paramValues.Length == 0)
			{
				throw ThrowUtil.ArgumentArrayEmpty(paramName);
			}

			foreach (string pv in paramValues)
			{
				ArgumentNotNullOrEmpty(paramName, pv);
			}
		}

		internal static void ArgumentNotEmpty(string paramName, Guid paramValue)
		{
			if (paramValue == Guid.Empty)
			{
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty, paramName);
			}
		}

		internal static void ArgumentIsOfType(string paramName, Type type, object paramValue)
		{
			ArgumentIsOfType(paramName, type, paramValue, false);
		}

		/// <summary>
		/// A null value returns early only when skipIfNull is true; otherwise ArgumentNotNull
		/// raises ArgumentNullException. IsAssignableFrom lets derived types and implemented
		/// interfaces pass, so a string passes for typeof(object).
		/// </summary>
		internal static void ArgumentIsOfType(string paramName, Type type, object paramValue, bool skipIfNull)
		{
			if (paramValue == null)
			{
				if (skipIfNull)
				{
					return;
				}
			}

			ArgumentNotNull(paramName, paramValue);
			if (!type.IsAssignableFrom(paramValue.GetType()))
			{
				throw ThrowUtil.ArgumentMustBeOfType(paramName, type);
			}
		}

		internal static void TypeIsAssignable(Type assignmentTargetType, Type assignmentValueType, string paramName)
		{
			// Null types are reported under this method's own parameter names, and paramName is
			// used only for the not-assignable case.
			if (assignmentTargetType == null)
			{
				throw ThrowUtil.ArgumentNullException("assignmentTargetType");
			}

			if (assignmentValueType == null)
			{
				throw ThrowUtil.ArgumentNullException("assignmentValueType");
			}

			if (!assignmentTargetType.IsAssignableFrom(assignmentValueType))
			{
				throw ThrowUtil.ArgumentException(String.Format(Rs.ExCommonTypesAreNotAssignable, assignmentTargetType, assignmentValueType), paramName);
			}
		}

		internal static void ArgumentIsIntegerAndNotNegative(string paramName, object paramValue)
		{
			try
			{
				// The converted value is discarded. Any exception from the conversion, such as a
				// FormatException for the string "abc", becomes an ArgumentOutOfRangeException
				// naming the parameter.
				Convert.ToInt64(paramValue);
			}
			catch
			{
				throw ThrowUtil.ArgumentOutOfRangeException(paramName);
			}
		}

		/// <summary>
		/// Only values below zero are rejected, so zero passes every overload of this check.
		/// </summary>
		internal static void ArgumentIsPositive(string paramName, int paramValue)
		{
			if (paramValue < 0)
			{
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
			}
		}

		internal static void ArgumentIsPositive(string paramName, long paramValue)
		{
			if (paramValue < 0)
			{
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
			}
		}

		internal static void ArgumentIsPositive(string paramName, double paramValue)
		{
			if (paramValue < 0)
			{
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
			}
		}

		internal static void ArgumentIsPositive(string paramName, decimal paramValue)
		{
			if (paramValue < 0)
			{
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
			}
		}

		internal static void ArgumentIsPositive(string paramName, short paramValue)
		{
			if (paramValue < 0)
			{
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
			}
		}

		internal static void ArgumentInSpecificRange(int low, int high, int paramValue, string paramName)
		{
			// Both bounds are inclusive: with low 1 and high 5, the values 1 and 5 pass while 0
			// and 6 throw.
			if (paramValue < low || paramValue > high)
			{
				throw ThrowUtil.ArgumentOutOfRangeException(paramName);
			}
		}
	}
}
