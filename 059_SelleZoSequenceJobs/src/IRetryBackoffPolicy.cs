namespace SelleZo.Sequence.Jobs
{
    using System;

    /// <summary>
    /// Provides the mechanism to retry failed operations based on generic backoff algorithms.
    /// </summary>
    public interface IRetryBackoffPolicy
    {
        /// <summary>
        /// Gets the next retry backoff.
        /// </summary>
        /// <param name="retryCount">The retry attempt count.</param>
        /// <param name="lastError">An error that occured on last retry.</param>
        /// <returns>A <see cref="TimeSpan"/> object that indicates the next backoff, or <c>null</c> if no need any backoff.</returns>
        TimeSpan? GetNextBackoff(int retryCount, Exception lastError);
    }
}
