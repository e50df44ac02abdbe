/*
 * Records a job's start and completion through the data provider. Each call copies the job's run
 * fields into a JobData and sends the update through an exponential-backoff retry, filtered by the
 * provider's error detection. Both calls block until the retry finishes. A cancellation is
 * swallowed silently, and any other failure is traced and swallowed, so history errors never reach
 * the caller. The token used is whatever SetCancellationToken last stored, and it is the default
 * (never cancelled) until then.
 */
using System;
using System.Threading;
using SelleZo.Sequence.Jobs.Data;
using SelleZo.Sequence.Jobs.Diagnostics;

namespace SelleZo.Sequence.Jobs
{
    internal sealed class JobHistoryManager
    {
        private readonly IJobHostDataProvider dataProvider;
        private readonly Retry retry;
        private CancellationToken cancellationToken;

        internal JobHistoryManager(IJobHostDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
            retry = Retry.Create(Retry.ExponentialRetryBackoff, this.dataProvider.ErrorDetection);
        }

        internal void OnJobStarted(JobMetadata job, out int historyId)
        {
            // Set before the try so that a cancelled or failed update leaves the caller with a
            // history id of 0.
            historyId = 0;
            try
            {
                JobData jobData = CreateJobData(job);
                // The asynchronous retry is awaited synchronously, so the calling thread is held
                // through every retry delay.
                historyId = retry.ExecuteAsync(() => dataProvider.UpdateJobStartedAsync(jobData), cancellationToken)
                    .GetAwaiter().GetResult();
            }
            catch (OperationCanceledException)
            {
                // Do not record any diagnostics for a cancellation.
            }
            catch (Exception exc)
            {
                DiagnosticUtility.Trace.JobHistoryManagerFailedToUpdateJobStarted(job, exc);
            }
        }

        internal void OnJobCompleted(JobMetadata job)
        {
            try
            {
                JobData jobData = CreateJobData(job);
                retry.ExecuteAsync(() => dataProvider.UpdateJobCompletedAsync(jobData), cancellationToken)
                    .GetAwaiter().GetResult();
            }
            catch (OperationCanceledException)
            {
                // Do not record any diagnostics for a cancellation.
            }
            catch (Exception exc)
            {
                DiagnosticUtility.Trace.JobHistoryManagerFailedToUpdateJobCompleted(job, exc);
            }
        }

        /// <summary>
        /// Affects only calls made after this one; an update already running keeps the token it
        /// started with.
        /// </summary>
        internal void SetCancellationToken(CancellationToken cancellationToken)
        {
            this.cancellationToken = cancellationToken;
        }

        private static JobData CreateJobData(JobMetadata job)
        {
            // Only the run-related fields are copied; the definition and UpdatedAt are not sent.
            return new JobData
            {
                Id = job.Id,
                LastRunTime = job.LastRunTime,
                LastRunResult = job.LastRunResult,
                LastRunDuration = job.LastRunDuration,
                LastRunError = job.LastRunError,
                LastHistoryId = job.LastHistoryId
            };
        }
    }
}
