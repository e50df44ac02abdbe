/*
 * Runs each assigned work batch on its own long-running task. Each task impersonates the
 * authenticated user and enters a workflow instance synchronization scope. It then loads every
 * workflow instance in the batch by id, redirects it if idle, and records success or failure per
 * item in the batch report. In-flight tasks are kept in a locked set so Dispose can wait for them.
 * How much is logged depends on the logger's enabled levels.
 */
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.WorkflowRedirect
{
    internal class RedirectWorkerBatchProcessor : IWorkBatchProcessor, IDisposable, IMightDelay
    {
        private readonly ILogger logger;
        private readonly AuthenticatedUser authenticatedUser;
        private bool isDisposed;
        /// <summary>
        /// In-flight tasks, guarded by locking the set itself; each task removes itself in its
        /// finally block.
        /// </summary>
        private HashSet<Task> tasks;

        public RedirectWorkerBatchProcessor(AuthenticatedUser authenticatedUser, ILogger logger)
        {
            // The message delegate runs only when the user is null, so the principal's name is
            // read only on that failure.
            ArgumentNotNull(nameof(authenticatedUser), authenticatedUser, () => $"Couldn't authenticate current user '{Thread.CurrentPrincipal.Identity.Name}'");
            ArgumentNotNull(nameof(logger), logger);

            this.authenticatedUser = authenticatedUser;
            this.logger = logger;

            tasks = new HashSet<Task>();
        }

        /// <summary>
        /// No delay state is kept, so this does nothing.
        /// </summary>
        public void ResumeFromDelay()
        {
        }

        public Task ProcessAsync(WorkBatchProcessContext workBatchProcessContext)
        {
            // Declared before the lambda so the lambda can capture it and remove its own task; the
            // task is created unstarted, so the variable is assigned before the body runs.
            Task task = null;

            // LongRunning is used because the body works through items one after another and
            // blocks on each lookup and redirect.
            task = new Task(() =>
            {
                try
                {
                    using (SecurityManager.Impersonate(authenticatedUser))
                    {
                        using (new WorkflowInstanceSynchronizationScope())
                        {
                            if (logger.IsDebugEnabled())
                            {
                                logger.Debug($"[ProcessAsync] Starting to redirect WorkBatch id '{workBatchProcessContext.WorkBatch.Id}' with ({workBatchProcessContext.WorkBatch.AddedItems.Count}) instances: {workBatchProcessContext.WorkBatch.AddedItems.FormatAsString()}.");
                            }
                            else if (logger.IsInformationEnabled())
                            {
                                logger.Information($"[ProcessAsync] Starting to redirect WorkBatch id '{workBatchProcessContext.WorkBatch.Id}' with ({workBatchProcessContext.WorkBatch.AddedItems.Count}) instances.");
                            }

                            IWorkflowExecutionService workflowExecutionService = null;
                            // The service is only fetched when there are items; with an empty
                            // batch the loop below never runs, so the null is never used.
                            if (workBatchProcessContext.WorkBatch.AddedItems.Count > 0)
                            {
                                workflowExecutionService = workBatchProcessContext.JobExecutionContext.GetService<IWorkflowExecutionService>();
                            }

                            foreach (var workBatchItem in workBatchProcessContext.WorkBatch.AddedItems)
                            {
                                // Cancellation is checked before each item; items not reached are
                                // marked neither succeeded nor failed.
                                if (workBatchProcessContext.CancellationToken.IsCancellationRequested)
                                {
                                    break;
                                }

                                var workflowInstanceId = (long)workBatchItem.Key;
                                try
                                {
                                    var workflowInstance = workflowExecutionService.GetWorkflowInstance(workflowInstanceId);

                                    // Checked again after the lookup, so a cancellation that
                                    // arrives during the fetch stops before the redirect and
                                    // before the item is marked.
                                    if (workBatchProcessContext.CancellationToken.IsCancellationRequested)
                                    {
                                        break;
                                    }

                                    // Only Idle instances are redirected; an instance in any other
                                    // status skips the redirect but still falls through and is
                                    // marked as a success.
                                    if (workflowInstance.Status == WorkflowInstanceStatus.Idle)
                                    {
                                        if (logger.IsDebugEnabled())
                                        {
                                            logger.Debug($"[ProcessAsync] Starting to redirect workflow '{workflowInstance.Workflow.Name}' instance: {workflowInstanceId}.");
                                        }

                                        // The redirect runs under the workflow's default culture.
                                        using (GlobalizationContext.Create(workflowInstance.Workflow.DefaultCulture, LocalizationContext.Create()))
                                        {
                                            workflowInstance.Redirect();
                                        }
                                    }
                                    // Wrapped on its own so a failure to record success is only
                                    // logged, instead of reaching the outer catch and marking the
                                    // same item failed.
                                    try
                                    {
                                        workBatchProcessContext.WorkBatchReportBuilder.MarkSuccess(workBatchItem);
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.Error($"Error marking success for item '{workBatchItem.Key}'", ex);
                                    }

                                    if (logger.IsDebugEnabled())
                                    {
                                        logger.Debug($"[ProcessAsync] Successful redirect of workflow '{workflowInstance.Workflow.Name}' instance: {workflowInstanceId}.");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any lookup or redirect exception is logged and the item is
                                    // marked failed; the loop then continues with the next item.
                                    logger.Error($"[ProcessAsync] Failed to redirect workflow instance: {workflowInstanceId}.", ex);

                                    try
                                    {
                                        workBatchProcessContext.WorkBatchReportBuilder.MarkFailed(workBatchItem, ex);
                                    }
                                    catch (Exception ex1)
                                    {
                                        logger.Error($"Error marking failure for item '{workBatchItem.Key}'", ex1);
                                    }
                                }
                            }

                            // At debug level the full succeeded and failed lists are logged, as a
                            // warning when any item failed.
                            if (logger.IsDebugEnabled())
                            {
                                var report = workBatchProcessContext.WorkBatchReportBuilder.WorkBatchReport;
                                if (report.FailedItems.Any())
                                {
                                    logger.Warning($"[ProcessAsync] Finished redirecting WorkBatch id '{workBatchProcessContext.WorkBatch.Id}'.\n({report.SucceededItems.Count()}) Succeeded: {report.SucceededItems.FormatAsString()}.\n({report.FailedItems.Count()})Failed: {report.FailedItems.FormatAsString()}.");
                                }
                                else
                                {
                                    logger.Debug($"[ProcessAsync] Finished redirecting WorkBatch id '{workBatchProcessContext.WorkBatch.Id}'.\n({report.SucceededItems.Count()}) instances: {report.SucceededItems.FormatAsString()}.");
                                }
                            }
                            else if (logger.IsWarningEnabled())
                            {
                                // Without debug, failures are logged with counts. The success
                                // summary is logged only when both warning and information levels
                                // are enabled.
                                var report = workBatchProcessContext.WorkBatchReportBuilder.WorkBatchReport;
                                if (report.FailedItems.Any())
                                {
                                    logger.Warning($"[ProcessAsync] Finished redirecting WorkBatch id '{workBatchProcessContext.WorkBatch.Id}'. ({report.SucceededItems.Count()}) Succeeded.\n({report.FailedItems.Count()})Failed{report.FailedItems.FormatAsString()}.");
                                }
                                else if (logger.IsInformationEnabled())
                                {
                                    logger.Information($"[ProcessAsync] Finished redirecting WorkBatch id '{workBatchProcessContext.WorkBatch.Id}' with ({report.SucceededItems.Count()}) instances.");
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs whatever the outcome, so Dispose never waits on a task that has already
                    // finished.
                    lock (tasks)
                    {
                        tasks.Remove(task);
                    }
                }
            }, TaskCreationOptions.LongRunning);

            // Add and Start happen under the same lock, so a task that finishes at once still
            // blocks in its finally until it has been added, and Remove cannot run before Add.
            lock (tasks)
            {
                tasks.Add(task);
                task.Start(TaskScheduler.Default);
            }

            return task;
        }

        /// <summary>
        /// The message factory is only invoked when the value is null.
        /// </summary>
        private static void ArgumentNotNull(string paramName, object paramValue, Func<string> message = null)
        {
            if (paramValue == null)
                throw new ArgumentNullException(paramName, message?.Invoke());
        }

        /// <summary>
        /// Blocks until every task tracked at the time of the call has completed; later calls do
        /// nothing once isDisposed is set.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    Task[] pending;
                    lock (tasks)
                    {
                        pending = tasks.ToArray();
                    }
                    // Waits outside the lock, since a running task's finally block needs this
                    // lock to remove itself.
                    Task.WaitAll(pending);
                }
                isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
