using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Distribution
{
    public abstract class UnassignedStationPriorityWorkBatchAssigner : IWorkBatchAssigner, IDisposable, IMightDelay
    {
        protected abstract UnassignedStationDetails GetNextAssignable(IEnumerable<UnassignedStationDetails> availableStations);

        /// <summary>
        /// Blocks a pool thread on the provider's Result; a provider fault surfaces wrapped in an
        /// AggregateException.
        /// </summary>
        public Task<WorkBatchAssignment> GetNextAssignmentAsync(
            IWorkBatchProvider workBatchProvider,
            IStationsWorkBatchCacheReader stationsWorkBatchCacheReader,
            CancellationToken cancellationToken) =>
            
            Task.Factory.StartNew(() =>
            {
                var station = this.GetNextAssignable(stationsWorkBatchCacheReader.UnassignedStations); 

                return new WorkBatchAssignment(
                    station.Details,
                    workBatchProvider.GetNextAsync(station.NextWorkBatchSize, cancellationToken).Result);

            }, cancellationToken);
        

        /// <summary>
        /// Call before GetNextAssignmentAsync; with no unassigned station GetNextAssignable would
        /// throw.
        /// </summary>
        public bool CanAssign(
            IWorkBatchProvider workBatchProvider,
            IStationsWorkBatchCacheReader stationsWorkBatchCacheReader,
            CancellationToken cancellationToken) =>
            
            workBatchProvider.CanGetNext() && stationsWorkBatchCacheReader.UnassignedStations.Count > 0;

        public virtual void Dispose() {}

        /// <summary>
        /// No delay state is kept, so resuming does nothing.
        /// </summary>
        public void ResumeFromDelay() {}
    }
}
