/*
 * Holds the settings of one worker element: the implementing type, which must implement or derive
 * from IClosedInstancesSeparator, a repeat interval, a page size, and a daily start and stop time,
 * all five required.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads;


namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class ClosedInstancesSeparatorThreadConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassTypeValidator(typeof(IClosedInstancesSeparator))]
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

        [ConfigurationProperty("pageSize", IsRequired = true)]
        [IntegerValidator(MinValue = 0)]
        public int PageSize
        {
            get { return (int)base["pageSize"]; }
            set { base["pageSize"] = value; }
        }

        /// <summary>
        /// Accepts either an empty string or a 24-hour time written as HH:mm with two digits each,
        /// from 00:00 to 23:59; for example 07:30 passes, while 7:30 and 24:00 fail when the
        /// section loads.
        /// </summary>
        [ConfigurationProperty("startAt", IsRequired = true)]
        [RegexStringValidator("(^$)|(^([0-1][0-9]|[2][0-3]):([0-5][0-9])$)")]
        public string StartAt
        {
            get { return (string)base["startAt"]; }
            set { base["startAt"] = value; }
        }

        /// <summary>
        /// Uses the same pattern as StartAt, so an empty value is accepted here too.
        /// </summary>
        [ConfigurationProperty("stopAt", IsRequired = true)]
        [RegexStringValidator("(^$)|(^([0-1][0-9]|[2][0-3]):([0-5][0-9])$)")]
        public string StopAt
        {
            get { return (string)base["stopAt"]; }
            set { base["stopAt"] = value; }
        }
    }
}
