/*
 * Implements the worker behaviour where each finished item is reported to the leader as soon as it
 * completes, not only when the whole batch ends. On start, and whenever the leader sends a
 * QueryWorkBatchMessage, the worker sends its current batch to the leader. An assignment addressed
 * to this worker starts processing through the WorkBatchManager that the context shares. The
 * manager's ItemFinished event, subscribed in the constructor and removed in OnDisposing, turns
 * each completed item into a FinishedWorkBatchMessage.
 */
using SelleZo.Sequence.Jobs.Distribution.Messages;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Workers
{
    internal class InstantAssignmentWorkerState : WorkerState
    {
        public InstantAssignmentWorkerState(IStationDetails leader, WorkerStationContext context, IFilteredNotificationService notificationService)
            : base(leader, context, notificationService)
        {
            // The manager belongs to the context and outlives this state, so the handler is
            // detached again in OnDisposing.
            context.WorkBatchManager.ItemFinished += OnItemFinished;
        }

        protected override void Run()
        {
            base.Run();
            this.SendWorkBatchReport();
        }

        private void OnItemFinished(WorkBatchItem item)
        {
            // A new builder starts with every item of the batch marked "not processed yet", so
            // each report marks only this one item as succeeded. For a batch of A and B where A
            // finishes, the report has A succeeded and B still pending.
            var builder = new WorkBatchReportBuilder(this.Context.WorkBatchManager.GetCurrentWorkBatch());
            try
            {
                builder.MarkSuccess(item);
            }
            catch (System.Exception ex)
            {
                // MarkSuccess throws when the item is not in the current batch. Here that is only
                // logged, and the report is still sent without the success.
                this.Logger.Error($"Error marking success for item '{item.Key}'", ex);
            }
            this.Send(new FinishedWorkBatchMessage() { Sender = this.Context.Details, Recipients = LeaderRecipient, WorkBatchReport = builder.WorkBatchReport });
        }

        protected override void OnMessage(QueryWorkBatchMessage message)
        {
            if (FromLeader(message))
                this.SendWorkBatchReport();
        }

        protected override void OnMessage(WorkBatchAssignmentMessage message)
        {
            if (FromLeader(message) && message.IsExplicitlyIntendedFor(this.Context.Details))
            {
                if (this.Logger.IsInformationEnabled())
                    this.Logger.Information($"Starting to process WorkBatch {message.WorkBatch.ToString()}");
                // The returned task is not awaited; results reach the leader item by item through
                // OnItemFinished. Only the station-wide token can cancel this processing.
                this.Context.WorkBatchManager.ProcessWorkBatchAsync(message.WorkBatch, this.Context.JobExecutionContext, Context.CancellationToken);
            }
        }

        protected override void OnMessage(ResumeFromDelayMessage message)
        {
            Context.Logger.Information("Resuming from delay");
            this.Context.WorkBatchManager.ResumeFromDelay();
        }

        private WorkBatch SendWorkBatchReport()
        {
            // Once the batch's task has completed, GetCurrentWorkBatch gives WorkBatch.Empty, so
            // an idle worker reports Empty.
            var workBatch = this.Context.WorkBatchManager.GetCurrentWorkBatch();
            this.Send(new WorkBatchReportMessage()
            {
                Sender = this.Context.Details,
                Recipients = this.LeaderRecipient,
                WorkBatch = workBatch,
                NextWorkBatchSize = this.Context.WorkOptions.WorkBatchSize
            });
            return workBatch;
        }

        protected override void OnDisposing()
        {
            base.OnDisposing();
            Context.WorkBatchManager.ItemFinished -= this.OnItemFinished;
        }
    }
}
