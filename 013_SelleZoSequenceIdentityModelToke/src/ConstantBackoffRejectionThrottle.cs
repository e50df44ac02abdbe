using System;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// A very simple throttle that lets only the first call within a period 
    /// of 30s (default) be accepted and all other calls be rejected. A more complex implementation
    /// might allow for a back off period to grow over time if continuous calls are being
    /// made within the current frame.
    /// </summary>
    public class ConstantBackoffRejectionThrottle : IRejectionThrottle
    {
        /// <summary>
        /// The back off bucket size
        /// </summary>
        int backoffMilliseconds;

        /// <summary>
        /// When does the current back off bucket expire?
        /// </summary>
        DateTime backOffExpiry = DateTime.MinValue;

        /// <summary>
        ///  The time of the last rejeciton.
        /// </summary>
        DateTime lastRejectTime = DateTime.MinValue;

        /// <summary>
        /// The date time service provider.
        /// </summary>
        IDateTimeServiceProvider dateTimeServiceProvider;

        /// <summary>
        /// An object for locking
        /// </summary>
        object lockObject = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dateTimeServiceProvider"> An <see cref="IDateTimeServiceProvider"/></param>
        /// <param name="backoffMilliseconds"> The back-off window. If multiple calls are made to ShouldReject() within this <paramref name="backoffMilliseconds"/>
        /// only the first call will be accepted. Default is 30000.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException"> If <paramref name="backoffMilliseconds"/> le 0. </exception>
        /// <exception cref="ArgumentNullException"> id <paramref name="dateTimeServiceProvider"/> is null. </exception>
        public ConstantBackoffRejectionThrottle(IDateTimeServiceProvider dateTimeServiceProvider, int backoffMilliseconds = 30000)
        {
            // Zero or negative windows are rejected, because they would let every call through.
            if (backoffMilliseconds <= 0)
            {
                throw new ArgumentOutOfRangeException("backoffMilliseconds");
            }

            this.backoffMilliseconds = backoffMilliseconds;
            this.dateTimeServiceProvider = dateTimeServiceProvider ?? throw new ArgumentNullException("dateTimeServiceProvider");
        }

        /// <summary>
        /// Returns true is either calls to this method being made within the constant back-off window or if
        /// the back-off semaphore or lock is being used by the caller
        /// </summary>
        /// <returns>
        /// A boolean value indicating that the call should be rejected or not.
        /// </returns>
        public bool ShouldReject()
        {
            DateTime now = dateTimeServiceProvider.DateTimeNow;

            lock (lockObject)
            {
                // MinValue marks the throttle as never used, so the very first call is always
                // accepted.
                if (backOffExpiry == DateTime.MinValue || backOffExpiry < now)
                {
                    // Each accepted call opens a new window. With the default 30000 ms, a call at
                    // 10:00:00 is accepted, and calls up to 10:00:30 are rejected. Rejected calls
                    // do not extend the window.
                    backOffExpiry = now.AddMilliseconds(backoffMilliseconds);
                    return false;
                }

                // This value is recorded only and is not read anywhere in this class.
                lastRejectTime = now;
                return true;
            }
        }
    }
}
