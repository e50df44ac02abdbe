/*
 * Settings for the database listener worker: the type to create, which must implement or derive
 * from IDatabaseListener and is resolved from its name when the section loads, and a required
 * interval that cannot be negative.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads;


namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class DBListenerThreadConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassTypeValidator(typeof(IDatabaseListener))]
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
    }
}
