/*
 * Reads the messaging section and its optional messageTypes collection, loading it on first access
 * through Config and keeping it in a static field.
 */
using System.Configuration;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class MessagingConfigurationSection : ConfigurationSection
    {
        #region static members

        static MessagingConfigurationSection config;
        internal static MessagingConfigurationSection Config
        {
            get
            {
                if (config == null)
                {
                    config = (MessagingConfigurationSection)
                            ConfigurationManager.GetSection(MessagingConfigurationSection.ConfigSectionName);
                }
                return config;
            }
        }

        internal static string ConfigSectionName
        {
            get
            {
                // A path with a slash names the messaging section inside the sequence.engine
                // section group, so both the group and the section must be declared under
                // configSections.
                return "sequence.engine/messaging";
            }
        }

        #endregion

        #region properties
        [ConfigurationProperty("messageTypes", IsRequired = false)]
        internal MessageTypesConfigurationElementCollection MessageTypes
        {
            get { return (MessageTypesConfigurationElementCollection)base["messageTypes"]; }
        }
        #endregion
    }
}
