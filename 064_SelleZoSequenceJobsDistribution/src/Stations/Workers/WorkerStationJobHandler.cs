/*
 * Runs one worker station for the length of a job execution. ExecuteAsync builds a per-job logger
 * tagged with station, job and user data, and creates the work batch processor through the
 * injected delegate. It also creates a notification service named after the station id. These are
 * wrapped in a WorkerStationContext and a WorkerStation, and the returned task completes once the
 * station's own ExecuteAsync does. The station and then the context are disposed when the method
 * leaves, including when it leaves with an exception.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Jobs.Distribution.Configuration;
using SelleZo.Sequence.Jobs.Exceptions;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Workers
{
    /// <summary>
    /// Represents a job handler for a worker station.
    /// </summary>
    public sealed class WorkerStationJobHandler : IJobHandler
    {
        private readonly IStationDetails stationDetails;
        private readonly IStationDetailsComparer stationComparer;
        /// <summary>
        /// This delegate is called once per ExecuteAsync with the job's execution context and the
        /// per-job logger, so each execution gets its own processor.
        /// </summary>
        private readonly Func<JobExecutionContext, ILogger, IWorkBatchProcessor> createWorkBatchProcessor;
        private readonly ILoggerFactory loggerFactory;
        private readonly WorkOptions workOptions;
        private readonly MessageOptions messageOptions;
        private readonly TimingOptions timingOptions;
        private readonly StationStatesName stationStatesName;

        /// <summary>
        /// Initializes a new worker station job handler.
        /// </summary>
        /// <param name="stationDetails">The details of the station that executes the job </param>
        /// <param name="stationComparer">A comparer of station details</param>
        /// <param name="createWorkBatchProcessor">The worker executor factory delegate</param>
        /// <param name="loggerFactory">logger factory</param>
        /// <param name="workOptions">work options</param>
        /// <param name="messageOptions">message options</param>
        /// <param name="timingOptions">timing options</param>
        /// <param name="stationStatesName">station states name</param>
        public WorkerStationJobHandler(IStationDetails stationDetails, IStationDetailsComparer stationComparer,
            Func<JobExecutionContext, ILogger, IWorkBatchProcessor> createWorkBatchProcessor,
            ILoggerFactory loggerFactory, WorkOptions workOptions, MessageOptions messageOptions, TimingOptions timingOptions, StationStatesName stationStatesName)
        {
            this.stationDetails = stationDetails;
            this.stationComparer = stationComparer;
            this.createWorkBatchProcessor = createWorkBatchProcessor;
            this.loggerFactory = loggerFactory;
            this.workOptions = workOptions;
            this.messageOptions = messageOptions;
            this.timingOptions = timingOptions;
            this.stationStatesName = stationStatesName;
        }

        /// <summary>
        /// Ensures that a station is created and started.
        /// </summary>
        /// <param name="executionContext">The job root context</param>
        /// <param name="cancellationToken">The cancellation token</param>
        public async Task ExecuteAsync(JobExecutionContext executionContext, CancellationToken cancellationToken)
        {
            // These keys are attached to every entry the job's logger writes. The user comes from
            // the current thread's principal at the moment the job starts.
            var loggerMetadata = new LoggerMetadata()
            {
                { "scope", messageOptions.Scope },
                { "groupName", messageOptions.GroupName },
                { "jobHostName", executionContext.HostContext.Name },
                { "stationId", stationDetails.Id },
                { "jobId", executionContext.Definition.Id },
                { "jobName", executionContext.Definition.Name },
                { "user", System.Threading.Thread.CurrentPrincipal.Identity.Name }
            };

            var logger = this.loggerFactory.CreateLogger("SelleZo.Sequence.Jobs.Worker", loggerMetadata);

            if(logger.IsInformationEnabled())
            {
                // Doubled braces produce literal braces. With two keys the message ends in the
                // form "{", a line "\t'scope': 'a'", a line "\t'groupName': 'b'", and a closing
                // "}".
                logger.Information(String.Format(
                    "Executing worker station job.\nmetadata:\n{{\n\t{0}\n}}", 
                    String.Join("\n\t", loggerMetadata.Keys.Select(k => String.Format("'{0}': '{1}'", k, loggerMetadata[k])))
                ));
            }

            // The processor is created before the notification service and the context, and it
            // goes into the context as its executor.
            var workExecutor = this.createWorkBatchProcessor(executionContext, logger);
            var notificationService = executionContext.GetServiceWithCheck<INotificationServiceFactory>()
                .CreateNotificationService(new NotificationServiceOptions(stationDetails.Id.ToString())
                {
                    ConnectivityBehavior = NotificationMissedMessagesBehaviorType.FailRequest,
                    Scope = messageOptions.Scope
                });

            // The nested using blocks dispose the station before the context it uses.
            using (var workerStationContext = new WorkerStationContext(stationDetails, stationComparer, workExecutor, executionContext, cancellationToken, logger,
                workOptions, messageOptions, timingOptions, stationStatesName))
            {
                using (var station = new WorkerStation(workerStationContext, notificationService))
                {
                    // The job stays running while the station runs. The debug line is only written
                    // when the station ends without throwing.
                    await station.ExecuteAsync();
                    logger.Debug("WorkerStationJobHandler.ExecuteAsync() has ended.");
                }
            }
        }
    }
}
