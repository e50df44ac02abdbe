/*
 * Argument checks that throw through ThrowUtil when a value is null, empty, of the wrong type,
 * negative or out of range; each method simply returns when its check passes.
 */
using System;
using SelleZo.Sequence.Jobs.Listeners.Email.Design;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Utility
{
    static class Guard
    {
        internal static void ArgumentNotNull(string paramName, object paramValue)
        {
            if (null == paramValue)
                throw ThrowUtil.ArgumentNullException(paramName);
        }

        /// <summary>
        /// Null and empty give different exceptions: ArgumentNullException first, then
        /// ArgumentException with a resource message. Whitespace such as " " passes.
        /// </summary>
        internal static void ArgumentNotNullOrEmpty(string paramName, string paramValue)
        {
            if (paramValue == null)
                throw ThrowUtil.ArgumentNullException(paramName);
            if (paramValue.Length == 0)
                throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty, paramName);
        }

        /// <summary>
        /// Fails on a null or zero-length array, then applies the string check to each element, so
        /// { "a", "" } throws on the second element.
        /// </summary>
        internal static void ArgumentNotNullOrEmpty(string paramName, string[] paramValues)
        {
            if (paramValues == null)
                throw ThrowUtil.ArgumentNullException(paramName);
            if (paramValues.Length == 0)
                throw ThrowUtil.ArgumentArrayEmpty(paramName);

            foreach (string value in paramValues)
                ArgumentNotNullOrEmpty("paramName", value);
        }

        internal static void ArgumentNotEmpty(string paramName, Guid paramValue)
        {
            if (paramValue == Guid.Empty)
                throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty, paramName);
        }

        internal static void ArgumentIsOfType(string paramName, Type type, object paramValue)
        {
            ArgumentIsOfType(paramName, type, paramValue, false);
        }

        /// <summary>
        /// With skipIfNull true a null value passes; otherwise null throws ArgumentNullException
        /// before the type test. The test uses IsAssignableFrom, so a derived class or an
        /// implementing class also passes.
        /// </summary>
        internal static void ArgumentIsOfType(string paramName, Type type, object paramValue, bool skipIfNull)
        {
            if (null == paramValue && skipIfNull)
            {
                return;
            }
            ArgumentNotNull(paramName, paramValue);
            if (!type.IsAssignableFrom(paramValue.GetType()))
                throw ThrowUtil.ArgumentMustBeOfType(paramName, type);
        }

        /// <summary>
        /// Succeeds whenever Convert.ToInt64 accepts the value, for example "42" or 3.0. Any
        /// conversion failure, including overflow or an unparsable string, becomes
        /// ArgumentOutOfRangeException carrying the parameter name.
        /// </summary>
        internal static void ArgumentIsIntegerAndNotNegative(string paramName, object paramValue)
        {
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
        /// Rejects only values below zero, so 0 passes; the long, double, decimal and short
        /// overloads below follow the same rule.
        /// </summary>
        internal static void ArgumentIsPositive(string paramName, int paramValue)
        {
            if (paramValue < 0)
                throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
        }
        
        internal static void ArgumentIsPositive(string paramName, long paramValue)
        {
            if (paramValue < 0)
                throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
        }

        internal static void ArgumentIsPositive(string paramName, double paramValue)
        {
            if (paramValue < 0)
                throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
        }

        internal static void ArgumentIsPositive(string paramName, decimal paramValue)
        {
            if (paramValue < 0)
                throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
        }

        internal static void ArgumentIsPositive(string paramName, short paramValue)
        {
            if (paramValue < 0)
                throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentIsPositive, paramName);
        }

        /// <summary>
        /// Both bounds are inclusive: with low 1 and high 10, the values 1 and 10 pass, while 0 or
        /// 11 throw.
        /// </summary>
        internal static void ArgumentInSpecificRange(int low, int high, int paramValue, string paramName)
        {
            if (paramValue < low || paramValue > high)
                throw ThrowUtil.ArgumentOutOfRangeException(paramName);
        }
    }
}
