using SelleZo.Sequence.Flowtime.Services.Configuration;
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Flowtime.Services.Utility
{
    /// <summary>
    /// Configurations Utility methods.
    /// </summary>
    public static class ConfigUtil
    {
        static ConfigUtil()
        {
            configs = new Dictionary<string, ServicesConfiguration>();
            lockObject = new object();
        }

        private static IDictionary<string, ServicesConfiguration> configs;
        private static object lockObject;

        /// <summary>
        /// Gets a Services configuration instance.
        /// </summary>
        /// <param name="configName">Configuration name.</param>
        /// <returns>A <see cref="ServicesConfiguration"/> instance.</returns>
        private static ServicesConfiguration GetConfiguration(string configName)
        {
            // Null and empty names share the "default" cache entry, so either one yields the same
            // instance.
            var key = String.IsNullOrEmpty(configName) ? "default" : configName;
            ServicesConfiguration config;
            
            lock (lockObject)
            {
                // Checked under the lock because another thread may add this key at the same
                // time; without it, Add would throw on the duplicate key.
                if (!configs.TryGetValue(key, out config))
                {
                    // The constructor gets the name as passed (null or empty), not the
                    // "default" key.
                    config = new ServicesConfiguration(configName);
                    configs.Add(key, config);
                }
            }

            return config;
        }

        /// <summary>
        /// Gets a service configuration section by service name.
        /// </summary>
        /// <param name="config">A Services Configuration instance.</param>
        /// <param name="serviceName">Service name.</param>
        /// <returns>A <see cref="ServiceConfigurationSection"/> instance.</returns>
        public static ServiceConfigurationSection GetSection(ServicesConfiguration config, string serviceName)
        {
            // Reads from the given instance directly; the cache is not used.
            return config.GetServiceConfig(serviceName);
        }

        /// <summary>
        /// Gets a service configuration section by service name.
        /// </summary>
        /// <param name="serviceName">Service name.</param>
        /// <returns>A <see cref="ServiceConfigurationSection"/> instance.</returns>
        public static ServiceConfigurationSection GetSection(string serviceName)
        {
            // An empty name selects the default configuration, loaded once and then reused.
            return GetSection(serviceName, String.Empty);
        }

        /// <summary>
        /// Gets a service configuration section by service name.
        /// </summary>
        /// <param name="serviceName">Service name.</param>
        /// <param name="configName">Configuration Name.</param>
        /// <returns>A <see cref="ServiceConfigurationSection"/> instance.</returns>
        public static ServiceConfigurationSection GetSection(string serviceName, string configName)
        {
            return GetConfiguration(configName).GetServiceConfig(serviceName);
        }
    }
}
