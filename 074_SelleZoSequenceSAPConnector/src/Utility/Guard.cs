/*
 * Validates method arguments and throws exceptions built by ThrowUtil, with messages from Rs, that
 * name the offending parameter. Each method returns normally when the value passes and throws on
 * the first failed check.
 */
namespace SelleZo.Sequence.SAPConnector.Utility {
	using System;

	internal static class Guard {
		/// <exception cref="ArgumentNullException">
		/// When paramValue is null.
		/// </exception>
		internal static void ArgumentNotNull(string paramName, object paramValue) {
			if (paramValue == null) {
				throw ThrowUtil.ArgumentNullException(paramName);
			}
		}


		/// <exception cref="ArgumentNullException">
		/// When paramValue is null.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// When paramValue is an empty string ("").
		/// </exception>
		internal static void ArgumentNotNullOrEmpty(string paramName, string paramValue) {
			if (paramValue == null) {
				throw ThrowUtil.ArgumentNullException(paramName);
			}
			if (paramValue.Length == 0) {
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty, paramName);
			}
		}


		/// <summary>
		/// Checks the array first, then each element with the string overload, so a null or empty
		/// element fails under the array's parameter name. For example, {"a", ""} throws
		/// ArgumentException on the second element.
		/// </summary>
		internal static void ArgumentNotNullOrEmpty(string paramName, string[] paramValues) {
			if (paramValues == null) {
				throw ThrowUtil.ArgumentNullException(paramName);
			}
			if (paramValues.Length == 0) {
				throw ThrowUtil.ArgumentArrayEmpty(paramName);
			}
			foreach (string value in paramValues) {
				ArgumentNotNullOrEmpty(paramName, value);
			}
		}


		/// <exception cref="ArgumentException">
		/// When paramValue is Guid.Empty.
		/// </exception>
		internal static void ArgumentNotEmpty(string paramName, Guid paramValue) {
			if (paramValue == Guid.Empty) {
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty, paramName);
			}
		}


		/// <exception cref="ArgumentNullException">
		/// When paramValue is null.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// When paramValue isn't assignable to type.
		/// </exception>
		internal static void ArgumentIsOfType(string paramName, Type type, object paramValue) {
			ArgumentIsOfType(paramName, type, paramValue, false);
		}


		/// <exception cref="ArgumentNullException">
		/// When paramValue is null and skipIfNull is false.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// When paramValue isn't assignable to type.
		/// </exception>
		internal static void ArgumentIsOfType(string paramName, Type type, object paramValue, bool skipIfNull) {
			// With skipIfNull true, a null value passes silently. Otherwise a null value goes on
			// to ArgumentNotNull and throws ArgumentNullException.
			if (paramValue == null & skipIfNull) {
				return;
			}

			ArgumentNotNull(paramName, paramValue);
			// Tests the runtime type, so a derived instance passes; for example, a string checked
			// against typeof(object) is accepted.
			if (!type.IsAssignableFrom(paramValue.GetType())) {
				throw ThrowUtil.ArgumentMustBeOfType(type);
			}
		}


		/// <exception cref="ArgumentNullException">
		/// When assignmentTargetType or assignmentValueType is null.
		/// </exception>
		internal static void TypeIsAssignable(Type assignmentTargetType, Type assignmentValueType, string paramName) {
			// Both types are checked for null first and reported under their own names, not under
			// paramName.
			if (assignmentTargetType == null) {
				throw ThrowUtil.ArgumentNullException("assignmentTargetType");
			}

			if (assignmentValueType == null) {
				throw ThrowUtil.ArgumentNullException("assignmentValueType");
			}

			if (!assignmentTargetType.IsAssignableFrom(assignmentValueType)) {
				throw ThrowUtil.ArgumentException(string.Format(Rs.ExCommonTypesAreNotAssignable, assignmentTargetType, assignmentValueType), paramName);
			}
		}


		internal static void ArgumentIsIntegerAndNotNegative(string paramName, object paramValue) {
			try {
				// Any value that Convert.ToInt64 cannot convert, such as the string "abc" (format
				// error) or a double beyond the long range (overflow), is reported as
				// ArgumentOutOfRangeException.
				Convert.ToInt64(paramValue);
			}
			catch {
				throw ThrowUtil.ArgumentOutOfRangeException(paramName);
			}
		}


		/// <exception cref="ArgumentException">
		/// When paramValue is less than zero
		/// </exception>
		internal static void ArgumentIsPositive(string paramName, int paramValue) {
			// Zero is accepted: 0 passes and -1 throws. The overloads below apply the same rule to
			// long, double, decimal and short.
			if (paramValue < 0) {
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
			}
		}


		internal static void ArgumentIsPositive(string paramName, long paramValue) {
			if (paramValue < 0L) {
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
			}
		}


		internal static void ArgumentIsPositive(string paramName, double paramValue) {
			if (paramValue < 0d) {
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
			}
		}


		internal static void ArgumentIsPositive(string paramName, decimal paramValue) {
			if (paramValue < Decimal.Zero) {
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
			}
		}


		internal static void ArgumentIsPositive(string paramName, short paramValue) {
			if (paramValue < 0) {
				throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
			}
		}


		internal static void ArgumentInSpecificRange(Int32 low, Int32 high, Int32 paramValue, String paramName) {
			// Both bounds are inclusive. With low 1 and high 10, the values 1 and 10 pass, while 0
			// and 11 throw ArgumentOutOfRangeException.
			if (paramValue < low || paramValue > high) {
				throw ThrowUtil.ArgumentOutOfRangeException(paramName);
			}
		}
	}
}
