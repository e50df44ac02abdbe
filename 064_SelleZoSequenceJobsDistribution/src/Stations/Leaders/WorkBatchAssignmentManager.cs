using SelleZo.Sequence.Jobs.Distribution.Stations.Workers;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    /// <summary>
    /// Manages the work batch assignment operation.
    /// </summary>
    internal class WorkBatchAssignmentManager : IDisposable, IMightDelay
    {
        /// <summary>
        /// Guards Dispose so a second call does not cancel, unsubscribe or dispose the assigner
        /// again.
        /// </summary>
        private bool isDisposed;

        // Intentionally declared without readonly because it's being mutated within the constructor.
        private Func<Task> assignWorkAction;
        /// <summary>
        /// Wakes the assignment loop. Auto-reset means several Set calls made before the loop waits
        /// collapse into one pass.
        /// </summary>
        private readonly AutoResetEvent workAssignmentSignal;
        private readonly LeaderStationContext context;
        private readonly IStationsWorkBatchCache stationsWorkBatchCache;
        private readonly IWorkBatchAssigner workAssigner;
        private readonly IWorkBatchProvider workProvider;
        private readonly CancellationTokenSource cancellationTokenSource;
        private readonly CancellationTokenSource firstDelayCancellationTokenSource;
        private readonly bool allowAssignmentOverride;

        /// <summary>
        /// Occurs when an assignment should be made.
        /// </summary>
        public event Action<WorkBatchAssignment> SendAssignment;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkBatchAssignmentManager"/> class.
        /// </summary>
        /// <param name="context">The leader station context.</param>
        /// <param name="stationsWorkBatchCache">The stations work batch cache.</param>
        /// <param name="workBatchAssigner">The work batch assigner.</param>
        /// <param name="workBatchProvider">The work batch provider.</param>
        public WorkBatchAssignmentManager(LeaderStationContext context, IStationsWorkBatchCache stationsWorkBatchCache, IWorkBatchAssigner workBatchAssigner, IWorkBatchProvider workBatchProvider, bool allowAssignmentOverride)
        {
            this.context = context;
            this.stationsWorkBatchCache = stationsWorkBatchCache;
            this.workAssigner = workBatchAssigner;
            this.workProvider = workBatchProvider;
            // Starts signalled so the loop's first wait returns at once and checks for work
            // without needing an event.
            this.workAssignmentSignal = new AutoResetEvent(initialState: true);
            // The first EnsureWorkAssignment call starts the loop. The delegate then swaps itself
            // out so later calls only signal.
            this.assignWorkAction = AssignWorkForTheFirstTimeAsync;
            this.allowAssignmentOverride = allowAssignmentOverride;

            // With no job host there are no job events, so assignment starts only through an
            // explicit EnsureWorkAssignment or ResumeFromDelay.
            if (this.context.JobHostContext != null)
            {
                this.context.JobHostContext.Manager.JobAdded += this.OnJobAdded;
                this.context.JobHostContext.Manager.JobDeleted += this.OnJobDeleted;
            }

            // Has its own source so the initial heartbeat wait can be cut short without stopping
            // the assignment loop. Both sources are linked to the station's token.
            this.firstDelayCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken);
            this.cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken);
        }

        private void OnJobAdded(object sender, JobEventArgs e)
        {
            this.EnsureWorkAssignment();
        }

        private void OnJobDeleted(object sender, JobEventArgs e)
        {
            this.EnsureWorkAssignment();
        }

        /// <summary>
        /// Resumes from first delay.
        /// </summary>
        public void ResumeFromDelay()
        {
            // Ends the initial wait early. The continuation runs whether the delay completes or is
            // cancelled.
            this.firstDelayCancellationTokenSource.Cancel();

            // Makes the loop re-check for work as soon as it is running.
            this.workAssignmentSignal.SafeSet();
        }

        /// <summary>
        /// Ensures work assignment.
        /// </summary>
        public void EnsureWorkAssignment()
        {
            // Must run before the signal is set, so the very first call starts the loop that will
            // consume the signal.
            this.assignWorkAction();

            // Signal the work assignment thread to check again if there is work to assign
            this.workAssignmentSignal.SafeSet();
        }

        /// <summary>
        /// Runs once only. The delegate is replaced before the loop starts, so a reentrant call
        /// cannot start a second loop.
        /// </summary>
        private Task AssignWorkForTheFirstTimeAsync()
        {
            this.assignWorkAction = DoNothingAsync;
            return this.AssignWorkAsync();
        }

        private Task DoNothingAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Assigns the work asynchronous.
        /// </summary>
        /// <returns></returns>
        private Task AssignWorkAsync()
        {
            // Waits one heartbeat timeout (one minute by default) so workers can report their
            // current batches before anything is handed out.
            this.context.Logger.Information("Waiting for all workers to send WorkBatchReportMessage...");

            // Allow extra time so all workers can send their WorkReport
            return Task.Delay(this.context.TimingOptions.HeartbeatTimeout, this.firstDelayCancellationTokenSource.Token)
                .ContinueWith(t =>
                    {
                        // The loop blocks on the event, so it runs on its own task. The returned
                        // task completes once this task is scheduled, not when the loop ends.
                        return Task.Factory.StartNew(() =>
                            {
                                this.context.Logger.Information("Wait is over. Ready to assign work.");
                                while (!this.cancellationTokenSource.IsCancellationRequested)
                                {
                                    // Blocks until a job change, ResumeFromDelay or Dispose sets
                                    // the event.
                                    this.workAssignmentSignal.SafeWaitOne();
                                    this.context.Logger.Information("Work assignment signal was set");

                                    // Keeps assigning until the assigner reports nothing more can
                                    // be assigned, then goes back to waiting for a signal.
                                    while (!this.cancellationTokenSource.IsCancellationRequested && this.workAssigner.CanAssign(this.workProvider, this.stationsWorkBatchCache, this.cancellationTokenSource.Token))
                                    {
                                        this.context.Logger.Information("Assigning next work batch...");
                                        var getAssignmentTask = this.workAssigner.GetNextAssignmentAsync(this.workProvider, this.stationsWorkBatchCache, this.cancellationTokenSource.Token);
                                        // A faulted or cancelled fetch ends this pass. The loop
                                        // then waits for the next signal.
                                        getAssignmentTask.SafeWait();

                                        // getAssignmentTask.Wait may be canceled, so we must check if the task completed successfully always.
                                        if (getAssignmentTask.Status != TaskStatus.RanToCompletion)
                                            break;

                                        // A null assignment also ends only the inner pass.
                                        WorkBatchAssignment assignment = getAssignmentTask.Result;
                                        if (assignment == null)
                                            break;
                                        // Ensure that the assignment is still valid before proceeding to set work and send assignment message.
                                        if (this.stationsWorkBatchCache.AllStations.ToList().Any(a => a.Equals(assignment.StationDetails)))
                                            this.HandleAssignment(assignment);
                                    }

                                    // cancellationTokenSource not canceled, but no more available stations to assign to. We must wait.
                                    if (!this.cancellationTokenSource.IsCancellationRequested)
                                    {
                                        this.context.Logger.Information("No more available stations to assign to. Waiting...");
                                    }
                                }

                                this.context.Logger.Information("Work assignment was cancelled.");
                            },
                            this.cancellationTokenSource.Token);
                    });
        }

        /// <summary>
        /// Marks the batch pending and raises SendAssignment only when the cache accepts the
        /// assignment.
        /// </summary>
        private void HandleAssignment(WorkBatchAssignment assignment)
        {
            // If station has already been assigned any work batch, don't assign the same important work batches again.
            if (this.stationsWorkBatchCache.AssignWorkToStation(assignment, this.allowAssignmentOverride))
            {
                this.workProvider.SetPending(assignment.WorkBatch);
                SendAssignment?.Invoke(assignment);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    if (context.JobHostContext != null)
                    {
                        context.JobHostContext.Manager.JobAdded -= this.OnJobAdded;
                        context.JobHostContext.Manager.JobDeleted -= this.OnJobDeleted;
                    }

                    // Cancel comes before Set so the woken loop sees cancellation and exits
                    // instead of assigning again.
                    this.cancellationTokenSource.Cancel();
                    this.workAssignmentSignal.Set();
                    this.workAssignmentSignal.Close();
                    this.workAssignmentSignal.Dispose();
                    this.workAssigner.Dispose();
                }

                this.isDisposed = true;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }
    }
}
