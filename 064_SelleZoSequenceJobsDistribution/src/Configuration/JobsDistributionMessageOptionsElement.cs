/*
 * Configuration element that holds a station's retry limit for sending messages, read from the
 * maxSendMessageRetries attribute.
 */
using System.ComponentModel;
using System.Configuration;

namespace SelleZo.Sequence.Jobs.Distribution.Configuration
{
    public sealed class JobsDistributionMessageOptionsElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets the send message retries.
        /// </summary>
        /// <value>The send message retries.</value>
        [ConfigurationProperty("maxSendMessageRetries", IsRequired = false, DefaultValue = 3),
         IntegerValidator(MinValue = 1),
         TypeConverter(typeof(Int32Converter))]
        public int MaxSendMessageRetries
        {
            // The value is 3 when the attribute is absent, and the validator rejects values below
            // 1.
            get { return (int)this["maxSendMessageRetries"]; }
            set { this["maxSendMessageRetries"] = value; }
        }
    }
}
