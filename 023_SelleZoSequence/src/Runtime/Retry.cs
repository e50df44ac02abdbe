using System;
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Threading;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Runtime {
	// Offers key features of the transient fault handling framework:
	//  - Retry execution mechanism ineracting with pluggable detection strategies and retry policies
	//  - Helpers to access the most common backof policies
	public sealed class Retry {

		// Constructors area

		private Retry(IRetryBackoffPolicy backoffPolicy, IRetryErrorDetectionPolicy errorPolicy) {
			Guard.ArgumentNotNull("backoffPolicy", backoffPolicy);
			Guard.ArgumentNotNull("errorPolicy", errorPolicy);

			this.backoffPolicy = backoffPolicy;
			this.errorPolicy = errorPolicy;
		}

		// Public properties area

		// Backoff policy with exponentially growing interval.
		public static IRetryBackoffPolicy ExponentialRetryBackoff {
			get { return exponentialRetryBackoff; }
		}

        // Backoff policy with fixed interval.
        public static IRetryBackoffPolicy FixedRetryBackoff {
            get { return fixedRetryBackoff; }
        }
		
        // No-backoff policy equal to no retry.
		public static IRetryBackoffPolicy NoRetryBackoff {
			get { return noRetryBackoff; }
		}

		// Catch-all strategy for detection of transient conditions
		public static IRetryErrorDetectionPolicy CatchAllRetryErrorDetection {
			get { return catchAllRetryErrorDetection; }
		}

		// Public methods area

		// Creates your own policy by defining backof and strategy
		public static Retry Create(IRetryBackoffPolicy backoffPolicy, IRetryErrorDetectionPolicy errorPolicy) {
			return new Retry(backoffPolicy, errorPolicy);
		}

		// Standard version of execution mechanism for calls that do not return values
		//
		// Calls user-defined function typically wrapping any call that might suffer from transient condition
		// thus emanating an exception defined by the detection strategy. This method works with all the other
		// modules of the framework. The call is retried based on defined backoff and detection policies. These
		// policies are designed to be complementary in order to reach the higher flexibility.
		//
		// See backoff policies for retry timelines.
		//
		// *param name="func">User-defined function to be executed.
		// *returns>Value returned by the user-defined function. This method passes it transparently to the caller.
		public TResult Execute<TResult>(Func<TResult> func) {
			Guard.ArgumentNotNull("func", func);

			int retryCount = 0;
			TResult result;
			TimeSpan? timeout;

			for (; ; ) {
				try {
					result = func();
					break;
				}
				catch (Exception exception) {
					// Is it transient error? If not - pass outside.
					if (!IsTransientError(exception, errorPolicy))
						throw;

					// Is retry count expired or timeout is negative? If so - pass outside.
					timeout = backoffPolicy.GetNextBackoff(retryCount++, exception);
					// A null timeout means the policy has run out of retries; the rethrow keeps
					// the original stack trace.
					if (!timeout.HasValue || timeout < TimeSpan.Zero)
						throw;
				}

				// Sleeping happens outside the catch so the exception is released before waiting.
				Thread.Sleep(timeout.Value);
			}

			return result;
		}

		/// <summary>
		/// Walks the InnerException chain, so a transient error wrapped in another exception still
		/// counts as transient.
		/// </summary>
		private static bool IsTransientError(Exception error, IRetryErrorDetectionPolicy errorPolicy) {
			// Is exception transient?
			if (errorPolicy.IsTransient(error))
				return true;

			// Is inner exception transient?
			error = error.InnerException;
			if (error != null)
				return IsTransientError(error, errorPolicy);

			return false;
		}

		// Backoff policies

		internal static readonly TimeSpan DefaultMinBackoff = TimeSpan.FromSeconds(0);
		/// <summary>
		/// Caps the exponential wait at 30 seconds however many retries have passed.
		/// </summary>
		internal static readonly TimeSpan DefaultMaxBackoff = TimeSpan.FromSeconds(30);
		internal static readonly TimeSpan DefaultDeltaBackoff = TimeSpan.FromSeconds(1);
		internal static readonly TimeSpan DefaultBackoff = TimeSpan.FromSeconds(1);
		/// <summary>
		/// With ten retries, a call runs at most eleven times before the last error is rethrown.
		/// </summary>
		internal static readonly int DefaultMaxRetryCount = 10;

		private static readonly IRetryBackoffPolicy exponentialRetryBackoff = new ExponentialRetryBackoffPolicy();
        private static readonly IRetryBackoffPolicy fixedRetryBackoff = new FixedRetryBackoffPolicy();
		private static readonly IRetryBackoffPolicy noRetryBackoff = new NoRetryBackoffPolicy();

		// Represents interval growing exponentially
		public sealed class ExponentialRetryBackoffPolicy : IRetryBackoffPolicy {

			// Constructors area

			public ExponentialRetryBackoffPolicy() :
				this(DefaultMaxRetryCount, DefaultMinBackoff, DefaultMaxBackoff, DefaultDeltaBackoff) { }

			/// <summary>
			/// Stored as milliseconds because the delay arithmetic is done in double.
			/// </summary>
			public ExponentialRetryBackoffPolicy(int maxRetryCount, TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff) {
				this.maxRetryCount = maxRetryCount;
				this.minBackoff = minBackoff.TotalMilliseconds;
				this.maxBackoff = maxBackoff.TotalMilliseconds;
				this.deltaBackoff = deltaBackoff.TotalMilliseconds;
			}

			// Interface methods area

			public TimeSpan? GetNextBackoff(int retryCount, Exception lastError) {
				// If reached max count, let prevoius error bubble up
				if (retryCount >= maxRetryCount)
					return null;

				// A new Random per call is seeded from the clock, so calls close together may draw
				// the same jitter.
				Random random = new Random();
				// Example with the defaults: retry 0 waits 0 ms, retry 1 waits 800 to 1199 ms,
				// retry 3 waits seven times that; the wait is capped at maxBackoff.
				double timeout = minBackoff + (Math.Pow(2.0, retryCount) - 1.0) * random.Next((int)(deltaBackoff * 0.8), (int)(deltaBackoff * 1.2));

				return timeout > maxBackoff ? TimeSpan.FromMilliseconds(maxBackoff) : TimeSpan.FromMilliseconds(timeout);
			}

			// Private area

			private int maxRetryCount;
			private double minBackoff;
			private double maxBackoff;
			private double deltaBackoff;
		}

        // Represents fixed interval
		public sealed class FixedRetryBackoffPolicy : IRetryBackoffPolicy {

			// Constructors area

			public FixedRetryBackoffPolicy() :
                this(DefaultMaxRetryCount, DefaultBackoff) { }

			public FixedRetryBackoffPolicy(int maxRetryCount, TimeSpan backoff) {
				this.maxRetryCount = maxRetryCount;
				this.backoff = backoff;
			}

			// Interface methods area

			public TimeSpan? GetNextBackoff(int retryCount, Exception lastError) {
				// If reached max count, let prevoius error bubble up
				if (retryCount >= maxRetryCount)
					return null;

				// The same interval for every attempt until maxRetryCount attempts have been made.
				return backoff;
			}

			// Private area

			private int maxRetryCount;
            private TimeSpan backoff;
		}

		// Represents 'zero' interval useful for quite well defined system level scenarios, e.g. timing out or dead net connection.
		public sealed class NoRetryBackoffPolicy : IRetryBackoffPolicy {

			// Interface methods area

			public TimeSpan? GetNextBackoff(int retryCount, Exception lastError) {
				// Always null!
				return null;
			}
		}

		// Error detection policies

		// Represents catch-all strategy for pluggable usage when no in-vendor special information present about transient exceptions.
		public sealed class CatchAllRetryErrorDetectionPolicy : IRetryErrorDetectionPolicy {
			// Interface methods area

			public bool IsTransient(Exception error) {
				// Always true regardless of the error passed in
				return true;
			}
		}

		// Represents user-defined delegate type method for pluggable usage when no in-vendor special information present about transient exceptions.
		public sealed class RetryErrorDetectionPolicy : IRetryErrorDetectionPolicy {

			// Constractors area

			public RetryErrorDetectionPolicy(Func<Exception, bool> callback) {
				Guard.ArgumentNotNull("callback", callback);
				this.callback = callback;
			}

			// Interface methods area

			public bool IsTransient(Exception error) {
				// The callback's answer decides alone; an exception it throws leaves Execute
				// unhandled.
				return callback(error);
			}

			// Private area

			private readonly Func<Exception, bool> callback;
		}

		// Configuration properties area

		private static readonly IRetryErrorDetectionPolicy catchAllRetryErrorDetection = new CatchAllRetryErrorDetectionPolicy();

		// Private fields area

		private IRetryBackoffPolicy backoffPolicy;
		private IRetryErrorDetectionPolicy errorPolicy;
	}
}
