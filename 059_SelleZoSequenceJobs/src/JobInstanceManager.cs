/*
 * Runs a job's executions: each JobInstance performs exactly one run, and a JobInstanceManager
 * subclass picked from the definition's InstanceStartMode decides what a new start does while
 * another run is live, namely queue it, ignore it or cancel the old one. A start goes from
 * Job.Start to manager.StartAsync to JobInstance.StartAsync, which marks the job Queued and
 * schedules ExecuteJobCallback on the job's TaskScheduler. The callback marks the job Running,
 * calls the handler and reports through manager.SetResult, which updates the Job and then lets the
 * manager react in OnCompleted. Each manager guards its current instance with the base lockObject.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Jobs.Utility;

namespace SelleZo.Sequence.Jobs
{
    /// <summary>
    /// One run of a job; tokenSource serves as the started flag and as the cancel handle for both
    /// Cancel and the time limit.
    /// </summary>
    internal sealed class JobInstance : System.IDisposable
    {
        //
        // FIELDS
        //
        private readonly JobInstanceManager manager;
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Set at the end of ExecuteJobCallback; managers read it to tell a finished run from a
        /// live one.
        /// </summary>
        private bool isCompleted;
        
        //
        // CONSTRUCTORS
        //
        internal JobInstance(JobInstanceManager manager)
        {
            this.manager = manager;
        }

        //
        // PROPERTIES
        //
        internal bool IsCompleted
        {
            get => isCompleted;
        }

        //
        // METHODS
        //
        internal void StartAsync()
        {
            // A second StartAsync on the same instance throws, so every run needs a fresh
            // instance.
            if (tokenSource != null)
            {
                throw ThrowUtil.JobInstanceCantRunMoreThenOnce();
            }
            tokenSource = new CancellationTokenSource();
            var context = manager.CreateExecutionContext(tokenSource.Token);
            var timeout = context.Definition.ExecutionTimeLimit;
            // Zero means no limit; otherwise the token is cancelled after the limit, e.g. a
            // 30-minute limit fires 30 minutes after queueing, counting time spent waiting.
            if (timeout != System.TimeSpan.Zero)
            {
                tokenSource.CancelAfter(timeout);
            }
            // Started before scheduling, so the recorded duration includes queue time.
            context.DurationStopwatch.Start();
            // Queued resets the job's last-run record and opens a history entry before the run can
            // begin.
            manager.SetState(JobState.Queued);
            // The token is not passed, so a run cancelled while still queued still invokes the
            // callback, which records it as Canceled.
            Task.Factory.StartNew(ExecuteJobCallback, context, CancellationToken.None, context.Definition.ThreadMode == JobThreadMode.NewThread ? TaskCreationOptions.LongRunning : TaskCreationOptions.None, manager.TaskScheduler);
        }

        internal void Cancel()
        {
            if (tokenSource != null)
            {
                // Only requests cancellation; the run ends when the handler observes the token,
                // and the callback still reports it.
                tokenSource.Cancel();
            }
        }

        // EVENT HANDLES
        private async void ExecuteJobCallback(object state)
        {
            var result = JobResult.Succeeded;
            System.Exception exception = null;
            var context = (JobExecutionContext)state;
            // Cancelled before it left the queue (time limit, Stop or a newer StopExisting start):
            // recorded as Canceled without entering Running or calling the handler.
            if (context.Token.IsCancellationRequested)
            {
                result = JobResult.Canceled;
            }
            else
            {
                manager.SetState(JobState.Running);
                Task task = null;
                try {
                    var handlerFactory = context.HandlerFactory;
                    var handler = handlerFactory.GetHandler(context);
                    task = handler.ExecuteAsync(context, context.Token);
                    // ConfigureAwait(false) keeps the continuation from being posted back to the
                    // job's TaskScheduler.
                    await task.ConfigureAwait(false);
                    handlerFactory.ReleaseHandler(handler);
                }
                catch (System.Exception ex)
                {
                    // A handler honouring the token ends as Canceled whether it returns a
                    // cancelled task or throws OperationCanceledException; any other exception,
                    // including one from GetHandler before a task exists, becomes Faulted with the
                    // exception kept.
                    if (task != null && task.IsCanceled) 
                    {
                        result = JobResult.Canceled;
                    }
                    else if(ex is System.OperationCanceledException) 
                    {
                        result = JobResult.Canceled;
                    }
                    else 
                    {
                        exception = ex;
                        result = JobResult.Faulted;
                    }
                }
            }

            context.DurationStopwatch.Stop();
            context.Result = result;
            context.Error = exception;
            // Set before reporting so OnCompleted, and any StartAsync racing in, already see this
            // run as finished.
            isCompleted = true;
            manager.SetResult(this, context);
        }

        // IDISPOSABLE METHODS
        void System.IDisposable.Dispose()
        {
            if (tokenSource != null) {
                tokenSource.Dispose();
            }
        }
    }

    internal abstract class JobInstanceManager : System.IDisposable
    {
        //
        // FIELDS
        //
        private readonly Job job;
        /// <summary>
        /// Used by every subclass to guard its instance field and, in the queue manager, the queue.
        /// </summary>
        private object lockObject = new object();

        //
        // CONSTRUCTORS
        //
        protected JobInstanceManager(Job job)
        {
            Guard.ArgumentNotNull(nameof(job), job);
            this.job = job;
        }

        //
        // PROPERTIES
        //
        internal TaskScheduler TaskScheduler
        {
            get => job.TaskScheduler;
        }

        //
        // STATIC METHODS
        //
        internal static JobInstanceManager Create(Job job)
        {
            // Queue and StopExisting map directly; every other mode value falls to
            // IgnoreNewJobInstanceManager.
            switch (job.Definition.InstanceStartMode)
            {
            case JobInstanceStartMode.Queue:
                return new QueueJobInstanceManager(job);
            case JobInstanceStartMode.StopExisting:
                return new StopExistingJobInstanceManager(job);
            default:
                return new IgnoreNewJobInstanceManager(job);
            }
        }

        //
        // VIRTUAL METHODS
        //
        internal abstract void StartAsync(JobStartReason reason);
        internal abstract void Stop();
        /// <summary>
        /// Called after the job has recorded the result; the base does nothing.
        /// </summary>
        internal virtual void OnCompleted(JobInstance instance)
        {
        }

        //
        // METHODS
        //
        private JobInstance CreateInstance() 
        {
            return new JobInstance(this);
        }

        internal JobExecutionContext CreateExecutionContext(System.Threading.CancellationToken cancellationToken)
        {
            return job.CreateExecutionContext(cancellationToken);
        }

        internal void SetResult(JobInstance instance, JobExecutionContext context) 
        {
            // The job records the result and returns to Ready first, so a queued run started by
            // OnCompleted then moves it to Queued.
            job.SetResult(context);
            OnCompleted(instance);
        }

        internal void SetState(JobState state)
        {
            job.SetState(state);
        }

        // IDISPOSABLE METHODS
        void System.IDisposable.Dispose()
        {
            // Disposing cancels live runs through Stop.
            Stop();
        }

        // NESTED TYPES
        private class QueueJobInstanceManager : JobInstanceManager
        {
            //
            // FIELDS
            //
            private JobInstance instance;
            /// <summary>
            /// Holds created but not yet started instances; instance is the run in progress, or
            /// null when idle.
            /// </summary>
            private Queue<JobInstance> queue = new Queue<JobInstance>();

            //
            // CONSTRUCTORS
            //
            internal QueueJobInstanceManager(Job job) : base(job)
            {
            }
            
            //
            // METHODS
            //
            internal override void StartAsync(JobStartReason reason)
            {
                lock (lockObject)
                {
                    // Example: three starts while idle: the first runs at once and the other two
                    // wait; each completion starts the next one in order.
                    if (instance == null)
                    {
                        instance = CreateInstance();
                        instance.StartAsync();
                    }
                    else
                    {
                        queue.Enqueue(CreateInstance());
                    }
                }
            }

            internal override void Stop()
            {
                lock (lockObject)
                {
                    if (instance != null)
                    {
                        // Cancels the live run, drops queued ones without running them, and clears
                        // instance so the cancelled run's completion is ignored in OnCompleted.
                        if (!instance.IsCompleted) {
                            instance.Cancel();
                        }
                        instance = null;
                        queue.Clear();
                    }
                }
            }

            // EVENT HANDLERS
            internal override void OnCompleted(JobInstance instance)
            {
                lock (lockObject)
                {
                    // After deactivation a completed run does not start the next queued instance,
                    // nor does a run that was stopped and replaced by a newer one.
                    if (job.IsActive && instance == this.instance) 
                    {
                        if (queue.Count > 0)
                        {
                            this.instance = queue.Dequeue();
                            this.instance.StartAsync();
                        }
                        else 
                        {
                            this.instance = null;
                        }
                    }
                }
            }
        }

        private class IgnoreNewJobInstanceManager : JobInstanceManager
        {
            //
            // FIELDS
            //
            private JobInstance instance;
            //
            // CONSTRUCTORS
            //
            internal IgnoreNewJobInstanceManager(Job job) : base(job)
            {
            }

            //
            // METHODS
            //
            internal override void StartAsync(JobStartReason reason)
            {
                lock (lockObject)
                {
                    // Example: a start while a run is live is dropped; once IsCompleted is set,
                    // the next start begins a fresh run, since this manager has no completion
                    // hook.
                    if (instance == null || instance.IsCompleted)
                    {
                        instance = CreateInstance();
                        instance.StartAsync();
                    }
                    else 
                    {
                        // Ignore new job instance.
                    }
                }
            }

            internal override void Stop()
            {
                lock (lockObject)
                {
                    if (instance != null) {
                        if (!instance.IsCompleted) {
                            instance.Cancel();
                        }
                        instance = null;
                    }
                }
            }
        }

        private class StopExistingJobInstanceManager : JobInstanceManager
        {
            //
            // FIELDS
            //
            private JobInstance instance;
            //
            // CONSTRUCTORS
            //
            internal StopExistingJobInstanceManager(Job job) : base(job)
            {
            }

            //
            // METHODS
            //
            internal override void StartAsync(JobStartReason reason)
            {
                lock (lockObject)
                {
                    // Cancel execution of existing job instance.
                    if (instance != null && !instance.IsCompleted) 
                    {
                        instance.Cancel();
                    }
                    // Start new job instance.
                    instance = CreateInstance();
                    instance.StartAsync();
                }
            }

            internal override void Stop()
            {
                lock (lockObject)
                {
                    if (instance != null) {
                        if (!instance.IsCompleted) {
                            instance.Cancel();
                        }
                        instance = null;
                    }
                }
            }

            // EVENT HANDLERS
            internal override void OnCompleted(JobInstance instance) 
            {
                // Nothing to do on completion: there is no queue, and the new run was already
                // started by StartAsync.
                base.OnCompleted(instance);
            }
        }
    }
}
