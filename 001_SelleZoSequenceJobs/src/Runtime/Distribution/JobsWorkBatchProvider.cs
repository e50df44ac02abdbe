/*
 * Turns the job manager's job list into work batches: each GetNextAsync call builds a new batch
 * with one item per enabled job, keyed by job id. The status callbacks hold no state and do
 * nothing.
 */
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Jobs.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Runtime.Distribution
{
    /// <summary>
    /// WorkBatchProvider that represents the Jobs List
    /// </summary>
    internal class JobsWorkBatchProvider : IWorkBatchProvider
    {
        private readonly JobManager jobManager;

        public JobsWorkBatchProvider(JobManager jobManager)
        {
            Guard.ArgumentNotNull(nameof(jobManager), jobManager);

            this.jobManager = jobManager;
        }

        public bool CanGetNext()
        {
            // This counts jobs whether or not they are enabled, so when jobs exist but none is
            // enabled, GetNextAsync returns a batch with empty AddedItems.
            return jobManager.Jobs.Any();
        }

        /// <summary>
        /// The count argument is not read, so three enabled jobs give three items even when count
        /// is 1.
        /// </summary>
        public Task<WorkBatch> GetNextAsync(int count, CancellationToken cancellationToken)
        {
            // A cancelled token returns WorkBatch.Empty as a completed result, not a cancelled
            // task.
            if (cancellationToken.IsCancellationRequested) {
                return Task.FromResult(WorkBatch.Empty);
            }

            var addedItems = jobManager.Jobs.Where(j => j.Enabled).Select(j => new WorkBatchItem(j.Id)).ToList();

            // A new id and UTC timestamp make each call's batch distinct, even over unchanged
            // jobs.
            return Task.FromResult(new WorkBatch() {
                Id = System.Guid.NewGuid(),
                Timestamp = DateTime.UtcNow,
                AddedItems = addedItems
            });
        }

        public void ResumeFromDelay()
        {
        }

        public void SetFailed(WorkBatch workBatch)
        {
        }

        public void SetFinished(WorkBatchReport workBatchReport)
        {
        }

        public void SetPending(WorkBatch workBatch)
        {
        }

        public void Dispose()
        {
        }
    }
}
