/*
 * Argument checks that throw as soon as a value breaks a rule and use ThrowUtil to build each
 * exception. Each method returns normally when the value passes, so a caller lists its checks at
 * the top of a method in the order it wants failures reported. The string-array overload reuses
 * the single-string check for every element, and the type check reuses the null check.
 */
using System;

namespace SelleZo.Sequence.Jobs.Design.Utility
{
    /// <summary>
    /// Performs argument verification.
    /// </summary>
    internal static class Guard
    {
        /// <summary>
        /// Verifies that the specified value is not <c>null</c>.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="paramValue">The value.</param>
        internal static void ArgumentNotNull(string paramName, object paramValue)
        {
            // Only null fails; any other object passes, whatever its state.
            if (paramValue == null)
            {
                throw ThrowUtil.ArgumentNullException(paramName);
            }
        }

        /// <summary>
        /// Verifies that the specified string argument is neither <c>null</c> nor an empty string ("").
        /// </summary>
        /// <param name="paramName">Name of the param.</param>
        /// <param name="paramValue">The param value.</param>
        internal static void ArgumentNotNullOrEmpty(string paramName, string paramValue)
        {
            if (paramValue == null)
            {
                throw ThrowUtil.ArgumentNullException(paramName);
            }

            // Only the zero-length string fails here; whitespace such as a single space has length
            // 1 and passes.
            if (paramValue.Length == 0)
            {
                throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty, paramName);
            }
        }

        /// <summary>
        /// Verifies that each argument intended to be an array of string is not <c>null</c>, nor an empty string and 
        /// contains no null elements.
        /// </summary> 
        /// <param name="paramName">Name of the param.</param>
        /// <param name="paramValues">The param values.</param>
        /// <exception cref="ArgumentNullException">paramName is null.</exception>
        /// <exception cref="ArgumentException">The paramValues is empty array.</exception>
        /// <exception cref="ArgumentException">One of the paramValues is empty.</exception>
        internal static void ArgumentNotNullOrEmpty(string paramName, string[] paramValues)
        {
            if (paramValues == null)
            {
                throw ThrowUtil.ArgumentNullException(paramName);
            }

            // An empty array gets its own exception from ThrowUtil.ArgumentArrayEmpty, separate
            // from the empty-string error for an element.
            if (paramValues.Length == 0)
            {
                throw ThrowUtil.ArgumentArrayEmpty(paramName);
            }

            foreach (var paramValue in paramValues)
            {
                // Each element is reported under the array's parameter name, so the exception does
                // not say which index failed. Checking stops at the first bad element: for {"a",
                // null, ""} the null throws ArgumentNullException and the empty string is never
                // reached.
                ArgumentNotNullOrEmpty(paramName, paramValue);
            }
        }

        /// <summary>
        /// Verifies that the specified argument is not an empty GUID.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="paramValue">The parameter value.</param>
        /// <exception cref="ArgumentException"><c>paramValue</c> is <see cref="Guid.Empty"/>.</exception>
        internal static void ArgumentNotEmpty(string paramName, Guid paramValue)
        {
            // Only Guid.Empty fails; any other value passes.
            if (paramValue == Guid.Empty)
            {
                throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty, paramName);
            }
        }

        internal static void ArgumentIsOfType(string paramName, Type type, object paramValue)
        {
            // Delegates with skipIfNull false, so this overload always rejects null.
            ArgumentIsOfType(paramName, type, paramValue, false);
        }

        /// <summary>
        /// Verifies that the specified argument is not null and of certain type.
        /// Skip verification if <paramref name="paramValue"/> is null and <paramref name="skipIfNull"/> is true;
        /// </summary>
        /// <param name="paramName">Name of the param.</param>
        /// <param name="type">The type.</param>
        /// <param name="paramValue">The param value.</param>
        /// <param name="skipIfNull">If set to <c>true</c> skip verification if <paramref name="paramValue"/> is null.</param>
        internal static void ArgumentIsOfType(string paramName, Type type, object paramValue, bool skipIfNull)
        {
            // With skipIfNull true, a null value returns early, which makes the argument optional
            // but still typed when it is present.
            if (paramValue == null && skipIfNull)
            {
                return;
            }

            // A null value that reaches this line throws ArgumentNullException, which also keeps
            // the GetType call below from running on null.
            ArgumentNotNull(paramName, paramValue);

            // IsAssignableFrom accepts the exact type, subclasses and implementers: with type
            // IDisposable, a MemoryStream passes and a string fails.
            if (!type.IsAssignableFrom(paramValue.GetType()))
            {
                throw ThrowUtil.ArgumentMustBeOfType(paramName, type);
            }
        }

        internal static void ArgumentIsIntegerAndNotNegative(string paramName, object paramValue)
        {
            // Any exception from the conversion, whatever its type, is replaced by
            // ArgumentOutOfRangeException carrying paramName, and the converted value is
            // discarded.
            try
            {
                Convert.ToInt64(paramValue);
            }
            catch
            {
                throw ThrowUtil.ArgumentOutOfRangeException(paramName);
            }
        }

        /// <summary>
        /// Verifies that the specified argument is positive.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="paramValue">The value.</param>
        internal static void ArgumentIsPositive(string paramName, int paramValue)
        {
            // The test is paramValue < 0, so 0 returns normally and -1 throws ArgumentException.
            if (paramValue < 0)
            {
                throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
            }
        }

        /// <summary>
        /// The overloads for each numeric type let callers pass long, double, decimal or short
        /// values without casting, and each applies the same below-zero test.
        /// </summary>
        internal static void ArgumentIsPositive(string paramName, long paramValue)
        {
            if (paramValue < 0)
            {
                throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
            }
        }

        internal static void ArgumentIsPositive(string paramName, double paramValue)
        {
            // NaN compares false with 0, so NaN passes; negative zero is not less than zero and
            // passes too.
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

        /// <summary>
        /// Verifies that the specified argument value is in range].
        /// </summary>
        /// <param name="low">The low index of range.</param>
        /// <param name="high">The high index of range.</param>
        /// <param name="paramValue">The parameter value.</param>
        /// <param name="paramName">The parameter name.</param>
        internal static void ArgumentInSpecificRange(int low, int high, int paramValue, string paramName)
        {
            // Both bounds are inclusive: with low 1 and high 10, the values 1 and 10 pass while 0
            // and 11 throw ArgumentOutOfRangeException. If low is greater than high, every value
            // fails.
            if (paramValue < low || paramValue > high)
            {
                throw ThrowUtil.ArgumentOutOfRangeException(paramName);
            }
        }
    }
}
