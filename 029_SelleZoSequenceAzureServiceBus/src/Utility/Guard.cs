/*
 * Argument checks that throw exceptions built by ThrowUtil. ArgumentNotNull rejects only null, and
 * ArgumentNotNullOrEmpty also rejects the empty string.
 */
using System;

namespace SelleZo.Sequence.AzureServiceBus.Utility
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
            // Only a length of zero fails here; a whitespace string such as " " passes.
            if (paramValue.Length == 0)
            {
                throw ThrowUtil.ArgumentException(Rs.ExAzureServiceBusArgumentMustNotBeEmpty, paramName);
            }
        }
    }
}
