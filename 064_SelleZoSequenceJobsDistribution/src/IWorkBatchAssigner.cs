using System;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Assigns a <see cref="WorkBatch"/> to a worker.
    /// </summary>
    public interface IWorkBatchAssigner : IDisposable, IMightDelay
    {
        /// <summary>
        /// Gets the next worker.
        /// </summary>
        /// <returns>Station.</returns>
        Task<WorkBatchAssignment> GetNextAssignmentAsync(IWorkBatchProvider workBatchProvider, IStationsWorkBatchCacheReader stationsWorkBatchCacheReader, CancellationToken cancellationToken);

        /// <summary>
        /// The leader keeps requesting assignments while this returns true, and waits for a signal
        /// once it returns false.
        /// </summary>
        bool CanAssign(IWorkBatchProvider workBatchProvider, IStationsWorkBatchCacheReader stationsWorkBatchCacheReader, CancellationToken cancellationToken);
    }
}
