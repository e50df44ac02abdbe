/*
 * Applies work batches to the local job manager and blocks any activation that the batches did not
 * ask for. ProcessAsync runs on a pool thread and handles removed items before added ones. Each
 * item's key, a job id, is first added to or dropped from the assigned set under syncRoot. The job
 * is then activated or deactivated only if its current state differs. The constructor hooks
 * OnJobActivating to the manager's JobActivating event and Dispose unhooks it. That handler
 * cancels activation of any job whose id is not in the set, so the set must be updated before
 * ActivateJob is called.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Logging;

namespace SelleZo.Sequence.Jobs.Runtime.Distribution
{
    /// <summary>
    /// The work of a worker station of the jobs host (the primary worker's factory creates it): a
    /// work batch names the jobs (by id) that this host runs. Added jobs are activated, removed jobs
    /// deactivated, and the job manager may activate no other job.
    /// </summary>
    internal sealed class JobsActivationProcessor : IWorkBatchProcessor
    {
        private readonly JobHostContext context;
        private readonly ILogger logger;
        /// <summary>
        /// Ids of the jobs that the batches have assigned to this host. The event handler reads it
        /// on whatever thread raises JobActivating, so every access holds syncRoot.
        /// </summary>
        private readonly HashSet<Guid> assignedJobs = new HashSet<Guid>();
        private readonly object syncRoot = new object();

        public JobsActivationProcessor(JobHostContext context, ILogger logger)
        {
            SelleZo.Sequence.Jobs.Utility.Guard.ArgumentNotNull(nameof(context), context);
            this.context = context;
            this.logger = logger;
            // Subscribing here makes the block apply from creation on: until a batch adds a job
            // id, every activation attempt on this manager is cancelled.
            this.context.Manager.JobActivating += OnJobActivating;
        }

        public Task ProcessAsync(WorkBatchProcessContext workBatchProcessContext)
        {
            return Task.Run(() =>
            {
                JobManager manager = context.Manager;
                // A null list is treated as empty. Removals come first, and cancellation is not
                // checked between them, so a cancelled batch still deactivates every removed job.
                foreach (WorkBatchItem item in workBatchProcessContext.WorkBatch.RemovedItems ?? new WorkBatchItemsCollection())
                {
                    Process(workBatchProcessContext, item, false, manager);
                }
                foreach (WorkBatchItem item in workBatchProcessContext.WorkBatch.AddedItems ?? new WorkBatchItemsCollection())
                {
                    // Cancellation is checked before each addition. The exception ends the task
                    // with the remaining additions neither processed nor reported.
                    workBatchProcessContext.CancellationToken.ThrowIfCancellationRequested();
                    Process(workBatchProcessContext, item, true, manager);
                }
            });
        }

        private void Process(WorkBatchProcessContext workBatchProcessContext, WorkBatchItem item, bool activate, JobManager manager)
        {
            try
            {
                // The key is unboxed as a Guid. A key of another type throws InvalidCastException,
                // which the catch below reports as a failed item.
                Guid jobId = (Guid)item.Key;
                // The set changes before the job lookup, so an id is recorded even when the job
                // does not exist. It also changes before ActivateJob, so OnJobActivating lets that
                // activation through.
                lock (syncRoot)
                {
                    if (activate)
                        assignedJobs.Add(jobId);
                    else
                        assignedJobs.Remove(jobId);
                }

                Job job = manager.GetJob(jobId);
                if (job == null)
                {
                    throw new InvalidOperationException($"Job '{jobId}' does not exist in job host '{context.Name}'.");
                }
                // Only a real state change calls the manager. Adding an already active job or
                // removing an inactive one is still marked as success.
                if (activate && !job.IsActive)
                {
                    manager.ActivateJob(job);
                }
                else if (!activate && job.IsActive)
                {
                    manager.DeactivateJob(job);
                }
                if (logger != null && logger.IsInformationEnabled())
                {
                    logger.Information($"Job '{job.Name}' {(activate ? "activated" : "deactivated")} by work batch '{workBatchProcessContext.WorkBatch.Id}'.");
                }
                workBatchProcessContext.WorkBatchReportBuilder.MarkSuccess(item);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing job or a bad key, is logged when a logger exists
                // and marked failed for this item only. The loops go on with the next item.
                if (logger != null)
                {
                    logger.Error($"Work batch item '{item.Key}' failed.", ex);
                }
                workBatchProcessContext.WorkBatchReportBuilder.MarkFailed(item, ex);
            }
        }

        private void OnJobActivating(object sender, CancellableJobEventArgs e)
        {
            lock (syncRoot)
            {
                // Only sets Cancel, for unassigned jobs; it never clears a Cancel that another
                // handler set.
                if (!assignedJobs.Contains(e.Job.Id))
                {
                    e.Cancel = true;
                }
            }
        }

        public void ResumeFromDelay()
        {
        }

        public void Dispose()
        {
            this.context.Manager.JobActivating -= OnJobActivating;
        }
    }
}
