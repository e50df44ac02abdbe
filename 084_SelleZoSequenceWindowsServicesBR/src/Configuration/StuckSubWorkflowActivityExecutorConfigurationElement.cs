/*
 * Settings for the stuck sub-workflow activity executor: the IStuckSubWorkflowActivityExecutor
 * type to create, an interval and a page size, all three required.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads;


namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    sealed class StuckSubWorkflowActivityExecutorConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// The type name is turned into a Type at load time and must implement or derive from the
        /// interface named in the validator.
        /// </summary>
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassTypeValidator(typeof(IStuckSubWorkflowActivityExecutor))]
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
        /// Both numbers must be present and at least 0; a negative value fails at load time.
        /// </summary>
        [ConfigurationProperty("pageSize", IsRequired = true)]
        [IntegerValidator(MinValue = 0)]
        public int PageSize
        {
            get { return (int)base["pageSize"]; }
            set { base["pageSize"] = value; }
        }
    }
}
