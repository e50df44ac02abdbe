using System;
using System.Configuration;

namespace SelleZo.Sequence.Jobs.Distribution.Configuration
{
    public sealed class JobsDistributionConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Loaded once per process. If the section is absent, an empty section is used, so every
        /// group gets the built-in defaults.
        /// </summary>
        private static readonly Lazy<JobsDistributionConfigurationSection> config =
            new Lazy<JobsDistributionConfigurationSection>(() => (JobsDistributionConfigurationSection)ConfigurationManager.GetSection("sequence.engine/jobs.distribution") ?? new JobsDistributionConfigurationSection());

        private readonly Lazy<JobsDistributionStationElement> defaultItem;

        public JobsDistributionConfigurationSection()
        {
            // Uses the "default" station entry if one exists. Otherwise it uses a fresh element
            // that carries only the declared default values.
            defaultItem = new Lazy<JobsDistributionStationElement>(() =>
                (this.Stations ?? new JobsDistributionStationsCollection())["default"] ?? new JobsDistributionStationElement()
            );
        }

        public static JobsDistributionConfigurationSection Default
        {
            get { return config.Value; }
        }

        /// <summary>
        /// Gets the default one from the specified name or return the default one.
        /// </summary>
        /// <returns></returns>
        public JobsDistributionStationElement Get()
        {
            return defaultItem.Value;
        }

        /// <summary>
        /// Gets the one from the specified name or return the default one.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public JobsDistributionStationElement Get(string name)
        {
            // Unknown names get the default entry rather than null.
            return this.Stations[name] ?? Get();
        }

        /// <summary>
        /// Gets or sets the stations.
        /// </summary>
        /// <value>The stations.</value>
        [ConfigurationProperty("stations")]
        internal JobsDistributionStationsCollection Stations
        {
            get { return (JobsDistributionStationsCollection)this["stations"]; }
        }
    }
}
