/*
 * Looks up one named station group in the jobs distribution configuration section, falling back to
 * the "default" station when the name is absent. It exposes that group's message and timing
 * options. Nothing is read from configuration until one of the properties is first used.
 */
using System;

namespace SelleZo.Sequence.Jobs.Distribution.Configuration
{
    internal class ConfigUtil
    {
        private readonly string groupName;
        private readonly Lazy<JobsDistributionStationElement> jobsDistributionConfig;
        private readonly Lazy<MessageOptions> messageOptions;

        public ConfigUtil(string groupName, string scope)
        {
            this.groupName = groupName;

            jobsDistributionConfig = new Lazy<JobsDistributionStationElement>(() =>
                JobsDistributionConfigurationSection.Default.Get(groupName)
            );

            messageOptions = new Lazy<MessageOptions>(() =>
                    new MessageOptions(scope, groupName, jobsDistributionConfig.Value.MessageOptions.MaxSendMessageRetries)
            );
        }

        public MessageOptions MessageOptions
        {
            get { return messageOptions.Value; }
        }

        /// <summary>
        /// Every read builds a new TimingOptions from the station's timing element.
        /// </summary>
        public TimingOptions TimingOptions
        {
            get { return jobsDistributionConfig.Value.TimingOptions; }
        }
    }
}
