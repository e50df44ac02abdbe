/*
 * Gives the next delay as a nullable TimeSpan from the retry count and the last exception.
 */
using System;

namespace SelleZo.Sequence.Runtime
{
    public interface IRetryBackoffPolicy
    {
        TimeSpan? GetNextBackoff(int retryCount, Exception lastError);
    }
}
