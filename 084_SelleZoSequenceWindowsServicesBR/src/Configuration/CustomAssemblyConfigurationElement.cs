/*
 * Describes one entry of the customAssemblies collection: the type to instantiate and the pause
 * between its runs, which CustomAssemblyThread copies in its constructor.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.WindowsServices.BRS.Customization;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class CustomAssemblyConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassMultipleTypeValidator(typeof(IBackgroundRuntimeServiceExecutable), typeof(IBackgroundRuntimeServiceExecutableEx))]
        [TypeConverter(typeof(TypeNameConverter))]
        public Type Type
        {
            get { return (Type)base["type"]; }
            set { base["type"] = value; }
        }

        /// <summary>
        /// Used as milliseconds by Thread.Sleep in CustomAssemblyThread; 0 passes this validator
        /// but makes that thread stop before the first run.
        /// </summary>
        [ConfigurationProperty("interval", IsRequired = true)]
        [IntegerValidator(MinValue = 0)]
        public int Interval
        {
            get { return (int)base["interval"]; }
            set { base["interval"] = value; }
        }
    }
}
