using System;
using System.ComponentModel;
using System.Configuration;

namespace SelleZo.Sequence.Jobs.Distribution.Configuration
{
    public sealed class JobsDistributionTimingOptionsElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets the heartbeat interval.
        /// </summary>
        /// <value>The heartbeat interval.</value>
        [ConfigurationProperty("heartbeatMonitorInterval", IsRequired = false, DefaultValue = "00:00:01"),
         TimeSpanValidator(MinValueString = "00:00:01"),
         TypeConverter(typeof(TimeSpanConverter))]
        public TimeSpan HeartbeatMonitorInterval
        {
            get { return (TimeSpan)this["heartbeatMonitorInterval"]; }
            set { this["heartbeatMonitorInterval"] = value; }
        }

        /// <summary>
        /// Gets or sets the heartbeat timeout.
        /// </summary>
        /// <value>The heartbeat timeout.</value>
        [ConfigurationProperty("heartbeatTimeout", IsRequired = false, DefaultValue = "00:01:00"),
         TimeSpanValidator(MinValueString = "00:00:01"),
         TypeConverter(typeof(TimeSpanConverter))]
        public TimeSpan HeartbeatTimeout
        {
            get { return (TimeSpan)this["heartbeatTimeout"]; }
            set { this["heartbeatTimeout"] = value; }
        }

        /// <summary>
        /// Gets or sets the election timeout.
        /// </summary>
        /// <value>The election timeout.</value>
        [ConfigurationProperty("electionTimeout", IsRequired = false, DefaultValue = "00:00:05"),
         TimeSpanValidator(MinValueString = "00:00:01"),
         TypeConverter(typeof(TimeSpanConverter))]
        public TimeSpan ElectionTimeout
        {
            get { return (TimeSpan)this["electionTimeout"]; }
            set { this["electionTimeout"] = value; }
        }

        /// <summary>
        /// Gets or sets the retry send message interval.
        /// </summary>
        /// <value>The retry send message interval.</value>
        [ConfigurationProperty("retrySendMessageInterval", IsRequired = false, DefaultValue = "00:00:02"),
         TimeSpanValidator(MinValueString = "00:00:01"),
         TypeConverter(typeof(TimeSpanConverter))]
        public TimeSpan RetrySendMessageInterval
        {
            get { return (TimeSpan)this["retrySendMessageInterval"]; }
            set { this["retrySendMessageInterval"] = value; }
        }

        /// <summary>
        /// To the timing options.
        /// </summary>
        /// <returns></returns>
        public TimingOptions ToTimingOptions()
        {
            return new TimingOptions(HeartbeatMonitorInterval, HeartbeatTimeout, ElectionTimeout, RetrySendMessageInterval);
        }
    }
}
