/*
 * Binds the "sequence.engine/dataStreams" configuration section to typed objects: a required
 * packageProvider element and a startup collection whose entries sit directly inside the section.
 * The static constructor builds the property descriptors once. The getters and the setter then
 * read and write values through the base indexer, keyed by those descriptor objects. Current asks
 * ConfigurationManager for the section at that path.
 */
namespace SelleZo.Sequence.DataStreams.Configuration
{
    using System.Configuration;

    public sealed class DataStreamConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Group and section path handed to ConfigurationManager.GetSection; it has to match how
        /// the section is registered in the configuration file.
        /// </summary>
        const string SectionName = "sequence.engine/dataStreams";

        private static readonly ConfigurationPropertyCollection properties;
        private static readonly ConfigurationProperty propStartup;
        private static readonly ConfigurationProperty propPackageProvider;

        static DataStreamConfigurationSection()
        {
            // IsDefaultCollection lets add, remove and clear entries appear straight inside the
            // section element rather than inside a named child element.
            propStartup = new ConfigurationProperty("startup", typeof(DataStreamStartupConfigurationElementCollection), null, ConfigurationPropertyOptions.IsDefaultCollection);
            // IsRequired makes loading fail with a configuration error when the packageProvider
            // element is missing.
            propPackageProvider = new ConfigurationProperty("packageProvider", typeof(DataStreamPackageProviderConfigurationElement), null, ConfigurationPropertyOptions.IsRequired);
            
            properties = new ConfigurationPropertyCollection();
            properties.Add(propStartup);
            properties.Add(propPackageProvider);
        }
        
        [ConfigurationProperty("startup")]
        public DataStreamStartupConfigurationElementCollection Startup
        {
            get
            {
                return (DataStreamStartupConfigurationElementCollection)this[propStartup];
            }
        }

        [ConfigurationProperty("packageProvider")]
        public DataStreamPackageProviderConfigurationElement PackageProvider
        {
            get
            {
                return (DataStreamPackageProviderConfigurationElement)this[propPackageProvider];
            }

            set
            {
                this[propPackageProvider] = value;
            }
        }

        public static DataStreamConfigurationSection Current
        {
            get
            {
                // GetSection returns null when no section is found at the path, so callers get
                // null here rather than an exception.
                return (DataStreamConfigurationSection)ConfigurationManager.GetSection(SectionName);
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
