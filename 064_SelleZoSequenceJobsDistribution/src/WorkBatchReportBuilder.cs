/*
 * Records per-item results for one batch. Every added or removed item starts out failed with a
 * "not processed yet" error, and each MarkSuccess or MarkFailed moves one item between the success
 * set and the failure map. Each read of WorkBatchReport builds a new report from the current sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Jobs.Distribution
{
    public sealed class WorkBatchReportBuilder
    {
        private readonly WorkBatch workBatch;

        private HashSet<WorkBatchItem> allItems;
        private HashSet<WorkBatchItem> succeededItems;
        private Dictionary<WorkBatchItem, FailedWorkBatchItem> failedItems;

        public WorkBatchReport WorkBatchReport
            => new WorkBatchReport(this.workBatch, this.succeededItems, this.failedItems.Values);


        public WorkBatchReportBuilder(WorkBatch workBatch)
        {
            this.workBatch = workBatch ?? throw new ArgumentNullException(nameof(workBatch));
            // Added and removed items are merged, and an item present in both counts once.
            this.allItems = new HashSet<WorkBatchItem>(workBatch.AddedItems.Union(workBatch.RemovedItems));
            this.succeededItems = new HashSet<WorkBatchItem>();
            // Keys come from a HashSet, so ToDictionary meets no duplicate key.
            this.failedItems = this.allItems.ToDictionary(i => i, i => new FailedWorkBatchItem(i, WorkBatchItemNotProcessedYetException.Instance));
        }

        public void MarkSuccess(WorkBatchItem workBatchItem)
        {
            this.EnsureItemBelongs(workBatchItem);

            // For a batch of A and B, MarkSuccess(A) leaves A succeeded and B failed as not
            // processed yet.
            this.failedItems.Remove(workBatchItem);
            this.succeededItems.Add(workBatchItem);
        }

        public void MarkFailed(WorkBatchItem workBatchItem, Exception ex)
        {
            this.EnsureItemBelongs(workBatchItem);

            this.succeededItems.Remove(workBatchItem);
            // The indexer replaces any earlier failure, so the latest exception is kept.
            this.failedItems[workBatchItem] = new FailedWorkBatchItem(workBatchItem, ex);
        }

        private void EnsureItemBelongs(WorkBatchItem workBatchItem)
        {
            // An item outside both the added and removed items throws ArgumentException.
            if (!this.allItems.Contains(workBatchItem))
                throw new ArgumentException("The specified WorkBatchItem doesn't belong to this WorkBatch");
        }
    }
}
