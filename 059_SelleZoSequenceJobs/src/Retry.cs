namespace SelleZo.Sequence.Jobs
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Utility;

    /// <summary>
    /// Retry class for configuring retry behaviors.
    /// </summary>
    public sealed class Retry
    {
        // Minimal backoff is small to promote the immediate retry for 'not‐quite‐dead' failures
        // which work out in milliseconds and are more frequent than resilience events.
        internal static readonly TimeSpan DefaultMinBackoff = TimeSpan.FromSeconds(0);

        // Max backoff is relatively small to ensure jobs proceed
        // as soon as possible after the service becomes available.
        internal static readonly TimeSpan DefaultMaxBackoff = TimeSpan.FromSeconds(30);

        // Delta is relatively small to add a small amount of variation to the retry.
        internal static readonly TimeSpan DefaultDeltaBackoff = TimeSpan.FromSeconds(1);

        // Default backoff is one second.
        internal static readonly TimeSpan DefaultBackoff = TimeSpan.FromSeconds(1);

        // 10 retries result in ~30s of max backoff when using exponential backoff.
        internal static readonly int DefaultMaxRetryCount = 10;

        /// <summary>
        /// These are shared single instances without per-call state, so one of each serves every
        /// Retry.
        /// </summary>
        private static readonly IRetryBackoffPolicy exponentialRetryBackoff = new ExponentialRetryBackoffPolicy();
        private static readonly IRetryBackoffPolicy fixedRetryBackoff = new FixedRetryBackoffPolicy();
        private static readonly IRetryBackoffPolicy noRetryBackoff = new NoRetryBackoffPolicy();
        private static readonly IRetryErrorDetectionPolicy catchAllRetryErrorDetection = new CatchAllRetryErrorDetectionPolicy();

        private IRetryBackoffPolicy backoffPolicy;
        private IRetryErrorDetectionPolicy errorPolicy;

        /// <summary>
        /// Both policies are required. A null for either one throws at creation.
        /// </summary>
        private Retry(IRetryBackoffPolicy backoffPolicy, IRetryErrorDetectionPolicy errorPolicy)
        {
            Guard.ArgumentNotNull(nameof(backoffPolicy), backoffPolicy);
            Guard.ArgumentNotNull(nameof(errorPolicy), errorPolicy);

            this.backoffPolicy = backoffPolicy;
            this.errorPolicy = errorPolicy;
        }

        /// <summary>
        /// Gets a policy that implements an increasing backoff period between retries.
        /// </summary>
        /// <value>
        /// The <see cref="ExponentialRetryBackoffPolicy" /> instance.
        /// </value>
        public static IRetryBackoffPolicy ExponentialRetryBackoff
        {
            get { return exponentialRetryBackoff; }
        }

        /// <summary>
        /// Gets a policy that implements a fixed backoff period between retries.
        /// </summary>
        /// <value>
        /// The <see cref="FixedRetryBackoffPolicy" /> instance.
        /// </value>
        public static IRetryBackoffPolicy FixedRetryBackoff
        {
            get { return fixedRetryBackoff; }
        }

        /// <summary>
        /// Gets a policy that doesn't implement a backoff period between retries.
        /// </summary>
        /// <value>
        /// The <see cref="NoRetryBackoffPolicy" /> instance.
        /// </value>
        public static IRetryBackoffPolicy NoRetryBackoff
        {
            get { return noRetryBackoff; }
        }

        /// <summary>
        /// Gets a policy that catches all exceptions and retries.
        /// </summary>
        /// <value>
        /// The <see cref="CatchAllRetryErrorDetectionPolicy" /> instance.
        /// </value>
        public static IRetryErrorDetectionPolicy CatchAllRetryErrorDetection
        {
            get { return catchAllRetryErrorDetection; }
        }

        /// <summary>
        /// Creates a retry instance with the
        /// specified backoff and error detection policy.
        /// </summary>
        /// <param name="backoffPolicy">The backoff policy.</param>
        /// <param name="errorPolicy">The error detection policy.</param>
        /// <returns>The retry instance.</returns>
        public static Retry Create(IRetryBackoffPolicy backoffPolicy, IRetryErrorDetectionPolicy errorPolicy)
        {
            return new Retry(backoffPolicy, errorPolicy);
        }

        /// <summary>
        /// Implements the retry logic for a function.
        /// </summary>
        /// <typeparam name="TResult">The type of the function result.</typeparam>
        /// <param name="func">The function to retry.</param>
        /// <returns>The result of the function.</returns>
        public TResult Execute<TResult>(Func<TResult> func)
        {
            Guard.ArgumentNotNull(nameof(func), func);

            var retryCount = 0;

            while (true)
            {
                try
                {
                    // Only exceptions are retried. A returned value is never retried, whatever it
                    // is.
                    return func();
                }
                catch (Exception error)
                {
                    // The whole InnerException chain is checked, so a transient error wrapped in
                    // another exception is still retried.
                    if (!IsTransientError(error, this.errorPolicy))
                    {
                        throw;
                    }

                    // The first call passes 0, so the policy sees 0, 1, 2 and so on. With the
                    // default limit of 10, this gives 10 retries, or 11 calls in all.
                    var backoff = this.backoffPolicy.GetNextBackoff(retryCount++, error);

                    // A null or negative backoff ends the retries. The current error is rethrown
                    // with its original stack.
                    if (!backoff.HasValue || (backoff < TimeSpan.Zero))
                    {
                        throw;
                    }

                    // This blocks the calling thread, and no cancellation is observed here.
                    Thread.Sleep(backoff.Value);
                }
            }
        }

        /// <summary>
        /// Implements the retry logic for an asynchronous operation.
        /// </summary>
        /// <param name="func">The function to retry.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task that represents the operation.</returns>
        public async Task ExecuteAsync(Func<Task> func, CancellationToken cancellationToken)
        {
            var retryCount = 0;

            while (true)
            {
                try
                {
                    // ConfigureAwait(false) keeps continuations off the caller's context.
                    await func().ConfigureAwait(false);

                    // Exit retry loop.
                    break;
                }
                catch (Exception error)
                {
                    // Once cancellation is requested, the failure is reported as cancellation
                    // instead of the original error.
                    cancellationToken.ThrowIfCancellationRequested();

                    if (!IsTransientError(error, this.errorPolicy))
                    {
                        throw;
                    }

                    var backoff = this.backoffPolicy.GetNextBackoff(retryCount++, error);

                    if (!backoff.HasValue || (backoff < TimeSpan.Zero))
                    {
                        throw;
                    }

                    // Cancellation during the wait ends the loop with a TaskCanceledException.
                    await Task.Delay(backoff.Value, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Implements the retry logic for a function.
        /// </summary>
        /// <typeparam name="TResult">The type of the function result.</typeparam>
        /// <param name="func">The function to retry.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result of the function.</returns>
        public async Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> func, CancellationToken cancellationToken)
        {
            var retryCount = 0;
            while (true)
            {
                try
                {
                    // Unlike the non-generic overload, the token is not checked before classifying
                    // the error. Cancellation is only seen during the delay.
                    return await func().ConfigureAwait(false);
                }
                catch (Exception error)
                {
                    if (!IsTransientError(error, this.errorPolicy))
                    {
                        throw;
                    }

                    var backoff = this.backoffPolicy.GetNextBackoff(retryCount++, error);

                    if (!backoff.HasValue || (backoff < TimeSpan.Zero))
                    {
                        throw;
                    }

                    await Task.Delay(backoff.Value, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Walks the InnerException chain until the policy accepts an error or the chain ends. For
        /// an AggregateException, only its first inner exception is followed.
        /// </summary>
        private static bool IsTransientError(Exception error, IRetryErrorDetectionPolicy errorPolicy)
        {
            if (errorPolicy.IsTransient(error))
            {
                return true;
            }

            error = error.InnerException;
            if (error != null)
            {
                return IsTransientError(error, errorPolicy);
            }

            return false;
        }

        /// <summary>
        /// Represents a policy implementing exponential increasing backoff between retries.
        /// </summary>
        public sealed class ExponentialRetryBackoffPolicy : IRetryBackoffPolicy
        {
            private int maxRetryCount;
            private double minBackoff;
            private double maxBackoff;
            private double deltaBackoff;

            /// <summary>
            /// Initializes a new instance of the <see cref="ExponentialRetryBackoffPolicy" /> class.
            /// </summary>
            public ExponentialRetryBackoffPolicy()
                : this(DefaultMaxRetryCount, DefaultMinBackoff, DefaultMaxBackoff, DefaultDeltaBackoff)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ExponentialRetryBackoffPolicy" /> class.
            /// </summary>
            /// <param name="maxRetryCount">The maximum number of retries.</param>
            /// <param name="minBackoff">The minimum backoff period between retries.</param>
            /// <param name="maxBackoff">The maximum backoff period between retries.</param>
            /// <param name="deltaBackoff">The time value that will be used to calculate a random delta in the exponential delay between retries.</param>
            public ExponentialRetryBackoffPolicy(int maxRetryCount, TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff)
            {
                this.maxRetryCount = maxRetryCount;
                // Values are stored in milliseconds as doubles for the exponential math below.
                this.minBackoff = minBackoff.TotalMilliseconds;
                this.maxBackoff = maxBackoff.TotalMilliseconds;
                this.deltaBackoff = deltaBackoff.TotalMilliseconds;
            }

            /// <summary>
            /// Gets the next backoff before retrying.
            /// </summary>
            /// <param name="retryCount">The number of the retry.</param>
            /// <param name="lastError">The last error.</param>
            /// <returns>The backoff, or <c>null</c> if retry count is greater than or equal to the value specified for the <see cref="ExponentialRetryBackoffPolicy.maxRetryCount" /> field.</returns>
            public TimeSpan? GetNextBackoff(int retryCount, Exception lastError)
            {
                if (retryCount < this.maxRetryCount)
                {
                    var random = new Random();

                    // The growth factor is 2^n - 1, and the random part lies between 0.8 and 1.2
                    // times delta, with the upper bound excluded. With the 1 s default, retry 0
                    // gives 0 ms, retry 3 gives 7 × 800..1199, that is 5600 to 8393 ms, and retry
                    // 5 gives about 31000 ms, which is then capped.
                    var delta = (Math.Pow(2.0, retryCount) - 1.0) * random.Next((int)(this.deltaBackoff * 0.8), (int)(this.deltaBackoff * 1.2));
                    // The minimum is added to the delta, and the total is capped at maxBackoff
                    // (30000 ms by default).
                    var interval = Math.Min(this.minBackoff + delta, this.maxBackoff);

                    return TimeSpan.FromMilliseconds(interval);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Represents a policy implementing a fixed backoff between retries.
        /// </summary>
        public sealed class FixedRetryBackoffPolicy : IRetryBackoffPolicy
        {
            private int maxRetryCount;
            private TimeSpan backoff;

            /// <summary>
            /// Initializes a new instance of the <see cref="FixedRetryBackoffPolicy" /> class.
            /// </summary>
            public FixedRetryBackoffPolicy()
                : this(DefaultMaxRetryCount, DefaultBackoff)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="FixedRetryBackoffPolicy" /> class.
            /// </summary>
            /// <param name="maxRetryCount">The maximum number of tries.</param>
            /// <param name="backoff">The backoff between retries.</param>
            public FixedRetryBackoffPolicy(int maxRetryCount, TimeSpan backoff)
            {
                this.maxRetryCount = maxRetryCount;
                this.backoff = backoff;
            }

            /// <summary>
            /// Gets the next backoff.
            /// </summary>
            /// <param name="retryCount">The retry count.</param>
            /// <param name="lastError">The last error.</param>
            /// <returns>The backoff if retry count is less than the specified <see cref="FixedRetryBackoffPolicy.maxRetryCount" /> field; otherwise, <c>null</c>.</returns>
            public TimeSpan? GetNextBackoff(int retryCount, Exception lastError)
            {
                // A count of 0 or less means no retries at all.
                if (retryCount < this.maxRetryCount)
                {
                    return this.backoff;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Represents a policy implementing no backoff between retries.
        /// </summary>
        public sealed class NoRetryBackoffPolicy : IRetryBackoffPolicy
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="NoRetryBackoffPolicy" /> class.
            /// </summary>
            public NoRetryBackoffPolicy()
            {
            }

            /// <summary>
            /// Gets a <c>null</c> backoff.
            /// </summary>
            /// <returns>Always a <c>null</c> backoff.</returns>
            public TimeSpan? GetNextBackoff(int retryCount, Exception lastError)
            {
                // Returning null makes Execute rethrow on the first failure.
                return null;
            }
        }

        /// <summary>
        /// Represents a policy that catches all exceptions and retries.
        /// </summary>
        public sealed class CatchAllRetryErrorDetectionPolicy : IRetryErrorDetectionPolicy
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CatchAllRetryErrorDetectionPolicy" /> class.
            /// </summary>
            public CatchAllRetryErrorDetectionPolicy()
            {
            }

            /// <summary>
            /// Determines whether the specified error indicates a transient error.
            /// </summary>
            /// <param name="error">The error to check.</param>
            /// <returns>Always <c>true</c>.</returns>
            public bool IsTransient(Exception error)
            {
                // Every exception counts as transient, so the backoff policy alone decides when to
                // stop.
                return true;
            }
        }
    }
}
