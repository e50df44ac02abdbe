/*
 * Reads the serviceEvents section once through a static cached accessor and exposes its optional
 * eventAssemblies collection of event elements.
 */
using System.Configuration;

namespace SelleZo.Sequence.WindowsServices.ADSS.Configuration
{
    internal class EventConfigurationSection : ConfigurationSection
    {
        private static EventConfigurationSection config;
        /// <summary>
        /// If the section is absent, GetSection returns null, nothing is cached and each later
        /// access repeats the lookup.
        /// </summary>
        internal static EventConfigurationSection Config
        {
            get
            {
                if (config == null)
                {
                    config = (EventConfigurationSection)ConfigurationManager.GetSection(ConfigSectionName);
                }

                return config;
            }
        }

        internal static string ConfigSectionName
        {
            get { return "serviceEvents"; }
        }

        [ConfigurationProperty("eventAssemblies", IsRequired = false)]
        internal EventConfigurationElementCollection ElementCollection
        {
            get
            {
                return ((EventConfigurationElementCollection)(this["eventAssemblies"]));
            }
        }
    }
}
