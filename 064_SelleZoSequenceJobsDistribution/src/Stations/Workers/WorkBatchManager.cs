/*
 * Manages the worker's single current batch and the processor that runs it. The current batch is
 * kept as a WorkBatchProcess (batch, context with its report builder, and task) inside a
 * ThreadSafeResource. ProcessWorkBatchAsync replaces it, the getters read it, and WaitAsync awaits
 * its task and then returns its report. Item events from the processor are passed on: ItemFinished
 * goes to subscribers, and ItemAdded is appended to the current batch or starts a new one. Only a
 * processor that implements IWorkBatchItemStatusEvents produces these events.
 */
namespace SelleZo.Sequence.Jobs.Distribution.Stations.Workers
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    internal sealed class WorkBatchManager : IDisposable, IMightDelay
    {
        private static readonly Task<WorkBatch> completedTask;

        private bool isDisposed;
        internal event Action<WorkBatchItem> ItemFinished;

        private readonly IWorkBatchProcessor workBatchProcessor;
        private ThreadSafeResource<WorkBatchProcess> workBatchProcess;

        /// <summary>
        /// Builds a task that has already completed with WorkBatch.Empty as its result.
        /// </summary>
        static WorkBatchManager()
        {
            var completionSource = new TaskCompletionSource<WorkBatch>();
            completionSource.SetResult(WorkBatch.Empty);
            completedTask = completionSource.Task;
        }

        public WorkBatchManager(IWorkBatchProcessor workBatchProcessor)
        {
            this.workBatchProcessor = workBatchProcessor ?? throw new ArgumentNullException(nameof(workBatchProcessor));
            // A processor without IWorkBatchItemStatusEvents is not subscribed, so ItemFinished is
            // never raised and added items are never recorded.
            if (this.workBatchProcessor is IWorkBatchItemStatusEvents itemStatusEvents)
            {
                itemStatusEvents.ItemFinished += OnItemFinished;
                itemStatusEvents.ItemAdded += OnItemAdded;
            }
            this.workBatchProcess = new ThreadSafeResource<WorkBatchProcess>(WorkBatchProcess.Empty);
        }

        private void OnItemFinished(WorkBatchItem item)
        {
            this.ItemFinished?.Invoke(item);
        }

        private void OnItemAdded(WorkBatchItem item)
        {
            // With no process yet, a new batch holding only this item becomes the current process.
            // That process's task is created but not started, so GetCurrentWorkBatch returns the
            // one-item batch. Only the initial Empty process is IsEmpty, so after any batch has
            // been stored, added items are appended to that batch.
            this.workBatchProcess.ReadUpgradable(p =>
            {
                if (p.IsEmpty)
                {
                    var workBatch = new WorkBatch();
                    workBatch.AddedItems.Add(item);
                    this.workBatchProcess.Write(new WorkBatchProcess(workBatch));
                }
                else
                {
                    this.workBatchProcess.Write(() => p.WorkBatch.AddedItems.Add(item));
                }
            });
        }

        private void AddAdditionalItem(WorkBatchItem item)
        {
            this.workBatchProcess.Write(p => p.WorkBatch.AddedItems.Add(item));
        }

        public Task ProcessWorkBatchAsync(WorkBatch batch, JobExecutionContext executionContext, CancellationToken cancellationToken)
        {
            WorkBatchProcess process = null;
            // The context is built and processing is started inside the write, so the stored
            // process and its running task always belong together. The previous process is
            // replaced without being cancelled here; stopping it is left to the caller's token.
            this.workBatchProcess.Write(_ =>
            {
                var context = new WorkBatchProcessContext(batch, executionContext, cancellationToken);
                return process = new WorkBatchProcess(context, workBatchProcessor.ProcessAsync(context));
            });
            return process.Task;
        }

        public WorkBatch GetCurrentWorkBatch()
            => this.workBatchProcess.Read(r => !r.Task.IsCompleted ? r.WorkBatch : WorkBatch.Empty);

        public WorkBatchReport GetCurrentWorkBatchReport()
            => this.workBatchProcess.Read(r => r.WorkBatchProcessContext.WorkBatchReportBuilder.WorkBatchReport);

        public async Task<WorkBatchReport> WaitAsync(CancellationToken cancellationToken)
        {
            // The process is read once, so the report returned belongs to the task that was
            // awaited even if a new batch replaces it meanwhile.
            var process = this.workBatchProcess.Read();
            await process.Task.SafeWaitAsync(cancellationToken);
            return process.WorkBatchProcessContext.WorkBatchReportBuilder.WorkBatchReport;
        }

        public void ResumeFromDelay()
            => this.workBatchProcessor.ResumeFromDelay();

        private void Dispose(bool disposing)
        {
            // Repeated calls do nothing. The manager owns the processor: it unsubscribes from its
            // events and then disposes it.
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    if (this.workBatchProcessor is IWorkBatchItemStatusEvents itemStatusEvents)
                    {
                        itemStatusEvents.ItemFinished -= this.OnItemFinished;
                        itemStatusEvents.ItemAdded -= OnItemAdded;
                    }
                    workBatchProcessor.Dispose();
                }
                isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Holds one batch, its processing context and its task, none of which change after
        /// construction.
        /// </summary>
        private class WorkBatchProcess
        {
            public Task Task { get; }
            public WorkBatchProcessContext WorkBatchProcessContext { get; }
            public WorkBatch WorkBatch { get; }
            public static WorkBatchProcess Empty { get; } = new WorkBatchProcess();
            public bool IsEmpty { get; }

            /// <summary>
            /// The Empty process has an already-completed task whose result is
            /// WorkBatchReport.Empty.
            /// </summary>
            private WorkBatchProcess()
            {
                this.IsEmpty = true;
                this.WorkBatch = Distribution.WorkBatch.Empty;
                this.Task = Task.FromResult(WorkBatchReport.Empty);
                this.WorkBatchProcessContext = Distribution.WorkBatchProcessContext.Empty;
            }

            public WorkBatchProcess(WorkBatchProcessContext workBatchProcessContext, Task task)
            {
                WorkBatchProcessContext = workBatchProcessContext;
                this.WorkBatch = workBatchProcessContext.WorkBatch;
                this.Task = task;
            }

            /// <summary>
            /// Used for batches created from item events: no execution context, no cancellation,
            /// and an unstarted task whose result would be the builder's report.
            /// </summary>
            public WorkBatchProcess(WorkBatch workBatch)
            {
                this.WorkBatch = workBatch;
                this.WorkBatchProcessContext = new WorkBatchProcessContext(workBatch, null, CancellationToken.None);
                this.Task = new Task<WorkBatchReport>(() => this.WorkBatchProcessContext.WorkBatchReportBuilder.WorkBatchReport);
            }
        }
    }
}
