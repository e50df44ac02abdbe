/*
 * Configuration element for one subscriber thread: its subscriber type, id, timeout and retry
 * count. Each property reads and writes the underlying ConfigurationElement bag by attribute name.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.WindowsServices.Subscription.BuiltinTherads;

namespace SelleZo.Sequence.WindowsServices.Subscription.Configuration
{
    public class SubscriberThreadConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// The attribute is required and is the collection key. It must name a type assignable to
        /// ISubscriber. TypeNameConverter turns the type name string into a Type when configuration
        /// loads.
        /// </summary>
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassTypeValidator(typeof(ISubscriber))]
        [TypeConverter(typeof(TypeNameConverter))]
        public Type Type
        {
            get { return (Type)this["type"]; }
            set { this["type"] = value; }
        }

        /// <summary>
        /// Required. The attribute value must parse as a Guid, or loading the configuration fails.
        /// </summary>
        [ConfigurationProperty("id", IsRequired = true)]
        public Guid Id
        {
            get { return (Guid)this["id"]; }
            set { this["id"] = value; }
        }

        [ConfigurationProperty("timeout", IsRequired = true)]
        public int Timeout
        {
            get { return (int)this["timeout"]; }
            set { this["timeout"] = value; }
        }

        /// <summary>
        /// Optional, with a default of 2. A configured value below 1 is rejected when validated.
        /// </summary>
        [ConfigurationProperty("retryAttempts", IsRequired = false, DefaultValue = 2)]
        [IntegerValidator(MinValue = 1)]
        public int RetryAttempts
        {
            get { return (int)this["retryAttempts"]; }
            set { this["retryAttempts"] = value; }
        }
    }
}
