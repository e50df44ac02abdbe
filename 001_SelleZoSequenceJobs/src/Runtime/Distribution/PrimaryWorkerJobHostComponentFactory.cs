/*
 * Builds a job host's worker station component in one pass of CreateComponent. It creates station
 * details named after the host, a logger carrying identifying metadata, and a
 * JobsActivationProcessor. It then packs them, with message and timing options from ConfigUtil,
 * into a WorkerStationContext using instant assignment. Each call makes new instances, and the
 * factory keeps nothing between calls.
 */
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Jobs.Distribution.Configuration;
using SelleZo.Sequence.Jobs.Distribution.Stations;
using SelleZo.Sequence.Jobs.Distribution.Stations.Workers;
using SelleZo.Sequence.Logging;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading;

namespace SelleZo.Sequence.Jobs.Runtime.Distribution
{
    /// <summary>
    /// Component factory for a job host acting as a worker station. It processes the work batches assigned to it
    /// by activating the corresponding jobs, using instant assignment.
    /// </summary>
    public sealed class PrimaryWorkerJobHostComponentFactory : JobHostComponentFactory
    {
        /// <summary>
        /// These match the leader factory's values and are passed to ConfigUtil, whose
        /// MessageOptions and TimingOptions go into the station context.
        /// </summary>
        private const string GroupName = "SelleZo.Sequence.Jobs.Host";
        private const string Scope = "JobsDistribution";

        public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
        {
            var stationDetails = new WorkerStationDetails(context.Name);
            var stationDetailsComparer = new DefaultStationDetailsIdComparer();
            var loggerFactory = context.GetService<ILoggerFactory>();
            var workOptions = new WorkOptions(1);
            var configUtil = new ConfigUtil(GroupName, Scope);
            // The station id fills the stationId, jobId and jobName keys, and the user key reads
            // the current thread principal's identity name.
            LoggerMetadata loggerMetadata = new LoggerMetadata(new Dictionary<string, object> {
                { "scope", configUtil.MessageOptions.Scope },
                { "groupName", configUtil.MessageOptions.GroupName },
                { "jobHostName", context.Name },
                { "stationId", stationDetails.Id },
                { "jobId", stationDetails.Id },
                { "jobName", stationDetails.Id },
                { "user", System.Threading.Thread.CurrentPrincipal.Identity.Name }

            });
            var logger = loggerFactory.CreateLogger("SelleZo.Sequence.Jobs.Worker", loggerMetadata);

            // The message is built only when information level is on, which avoids the string work
            // otherwise.
            if (logger.IsInformationEnabled()) {
                // Writes each metadata pair on a tab-indented line between literal braces, for
                // example 'jobHostName': 'HostA'.
                logger.Information($"Starting worker station component.\nmetadata:\n{{\n\t{String.Join("\n\t", loggerMetadata.Keys.Select(k => $"'{k}': '{loggerMetadata[k]}'"))}\n}}");
            }

            var activationProcessor = new JobsActivationProcessor(context, logger);
            // CancellationToken.None never signals, so this token cannot cancel the station.
            var stationContext = new WorkerStationContext(
                stationDetails,
                stationDetailsComparer,
                activationProcessor,
                null,
                CancellationToken.None,
                logger,
                workOptions,
                configUtil.MessageOptions,
                configUtil.TimingOptions,
                StationStates.InstantAssignment);

            return new WorkerJobHostComponent(context, stationContext);
        }

    }
}
