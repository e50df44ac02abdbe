/*
 * Holds what all worker states share: work options, the job execution context, the states factory
 * and one WorkBatchManager. The manager wraps the given processor and is disposed with the
 * context. Because the manager lives here and not in a state, a running batch survives state
 * changes. stationStatesName selects the factory through StationStatesFactory.Get.
 */
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Jobs.Distribution;
using System;
using System.Threading;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Workers
{
    public sealed class WorkerStationContext : StationContext, IWorkerStationContext, IDisposable
    {
        private readonly WorkBatchManager workBatchManager;
        WorkBatchManager IWorkerStationContext.WorkBatchManager => workBatchManager;
        internal WorkBatchManager WorkBatchManager => workBatchManager;
        internal IWorkerStatesFactory WorkerStatesFactory { get; }

        public WorkOptions WorkOptions { get; }

        public JobExecutionContext JobExecutionContext { get; }

        public WorkerStationContext(IStationDetails station,
            IStationDetailsComparer stationDetailsComparer,
            IWorkBatchProcessor workBatchProcessor,
            JobExecutionContext jobExecutionContext,
            CancellationToken cancellationToken,
            ILogger logger,
            WorkOptions workOptions,
            MessageOptions messageOptions,
            TimingOptions timingOptions,
            StationStatesName stationStatesName
            )
            : base(station, stationDetailsComparer, cancellationToken, logger, messageOptions, timingOptions)
        {
            // A null workOptions throws here; jobExecutionContext is stored without a null check.
            this.WorkOptions = workOptions ?? throw new ArgumentNullException(nameof(workOptions));
            this.JobExecutionContext = jobExecutionContext;

            this.workBatchManager = new WorkBatchManager(workBatchProcessor);
            // A null name throws before the lookup.
            this.WorkerStatesFactory = StationStatesFactory.Get(stationStatesName ?? throw new ArgumentNullException(nameof(stationStatesName))).WorkerStatesFactory;
        }

        protected override void OnDisposing()
        {
            base.OnDisposing();
            // Disposing the manager also disposes the processor it wraps.
            this.workBatchManager.Dispose();
        }
    }
}
