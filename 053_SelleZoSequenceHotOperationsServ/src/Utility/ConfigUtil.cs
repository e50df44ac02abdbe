/*
 * Caches one services configuration object per configuration name in a static, lock-guarded
 * dictionary and hands out service sections from it. A null or empty name maps to the key
 * "default", and GetSection without a name uses that entry.
 */
using SelleZo.Sequence.Flowtime.Services.Configuration;
using SelleZo.Sequence.HotOperations.Services.Configuration;
using System.Collections.Generic;

namespace SelleZo.Sequence.HotOperations.Services.Utility
{
    public static class ConfigUtil
    {
        private static IDictionary<string, HotOperationsServicesConfiguration> configs;
        private static object lockObject;

        static ConfigUtil()
        {
            configs = new Dictionary<string, HotOperationsServicesConfiguration>();
            lockObject = new object();
        }

        private static HotOperationsServicesConfiguration GetConfiguration(string configName)
        {
            // Only the dictionary key is normalised; the configuration below is still constructed
            // from the name as passed, empty or null.
            string config = string.IsNullOrEmpty(configName) ? "default" : configName;
            HotOperationsServicesConfiguration configuration;
            // The read and the add both run under the lock, so only one instance is created per
            // key.
            lock (lockObject)
            {
                if (!configs.TryGetValue(config, out configuration))
                {
                    configuration = new HotOperationsServicesConfiguration(configName);
                    configs.Add(config, configuration);
                }
            }

            // The instance is returned outside the lock and is shared by every caller using that
            // key.
            return configuration;
        }

        public static ServiceConfigurationSection GetSection(string serviceName)
        {
            return GetSection(serviceName, string.Empty);
        }

        public static ServiceConfigurationSection GetSection(string serviceName, string configName)
        {
            return GetConfiguration(configName).GetServiceConfig(serviceName);
        }
    }
}
