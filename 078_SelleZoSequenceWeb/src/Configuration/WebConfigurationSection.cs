/*
 * Defines the root section, read through Current from the sequence.engine/web path. It combines a
 * required security element, an optional session element and an optional pageAdapters collection.
 * Each getter reads the static property list registered in the static constructor, so the
 * configuration system parses these elements.
 */
using System.Configuration;

namespace SelleZo.Sequence.Web.Configuration
{
    public class WebConfigurationSection : ConfigurationSection
    {
        private static readonly ConfigurationProperty propSecurity = new ConfigurationProperty(
                "security",
                typeof(SecurityConfigurationElement),
                default(SecurityConfigurationElement),
                ConfigurationPropertyOptions.IsRequired);

        private static readonly ConfigurationProperty propSession = new ConfigurationProperty(
                "session",
                typeof(SessionConfigurationElement),
                new SessionConfigurationElement(),
                ConfigurationPropertyOptions.None);

        private static readonly ConfigurationProperty propPageAdapters = new ConfigurationProperty(
                "pageAdapters",
                typeof(SequencePageAdapterConfigurationElementCollection),
                default(SequencePageAdapterConfigurationElementCollection),
                ConfigurationPropertyOptions.None);

        private static ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection();

        static WebConfigurationSection()
        {
            properties.Add(propSecurity);
            properties.Add(propSession);
            properties.Add(propPageAdapters);
        }

        [ConfigurationProperty("security")]
        public SecurityConfigurationElement Security
        {
            get { return (SecurityConfigurationElement)this[propSecurity]; }
        }

        [ConfigurationProperty("session")]
        public SessionConfigurationElement Session
        {
            get { return (SessionConfigurationElement)this[propSession]; }
        }

        /// <summary>
        /// This property has no ConfigurationProperty attribute but is still mapped, because
        /// Properties returns a list that includes propPageAdapters.
        /// </summary>
        public SequencePageAdapterConfigurationElementCollection PageAdapters
        {
            get { return (SequencePageAdapterConfigurationElementCollection)this[propPageAdapters]; }
        }

        /// <summary>
        /// Calls GetSection on each access. The result is null when the section is not declared in
        /// the application's configuration.
        /// </summary>
        public static WebConfigurationSection Current => (WebConfigurationSection)ConfigurationManager.GetSection("sequence.engine/web");

        protected override ConfigurationPropertyCollection Properties => properties;
    }
}
