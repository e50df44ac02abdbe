/*
 * Holds the timing settings for station messaging and validates them once at construction. The
 * defaults are a 1-second heartbeat monitor interval, a 1-minute heartbeat timeout, a 5-second
 * election timeout and a 2-second retry interval.
 */
using System;
using JetBrains.Annotations;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [PublicAPI]
    public sealed class TimingOptions
    {
        public TimeSpan HeartbeatMonitorInterval { get; }
        public TimeSpan HeartbeatTimeout { get; }
        public TimeSpan ElectionTimeout { get; }
        public TimeSpan RetrySendMessageInterval { get; }

        /// <summary>
        /// How long a station waits for an answer to its leader query: the election timeout.
        /// </summary>
        public TimeSpan LeaderQueryResponseTimeout => this.ElectionTimeout;

        /// <summary>
        /// Built once and shared; its values satisfy the validation below.
        /// </summary>
        public static TimingOptions Default { get; } = new TimingOptions(TimeSpan.FromSeconds(1), TimeSpan.FromMinutes(1), TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(2));

        public TimingOptions(TimeSpan heartbeatMonitorInterval, TimeSpan heartbeatTimeout, TimeSpan electionTimeout, TimeSpan retrySendMessageInterval)
        {
            // The retry interval is stored unchecked; the other three must be positive, and the
            // heartbeat timeout must exceed the monitor interval.
            this.ValidateInput(heartbeatMonitorInterval, heartbeatTimeout, electionTimeout);

            this.HeartbeatMonitorInterval = heartbeatMonitorInterval;
            this.HeartbeatTimeout = heartbeatTimeout;
            this.ElectionTimeout = electionTimeout;
            this.RetrySendMessageInterval = retrySendMessageInterval;
        }

        private void ValidateInput(TimeSpan heartbeatMonitorInterval, TimeSpan heartbeatTimeout, TimeSpan electionTimeout)
        {
            EnsurePositive(heartbeatMonitorInterval, nameof(heartbeatMonitorInterval));
            EnsurePositive(heartbeatTimeout, nameof(heartbeatTimeout));

            // Strictly greater: a 2-second interval with a 2-second timeout throws, while a
            // 3-second timeout passes.
            if (heartbeatTimeout <= heartbeatMonitorInterval)
                throw new ArgumentException("Heartbeat's Timeout must be greater than Monitor interval.");

            EnsurePositive(electionTimeout, nameof(electionTimeout));
        }

        private static void EnsurePositive(TimeSpan timeSpan, string paramName)
        {
            // Zero is rejected as well as negative spans, and the exception names the offending
            // parameter.
            if (timeSpan <= TimeSpan.Zero)
                throw new ArgumentException($"{nameof(TimeSpan)} must be greater than zero", paramName);
        }
    }
}
