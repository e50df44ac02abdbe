/*
 * Maps one startup entry, which has a required name and a required assembly, both non-empty
 * strings. The name is also the entry's key. The collection class reads Key to find, replace and
 * remove entries, so the name identifies an entry and the assembly does not. Descriptors are
 * created once in the static constructor, and the accessors go through the base indexer with them.
 */
using SelleZo.Sequence.Configuration;
using System.Configuration;

namespace SelleZo.Sequence.DataStreams.Configuration
{
    public sealed class DataStreamStartupConfigurationElement : SequenceConfigurationElementBase
    {
        private static readonly ConfigurationProperty propName, propAssembly;
        private static ConfigurationPropertyCollection properties;

        static DataStreamStartupConfigurationElement()
        {
            // IsKey marks name as the attribute that identifies this entry within an
            // add/remove/clear collection.
            propName = new ConfigurationProperty("name",
                typeof(string),
                null,
                null,
                new StringValidator(1),
                ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey
            );

            propAssembly = new ConfigurationProperty("assembly",
                typeof(string),
                null,
                null,
                new StringValidator(1),
                ConfigurationPropertyOptions.IsRequired
            );

            properties = new ConfigurationPropertyCollection();
            properties.Add(propName);
            properties.Add(propAssembly);
        }

        public DataStreamStartupConfigurationElement()
        {
        }

        /// <summary>
        /// Sets only Assembly; Name, which is the entry's key, stays unset until a caller assigns
        /// it.
        /// </summary>
        public DataStreamStartupConfigurationElement(string assembly)
        {
            this.Assembly = assembly;
        }

        /// <summary>
        /// Internal alias of Name that the collection uses for keying and for removal.
        /// </summary>
        internal string Key
        {
            get
            {
                return this.Name;
            }
        }

        [ConfigurationProperty("name")]
        public string Name
        {
            get
            {
                return (string)this[propName];
            }

            set
            {
                this[propName] = value;
            }
        }

        [ConfigurationProperty("assembly")]
        public string Assembly
        {
            get
            {
                return (string)this[propAssembly];
            }

            set
            {
                this[propAssembly] = value;
            }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return properties;
            }
        }
    }
}
