/*
 * Reads the emailSenders section, which pairs an optional list of per-workflow email entries with
 * a required default sender. The static Config property loads the section once and caches it. The
 * two properties read child elements by the names in their attributes.
 */
using System.Configuration;
using SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class EmailSenderConfigurationSection : ConfigurationSection
    {
        #region static members
        
        static EmailSenderConfigurationSection config;
        internal static EmailSenderConfigurationSection Config
        {
            get
            {
                if (config == null)
                {
                    config = (EmailSenderConfigurationSection) 
                             ConfigurationManager.GetSection(sectionName: EmailSenderConfigurationSection.ConfigSectionName);
                }
                return config;
            }
        }

        internal static string ConfigSectionName
        {
            get
            {
                return "emailSenders";
            }
        }
        
        #endregion

        #region properties
        /// <summary>
        /// Keyed by workflow id; when the element is absent from the file, it reads as an empty
        /// collection.
        /// </summary>
        [ConfigurationProperty("workflowEmailSenders", IsRequired = false)]
        internal WorkflowEmailSenderConfigurationElementCollection WorkflowEmailSenders
        {
            get { return (WorkflowEmailSenderConfigurationElementCollection) base["workflowEmailSenders"]; }
        }

        /// <summary>
        /// Required: a file without defaultEmailSender fails to load this section.
        /// </summary>
        [ConfigurationProperty("defaultEmailSender", IsRequired = true)]
        internal DefaultEmailSenderConfigurationElement DefaultEmailSender
        {
            get { return (DefaultEmailSenderConfigurationElement) base["defaultEmailSender"]; }
        }
        #endregion
    }
}
