/*
 * Implements the worker behaviour where one result is sent for the whole batch after it completes,
 * and where a batch can be abandoned. Two token sources are kept. workBatchCancellationTokenSource
 * cancels only the current batch; combinedCancellationTokenSource links it with the station token
 * and is what processing and waiting observe. An assignment cancels any running batch, makes fresh
 * sources, starts processing and waits. When the wait ends without cancellation, a
 * FinishedWorkBatchMessage goes to the leader.
 */
using SelleZo.Sequence.Jobs.Distribution.Messages;
using System.Threading;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Workers
{
    internal class RequestDrivenAssignmentWorkerState : WorkerState
    {
        private CancellationTokenSource workBatchCancellationTokenSource;
        private CancellationTokenSource combinedCancellationTokenSource;

        public RequestDrivenAssignmentWorkerState(IStationDetails leader, WorkerStationContext context, IFilteredNotificationService notificationService)
            : base(leader, context, notificationService)
        {
            this.workBatchCancellationTokenSource = new CancellationTokenSource();
            // These first sources are not linked to each other or to the station token; an
            // assignment replaces both.
            this.combinedCancellationTokenSource = new CancellationTokenSource();
        }

        protected override void Run()
        {
            base.Run();
            // The batch manager is shared through the context, so a batch started under an earlier
            // state may still be running. If one is, waiting resumes so that its completion is
            // reported to this leader.
            if (this.SendWorkBatchReport() != Distribution.WorkBatch.Empty)
                this.WaitForWorkBatchCompletion();
        }

        public override void Stop()
        {
            // Cancelling the combined source before stopping makes a pending wait log the batch as
            // cancelled instead of reporting it. Cancelling a linked source does not cancel the
            // per-batch source it was built from.
            this.combinedCancellationTokenSource.Cancel();
            base.Stop();
        }

        protected override void OnConnectivityLost()
        {
            base.OnConnectivityLost();
            // Runs after the base handler, which switches to waiting for a leader, so the pending
            // wait ends as cancelled.
            this.combinedCancellationTokenSource.Cancel();
        }

        protected WorkBatch SendWorkBatchReport()
        {
            var workBatch = Context.WorkBatchManager.GetCurrentWorkBatch();
            this.Send(new WorkBatchReportMessage() { Sender = Context.Details, Recipients = LeaderRecipient, WorkBatch = workBatch, NextWorkBatchSize = Context.WorkOptions.WorkBatchSize });
            return workBatch;
        }

        protected override void OnMessage(QueryWorkBatchMessage message)
        {
            if (FromLeader(message))
            {
                // Every query from the leader counts as a sign of life for the heartbeat.
                this.OnMessageReceivedFromStation(LeaderDetails);
                // A query addressed to this worker by name is treated as the leader having timed
                // it out. The running batch is cancelled before the report is sent.
                if (message.IsExplicitlyIntendedFor(Context.Details))
                {
                    this.Context.Logger.Warning("I was timed-out by the leader.");
                    this.CancelCurrentWork();
                }
                SendWorkBatchReport();
            }
        }

        protected override void OnMessage(WorkBatchAssignmentMessage message)
        {
            if (FromLeader(message) && message.IsExplicitlyIntendedFor(Context.Details))
            {
                OnMessageReceivedFromStation(LeaderDetails);

                var currentWork = this.Context.WorkBatchManager.GetCurrentWorkBatch();
                // If the same batch is assigned again, it is ignored, so processing already under
                // way is not restarted.
                if (currentWork != message.WorkBatch)
                {
                    if (this.Logger.IsInformationEnabled())
                        this.Logger.Information($"Starting to process WorkBatch {message.WorkBatch.ToString()}");

                    // Only the per-batch source is cancelled; the station token stays live for the
                    // new batch.
                    if (currentWork != Distribution.WorkBatch.Empty)
                        this.CancelCurrentWork();

                    this.workBatchCancellationTokenSource = new CancellationTokenSource();
                    // The fresh per-batch source means cancelling the old batch cannot touch the
                    // new one. The new combined token fires on a per-batch cancel or on station
                    // cancellation.
                    this.combinedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.workBatchCancellationTokenSource.Token, Context.CancellationToken);
                    this.Context.WorkBatchManager.ProcessWorkBatchAsync(message.WorkBatch, Context.JobExecutionContext, combinedCancellationTokenSource.Token);

                    this.WaitForWorkBatchCompletion();
                }
            }
        }

        protected override void OnMessage(ResumeFromDelayMessage message)
        {
            Context.Logger.Information("Resuming from delay");
            this.Context.WorkBatchManager.ResumeFromDelay();
        }

        private async void WaitForWorkBatchCompletion()
        {
            // The source is captured at call time. Trace: batch A is waiting and batch B is
            // assigned. CancelCurrentWork cancels A's per-batch source, which is linked into A's
            // captured combined source. A's wait then sees IsCancellationRequested and logs
            // "cancelled" instead of reporting.
            var cancellationTokenSource = this.combinedCancellationTokenSource;
            // WaitAsync reads whichever process is current when called, so this must run after
            // ProcessWorkBatchAsync has stored the new batch.
            var report = await this.Context.WorkBatchManager.WaitAsync(cancellationTokenSource.Token);
            if (!cancellationTokenSource.IsCancellationRequested)
            {
                Logger.Information($"Finished work batch ({report.WorkBatch.Id}).");
                this.OnFinishedWorkBatch(report);
            }
            else
            {
                this.Logger.Information($"Work batch ({report.WorkBatch.Id}) was cancelled.");
            }
        }

        private void CancelCurrentWork()
        {
            Context.Logger.Information("Cancelling current work...");
            // Cancelling the per-batch source also cancels the combined source built from it.
            this.workBatchCancellationTokenSource.Cancel();
        }

        private void OnFinishedWorkBatch(WorkBatchReport workBatchReport)
        {
            // Reached only for a batch that ended without cancellation.
            this.Send(new FinishedWorkBatchMessage()
            {
                Sender = Context.Details,
                Recipients = LeaderRecipient,
                WorkBatchReport = workBatchReport,
                NextWorkBatchSize = Context.WorkOptions.WorkBatchSize
            });
        }
    }
}
