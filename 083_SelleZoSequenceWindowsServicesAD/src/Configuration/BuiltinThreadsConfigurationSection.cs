/*
 * Exposes the builtinThreads configuration section, which holds the required AD synchronization
 * and subscriber thread elements. A static accessor loads it from the application configuration on
 * first use and then reuses the cached object.
 */
using System.Configuration;
using SelleZo.Sequence.WindowsServices.Subscription.Configuration;

namespace SelleZo.Sequence.WindowsServices.ADSS.Configuration
{
    internal class BuiltinThreadsConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Filled on the first successful read; if the section is missing, GetSection returns null,
        /// the field stays null and the next access reads again.
        /// </summary>
        private static BuiltinThreadsConfigurationSection config;
        internal static BuiltinThreadsConfigurationSection Config
        {
            get
            {
                if (config == null)
                {
                    // The cast throws if the file registers this section name with a different
                    // handler type.
                    config = (BuiltinThreadsConfigurationSection)ConfigurationManager.GetSection(ConfigSectionName);
                }

                return config;
            }
        }

        internal static string ConfigSectionName
        {
            get { return "builtinThreads"; }
        }

        [ConfigurationProperty("adSyncronizationThread", IsRequired = true)]
        internal ADSynchronizationThreadConfigurationElement ADSyncronization
        {
            get
            {
                return ((ADSynchronizationThreadConfigurationElement)(this["adSyncronizationThread"]));
            }
        }

        [ConfigurationProperty("subscriberThread", IsRequired = true)]
        internal SubscriberThreadConfigurationElement Subscriber
        {
            get
            {
                return ((SubscriberThreadConfigurationElement)(this["subscriberThread"]));
            }
        }
    }
}
