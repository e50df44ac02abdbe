/*
 * Configuration element for a redirector background thread. The required type attribute is the
 * element's key; it is converted from a type name and validated as an IRedirector subtype.
 * Interval and page size are required non-negative integers, and enabled is optional.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class RedirectorThreadConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassTypeValidator(typeof(IRedirector))]
        [TypeConverter(typeof(TypeNameConverter))]
        public Type Type
        {
            // The TypeNameConverter turns the configured type name string into a Type.
            get { return (Type)base["type"]; }
            set { base["type"] = value; }
        }

        [ConfigurationProperty("interval", IsRequired = true)]
        [IntegerValidator(MinValue = 0)]
        public int Interval
        {
            // The validator rejects negative values, but zero is allowed.
            get { return (int)this["interval"]; }
            set { this["interval"] = value; }
        }

        [ConfigurationProperty("pageSize", IsRequired = true)]
        [IntegerValidator(MinValue = 0)]
        public int PageSize
        {
            get { return (int)this["pageSize"]; }
            set { this["pageSize"] = value; }
        }

        /// <summary>
        /// When the attribute is absent, the DefaultValue attribute makes the thread enabled.
        /// </summary>
        [ConfigurationProperty("enabled", IsRequired = false)]
        [DefaultValue(true)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }
    }
}
