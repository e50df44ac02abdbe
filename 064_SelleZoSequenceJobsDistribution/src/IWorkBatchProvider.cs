using System;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Provides collections of work items.
    /// </summary>
    public interface IWorkBatchProvider : IDisposable, IMightDelay
    {
        /// <summary>
        /// Gets the next collection.
        /// </summary>
        /// <param name="count">The count.</param>
        /// <returns>Task&lt;IEnumerable&lt;WorkBatchItem&gt;&gt;.</returns>
        Task<WorkBatch> GetNextAsync(int count, CancellationToken cancellationToken);

        /// <summary>
        /// Reports whether another batch can be fetched.
        /// </summary>
        bool CanGetNext();

        /// <summary>
        /// Signal that the specified batch of work is finished.
        /// </summary>
        /// <param name="workBatchReport">The result.</param>
        void SetFinished(WorkBatchReport workBatchReport);

        /// <summary>
        /// Called once a batch has been accepted for a station and its assignment is about to be
        /// sent.
        /// </summary>
        void SetPending(WorkBatch workBatch);

        /// <summary>
        /// Marks a batch as failed.
        /// </summary>
        void SetFailed(WorkBatch workBatch);
    }
}
