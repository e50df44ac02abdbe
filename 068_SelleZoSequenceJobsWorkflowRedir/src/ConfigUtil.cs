/*
 * Lazily loads this job group's distribution station configuration once and exposes the message
 * options, timing options and station comparer that the worker handler factory and leader host
 * factory both read.
 */
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Jobs.Distribution.Configuration;
using System;

namespace SelleZo.Sequence.Jobs.WorkflowRedirect
{
    internal static class ConfigUtil
    {
        /// <summary>
        /// The section lookup runs on first access and is cached; referring to groupName before its
        /// declaration works because it is a const.
        /// </summary>
        private static readonly Lazy<JobsDistributionStationElement> jobsDistributionConfig = new Lazy<JobsDistributionStationElement>(() => JobsDistributionConfigurationSection.Default.Get(groupName));

        /// <summary>
        /// Reading MessageOptions also forces the configuration load, since the retry count comes
        /// from it.
        /// </summary>
        private static readonly Lazy<MessageOptions> messageOptions = new Lazy<MessageOptions>(() => new MessageOptions("WorkflowRedirect", groupName, jobsDistributionConfig.Value.MessageOptions.MaxSendMessageRetries));

        private const string groupName = "SelleZo.Sequence.Jobs.WorkflowRedirect";

        public static MessageOptions MessageOptions => messageOptions.Value;

        /// <summary>
        /// A new comparer is created on every access.
        /// </summary>
        public static IStationDetailsComparer StationDetailsComparer => new DefaultStationDetailsIdComparer();

        public static TimingOptions TimingOptions => jobsDistributionConfig.Value.TimingOptions;
    }
}
