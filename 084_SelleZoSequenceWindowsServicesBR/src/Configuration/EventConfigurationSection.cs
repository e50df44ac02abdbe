/*
 * Reads the serviceEvents section, whose only content is an optional eventAssemblies collection,
 * and caches the loaded section in a static field on first access through Config.
 */
using System.Configuration;


namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class EventConfigurationSection : ConfigurationSection
    {
        #region static members
        
        static EventConfigurationSection config;
        /// <summary>
        /// When the section is not declared, GetSection gives null, nothing is cached and each call
        /// repeats the lookup.
        /// </summary>
        internal static EventConfigurationSection Config
        {
            get
            {
                if (config == null)
                {
                    config = (EventConfigurationSection) 
                             ConfigurationManager.GetSection(EventConfigurationSection.ConfigSectionName);
                }
                return config;
            }
        }

        internal static string ConfigSectionName
        {
            get
            {
                return "serviceEvents";
            }
        }
        
        #endregion

        #region properties
        
        /// <summary>
        /// When the element is absent from the file, it reads as an empty collection.
        /// </summary>
        [ConfigurationProperty("eventAssemblies", IsRequired = false)]
        internal EventConfigurationElementCollection ElementCollection
        {
            get { return (EventConfigurationElementCollection) base["eventAssemblies"]; }
        }
        
        #endregion
    }
}
