using System;
using System.Threading;
using SelleZo.Sequence.Jobs.Distribution.Configuration;
using SelleZo.Sequence.Logging;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    /// <summary>
    /// Represents the context of a leader station.
    /// </summary>
    public sealed class LeaderStationContext : StationContext
    {
        /// <summary>
        /// Resolved once from the station states name, so every state of this station uses the same
        /// family of states.
        /// </summary>
        internal ILeaderStatesFactory LeaderStateFactory { get; }

        internal JobHostContext JobHostContext { get; }
        internal IWorkBatchProvider WorkBatchProvider { get; }
        internal IWorkBatchAssigner WorkBatchAssigner { get; }

        /// <summary>
        /// Initializes a new <see cref="LeaderStationContext"/> instance.
        /// </summary>
        /// <param name="details">The station's details</param>
        /// <param name="stationDetailsComparer">The station's details comparer</param>
        /// <param name="jobHostContext">The job host  context</param>
        /// <param name="workBatchProvider">The work batch provider</param>
        /// <param name="workBatchAssigner">The work batch assigner</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="logger">The logger</param>
        /// <param name="stationStatesName">station states name</param>
        /// <param name="messageOptions">message options</param>
        /// <param name="timingOptions">timing options</param>
        public LeaderStationContext(IStationDetails details, IStationDetailsComparer stationDetailsComparer, JobHostContext jobHostContext,
            IWorkBatchProvider workBatchProvider, IWorkBatchAssigner workBatchAssigner, CancellationToken cancellationToken, ILogger logger,
            MessageOptions messageOptions, TimingOptions timingOptions, StationStatesName stationStatesName)
            : base(details, stationDetailsComparer, cancellationToken, logger, messageOptions, timingOptions)
        {
            this.JobHostContext = jobHostContext;
            // Provider and assigner are required because the context disposes them and the leader
            // states use them directly.
            this.WorkBatchProvider = workBatchProvider ?? throw new ArgumentNullException(nameof(workBatchProvider));
            this.WorkBatchAssigner = workBatchAssigner ?? throw new ArgumentNullException(nameof(workBatchAssigner));
            this.LeaderStateFactory = StationStatesFactory.Get(stationStatesName ?? throw new ArgumentNullException(nameof(stationStatesName))).LeaderStatesFactory;
        }

        protected override void OnDisposing()
        {
            base.OnDisposing();
            // The context owns the provider and assigner and disposes them after the base context.
            this.WorkBatchProvider.Dispose();
            this.WorkBatchAssigner.Dispose();
        }
    }
}
