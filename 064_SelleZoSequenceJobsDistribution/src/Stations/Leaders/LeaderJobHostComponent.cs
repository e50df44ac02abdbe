using System;
using System.Threading;
using SelleZo.Sequence.Jobs.Distribution.Configuration;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    /// <summary>
    /// Represents a leader station job host component.
    /// </summary>
    public sealed class LeaderJobHostComponent : JobHostComponent
    {
        /// <summary>
        /// The leader station is created in Open, not here, so each Open builds a new context
        /// around the same cancellation source.
        /// </summary>
        private readonly object stationId;
        private readonly IStationDetailsComparer stationDetailsComparer;
        private readonly JobHostContext jobHostContext;
        private readonly IWorkBatchProvider workBatchProvider;
        private readonly IWorkBatchAssigner workBatchAssigner;
        private readonly INotificationService notificationService;
        private readonly CancellationTokenSource cancellationTokenSource;
        private readonly ILogger logger;
        private readonly TimingOptions timingOptions;
        private readonly MessageOptions messageOptions;
        private readonly StationStatesName stationStatesName;
        private LeaderStation leaderStation;

        /// <summary>
        /// Initializes a new instance of the <see cref="LeaderJobHostComponent"/> class.
        /// </summary>
        /// <param name="stationId">The station's identifier.</param>
        /// <param name="stationDetailsComparer">The station details' comparer</param>
        /// <param name="workBatchAssigner">The work batch assigner</param>
        /// <param name="workBatchProvider">The work batch provider of the leader job host</param>
        /// <param name="notificationService">The notification service used for communicating with other stations.</param>
        /// <param name="logger">a logger</param>
        /// <param name="jobHostContext">job host context</param>
        /// <param name="messageOptions">message options</param>
        /// <param name="timingOptions">timing options</param>
        /// <param name="stationStatesName">station states name</param>
        public LeaderJobHostComponent(object stationId, IStationDetailsComparer stationDetailsComparer,
            IWorkBatchAssigner workBatchAssigner, IWorkBatchProvider workBatchProvider, INotificationService notificationService,
            ILogger logger, JobHostContext jobHostContext, MessageOptions messageOptions, TimingOptions timingOptions, StationStatesName stationStatesName)
        {
            this.stationId = stationId;
            this.stationDetailsComparer = stationDetailsComparer;
            this.jobHostContext = jobHostContext;
            this.workBatchProvider = workBatchProvider;
            this.workBatchAssigner = workBatchAssigner;
            this.notificationService = notificationService;
            this.messageOptions = messageOptions;
            this.logger = logger;
            this.timingOptions = timingOptions;
            this.stationStatesName = stationStatesName;
            this.cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Opens this instance.
        /// </summary>
        public override void Open()
        {
            var stationContext = new LeaderStationContext(new LeaderStationDetails(this.stationId), this.stationDetailsComparer,
                this.jobHostContext, this.workBatchProvider, this.workBatchAssigner, this.cancellationTokenSource.Token, this.logger,
                this.messageOptions, this.timingOptions, this.stationStatesName);

            this.leaderStation = new LeaderStation(stationContext, this.notificationService);
            // Not awaited, so Open returns while the station runs in the background.
            this.leaderStation.ExecuteAsync();
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public override void Close()
        {
            // Close throws a NullReferenceException if Open was never called, since leaderStation
            // is only set there.
            this.leaderStation.Context.Logger.Debug("LeaderJobHostComponent.Close() was called.");

            try
            {
                // Cancelling first lets work that watches the token stop before the station is
                // disposed; exceptions thrown by token callbacks reach here as an
                // AggregateException and are dropped.
                this.cancellationTokenSource.Cancel();
            }
            catch(AggregateException)
            { }

            this.leaderStation.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
