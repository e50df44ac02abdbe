using System;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Argument checks that throw the standard argument exceptions.
    /// </summary>
    internal static class Guard
    {
        internal static void ArgumentNotNull(string paramName, object paramValue)
        {
            if (paramValue == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        internal static void ArgumentNotNullOrEmpty(string paramName, string paramValue)
        {
            ArgumentNotNull(paramName, paramValue);
            if (paramValue.Length == 0)
            {
                throw new ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty.Replace("{argumentName}", paramName), paramName);
            }
        }

        internal static void ArgumentNotEmpty(string paramName, Guid paramValue)
        {
            if (paramValue == Guid.Empty)
            {
                throw new ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty.Replace("{argumentName}", paramName), paramName);
            }
        }

        internal static void ArgumentIsOfType(string paramName, Type type, object paramValue)
        {
            ArgumentIsOfType(paramName, type, paramValue, false);
        }

        /// <summary>
        /// With skipIfNull a null value passes; otherwise null throws before the type check.
        /// </summary>
        internal static void ArgumentIsOfType(string paramName, Type type, object paramValue, bool skipIfNull)
        {
            if (paramValue == null && skipIfNull)
            {
                return;
            }
            ArgumentNotNull(paramName, paramValue);
            if (!type.IsAssignableFrom(paramValue.GetType()))
            {
                throw new ArgumentException(Rs.ExArgumentMustBeOfType.Replace("{argumentName}", paramName).Replace("{typeName}", type.FullName), paramName);
            }
        }

        internal static void ArgumentIsIntegerAndNotNegative(string paramName, int paramValue)
        {
            if (paramValue < 0)
            {
                throw new ArgumentOutOfRangeException(paramName, Rs.ExCommonArgumentIsPositive.Replace("{argumentName}", paramName));
            }
        }
    }
}
