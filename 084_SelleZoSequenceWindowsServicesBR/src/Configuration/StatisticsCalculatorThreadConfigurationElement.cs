/*
 * Configuration element for a statistics calculator thread: a required key type, converted from a
 * type name and validated as an IStatisticsCalculator subtype, plus a required interval that must
 * not be negative.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class StatisticsCalculatorThreadConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassTypeValidator(typeof(IStatisticsCalculator))]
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
            // Zero passes validation; only negative values are rejected.
            get { return (int)this["interval"]; }
            set { this["interval"] = value; }
        }
    }
}
