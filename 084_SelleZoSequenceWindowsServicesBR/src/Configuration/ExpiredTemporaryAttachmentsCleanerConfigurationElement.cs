/*
 * Settings for the expired temporary attachments cleaner: the IExpiredTemporaryAttachmentsCleaner
 * type to create, a non-negative interval and a required expiration period.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class ExpiredTemporaryAttachmentsCleanerConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassTypeValidator(typeof(IExpiredTemporaryAttachmentsCleaner))]
        [TypeConverter(typeof(TypeNameConverter))]
        public Type Type
        {
            get { return (Type)base["type"]; }
            set { base["type"] = value; }
        }

        [ConfigurationProperty("interval", IsRequired = true)]
        [IntegerValidator(MinValue = 0)]
        public int Interval
        {
            get { return (int)base["interval"]; }
            set { base["interval"] = value; }
        }

        /// <summary>
        /// TimeSpanConverter parses the standard TimeSpan text form, so "1.12:00:00" gives one day
        /// and twelve hours and "00:30:00" gives thirty minutes; text that is not a valid TimeSpan
        /// makes loading fail.
        /// </summary>
        [ConfigurationProperty("expirationPeriod", IsRequired = true)]
        [TypeConverter(typeof(TimeSpanConverter))]
        public TimeSpan ExpirationPeriod
        {
            get { return (TimeSpan)base["expirationPeriod"]; }
            set { base["expirationPeriod"] = value; }
        }
    }
}
