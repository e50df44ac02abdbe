/*
 * Provides argument checks that throw the exceptions built by ThrowUtil. ArgumentIsOfType checks
 * for null before checking the type, and ArgumentNotNullOrEmpty reports null and empty strings as
 * two different errors.
 */
using System;

namespace SelleZo.Sequence.Activities.Utility
{
    internal static class Guard
    {
        #region Methods
        internal static void ArgumentNotNull(string paramName, object paramValue)
        {
            if (paramValue == null)
            {
                throw ThrowUtil.ArgumentNullException(paramName);
            }
        }

        /// <summary>
        /// The check uses the runtime type of the value, so an instance of a derived class or of an
        /// implementing type passes when type is its base or interface.
        /// </summary>
        internal static void ArgumentIsOfType(string paramName, Type type, object paramValue)
        {
            ArgumentNotNull(paramName, paramValue);
            // Throws when the value is not assignable to the given type.
            if (!type.IsAssignableFrom(paramValue.GetType()))
            {
                throw ThrowUtil.ArgumentMustBeOfType(paramName, type);
            }
        }

        internal static void ArgumentNotNullOrEmpty(string paramName, string paramValue)
        {
            if (paramValue == null)
            {
                throw ThrowUtil.ArgumentNullException(paramName);
            }
            // Only a zero length counts as empty here, so a string holding only whitespace, such
            // as " ", passes.
            if (paramValue.Length == 0)
            {
                throw ThrowUtil.ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty, paramName);
            }
        }
        #endregion
    }
}
