/*
 * Tracks which workflow instances are pending per work batch and advances the persisted "last
 * redirect at" date for one work batch provider. The date only moves once no redirection at or
 * before it is still pending. The outer key is the batch id; the inner map links each workflow
 * instance id to the redirect date it belongs to. Finished dates are posted to an ActionBlock,
 * which handles them one at a time. Reads and writes of the stored date share persistenceLocker.
 */
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Jobs.WorkflowRedirect.Data;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks.Dataflow;

namespace SelleZo.Sequence.Jobs.WorkflowRedirect
{
    internal sealed class SynchronizationTracker
        : ConcurrentDictionary<Guid, ConcurrentDictionary<long, DateTime>>
    {
        private readonly IRedirectDataProvider provider;
        private readonly ILogger logger;
        private readonly Guid workBatchProviderId;
        /// <summary>
        /// Dates whose pending items have drained but which cannot be persisted yet because an
        /// earlier date is still pending; only the ActionBlock's handler changes it.
        /// </summary>
        private readonly HashSet<DateTime> finishedRedirections;
        /// <summary>
        /// Processes posted dates in order with the block's default parallelism of one, so the
        /// finished-date set needs no lock.
        /// </summary>
        private readonly ActionBlock<DateTime> updateActions;
        private readonly object persistenceLocker;

        /// <summary>
        /// The last date read from or written to the store, guarded by persistenceLocker.
        /// </summary>
        private DateTime persistedLastRedirect;

        internal SynchronizationTracker(IServiceProvider serviceProvider, Guid workBatchProviderId, ILogger logger)
        {
            var workflowEngine = serviceProvider.GetService<IWorkflowEngine>();

            provider = workflowEngine.GetDataProviderWithCheck<IRedirectDataProvider>();

            // Default value is need to process all the instances.
            finishedRedirections = new HashSet<DateTime> { new DateTime(1970, 1, 1) };

            this.workBatchProviderId = workBatchProviderId;

            updateActions = new ActionBlock<DateTime>((redirectDate) =>
            {
                try
                {
                    QueueUpdateLastRedirect(redirectDate);
                }
                catch (Exception ex)
                {
                    this.logger.Error($"[QueueUpdateLastRedirect] Update failed for redirect date: {redirectDate}.", ex);
                }
            });

            this.logger = logger;
            persistenceLocker = new object();
        }

        /// <summary>
        /// Creates the batch's inner map on first use; returns false if the instance is already
        /// recorded in that batch.
        /// </summary>
        internal bool TryAdd(Guid batchId, long workflowInstanceId, DateTime lastRedirectDate)
        {
            return GetOrAdd(batchId, id => new ConcurrentDictionary<long, DateTime>()).TryAdd(workflowInstanceId, lastRedirectDate);
        }

        /// <summary>
        /// Keeps only ids not pending in any batch, so an instance is not handed out twice; each id
        /// scans every batch.
        /// </summary>
        internal List<WorkBatchItem> GetNonPendingBatchItems(IEnumerable<long> workflowInstanceIds)
        {
            return workflowInstanceIds
                .Where(workflowInstanceId => !this.Any(batch => batch.Value.ContainsKey(workflowInstanceId)))
                .Select(m => new WorkBatchItem(m))
                .ToList();
        }

        internal void TryUpdateLastRedirectAt(DateTime redirectDate)
        {
            if (logger.IsInformationEnabled())
            {
                logger.Information($"[TryUpdateLastRedirectAt] Posting to ActionBlock with redirect: {redirectDate}");
            }
            // Post returns at once; the update runs later on the block, whose handler logs
            // exceptions instead of letting them escape.
            updateActions.Post(redirectDate);
        }

        internal DateTime GetLastRedirect()
        {
            lock (persistenceLocker)
            {
                // Reads the store on every call and refreshes the cached value that
                // UpdateLastRedirect compares against.
                persistedLastRedirect = provider.GetLastRedirectAt(workBatchProviderId);
                return persistedLastRedirect;
            }
        }

        internal IEnumerable<long> SelectWorkflowInstances(int count, long lastWorkflowInstanceId, DateTime lastRedirectDate, DateTime currentRedirectDate) =>
            provider.SelectWorkflowInstances(1, 0, count, lastWorkflowInstanceId, lastRedirectDate, currentRedirectDate);

        /// <summary>
        /// Returns null when nothing is pending.
        /// </summary>
        private DateTime? GetEarliestPending()
        {
            var allredirections = Values.SelectMany(m => m.Values);
            if (allredirections.Any())
            {
                return allredirections.Min();
            }
            return null;
        }
        private bool HasPendingBeforeRedirection(DateTime redirectionDate)
        {
            return Values.SelectMany(m => m.Values).Any(m => m < redirectionDate);
        }

        private bool IsPendingEmptyForRedirection(DateTime redirectionDate)
        {
            return !Values.SelectMany(m => m.Values).Any(m => m == redirectionDate);
        }

        /// <summary>
        /// Example: 10:00 finished earlier and 10:05 items are still pending. When 10:10 finishes,
        /// it is added, but pending 10:05 is earlier, so nothing is persisted. When 10:05 finishes
        /// with nothing else pending, the largest finished date, 10:10, is chosen. Every date up to
        /// 10:10 is dropped and 10:10 is written.
        /// </summary>
        private void QueueUpdateLastRedirect(DateTime finishedRedirectionDate)
        {
            if (logger.IsDebugEnabled())
            {
                logger.Debug($"[QueueUpdateLastRedirect] Queuing Update for finished redirect date: {finishedRedirectionDate}");
            }
            if (this.IsPendingEmptyForRedirection(finishedRedirectionDate))
            {
                finishedRedirections.Add(finishedRedirectionDate);
                DateTime lastRedirectToUpdate;
                if (this.TryGetCompletedRedirectBeforeMinPending(finishedRedirectionDate, out lastRedirectToUpdate))
                {
                    if (this.TryRemoveLowerRedirectionValues(lastRedirectToUpdate))
                    {
                        this.UpdateLastRedirect(lastRedirectToUpdate);
                    }
                }
            }
        }

        private void UpdateLastRedirect(DateTime lastRedirectToUpdate)
        {
            lock (persistenceLocker)
            {
                // The stored date never moves backwards, and the write and cache update happen
                // inside the same lock as GetLastRedirect.
                if (lastRedirectToUpdate > persistedLastRedirect)
                {
                    provider.UpdateLastRedirectAt(workBatchProviderId, lastRedirectToUpdate);
                    persistedLastRedirect = lastRedirectToUpdate;
                    logger.Information($"[UpdateLastRedirect] Updating DB with new redirect date: {lastRedirectToUpdate}");
                }
            }
        }

        /// <summary>
        /// Fails if any pending date is earlier than the finished one. Otherwise it picks the
        /// latest finished date that is before the earliest pending date, or the latest finished
        /// date overall when nothing is pending.
        /// </summary>
        private bool TryGetCompletedRedirectBeforeMinPending(DateTime finishedRedirectionDate, out DateTime lastRedirectToUpdate)
        {
            lastRedirectToUpdate = DateTime.MinValue;
            if (this.HasPendingBeforeRedirection(finishedRedirectionDate))
            {
                return false;
            }
            var earliestPending = GetEarliestPending();
            IEnumerable<DateTime> possibleLastRedirections;
            if (earliestPending != null)
            {
                possibleLastRedirections = finishedRedirections.Where(m => m < earliestPending);
            }
            else
            {
                possibleLastRedirections = finishedRedirections;
            }

            if (possibleLastRedirections.Any())
            {
                lastRedirectToUpdate = possibleLastRedirections.Max();
                return true;
            }
            return false;
        }

        private bool TryRemoveLowerRedirectionValues(DateTime limit)
        {
            // Removes the chosen date too, so it is persisted only once.
            return finishedRedirections.RemoveWhere(m => m <= limit) > 0;
        }
    }
}
