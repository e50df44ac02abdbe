/*
 * Settings for the bread-crumbs cleaner worker: the type to create, checked against
 * IClosedRecipientBreadCrumbsCleaner when the configuration loads, and a required interval that
 * cannot be negative.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads;


namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class ClosedRecipientBreadCrumbsCleanerConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// TypeNameConverter turns the attribute text into a Type; a name that cannot be resolved
        /// makes loading fail.
        /// </summary>
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassTypeValidator(typeof(IClosedRecipientBreadCrumbsCleaner))]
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
