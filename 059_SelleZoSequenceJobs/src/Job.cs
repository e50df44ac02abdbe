/*
 * Manages one scheduled job's lifecycle: Activate builds a task scheduler, an instance manager
 * chosen by the definition and a JobScheduler, and Deactivate stops and releases them in reverse
 * order. Runs report back through SetState and SetResult, which update the last-run metadata,
 * progress and history under operationsLockObject. Activation, start, stop, suspend and recycle
 * are serialized on activationLock. A definition change that arrives while a run is queued or
 * running is parked as RecyclePending and applied when SetResult sees that run finish; otherwise
 * Recycle swaps the definition and reactivates at once. Lifecycle events are raised synchronously
 * on the calling thread, inside whichever lock the caller holds.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Jobs.ObjectModel;
using SelleZo.Sequence.Jobs.Utility;
using SelleZo.Sequence.Jobs.Security;
using SelleZo.Sequence.Jobs.Diagnostics;

namespace SelleZo.Sequence.Jobs
{
    //
    // IMPLEMENTATION
    //
    public sealed class Job : IDisposable 
    {
        //
        // FIELDS
        //
        private JobMetadata metadata;
        /// <summary>
        /// Created anew by every Activate; Deactivate stops it but keeps the reference, so after
        /// deactivation it points at a stopped object.
        /// </summary>
        private JobInstanceManager instanceManager;
        private JobScheduler scheduler;
        private readonly JobHistoryManager historyManager;
        private readonly ITaskSchedulerFactory taskSchedulerFactory;
        private readonly JobProgress progress;

        /// <summary>
        /// Definition that the next recycle copies into metadata; each Recycle call overwrites it,
        /// so if several updates arrive during one run only the last is applied.
        /// </summary>
        private JobDefinition pendingDefinition;
        /// <summary>
        /// Tracked apart from the public State; only Activated counts as active, so Start and Stop
        /// do nothing in the other three states.
        /// </summary>
        private JobActivationState activationState;
        /// <summary>
        /// Monitor locks are reentrant, which lets Suspend and Recycle call Activate and Deactivate
        /// while already holding this lock.
        /// </summary>
        private readonly object activationLock;
        /// <summary>
        /// Guards state and last-run metadata changes that arrive from run threads through SetState
        /// and SetResult.
        /// </summary>
        private readonly object operationsLockObject;

        /// <summary>
        /// An int so Interlocked.Exchange can flip it from 0 to 1 atomically and make disposal run
        /// once.
        /// </summary>
        private int disposed;
        private IDictionary sharedData;
        private JobState state;
        private JobHostContext hostContext;
        private TaskScheduler taskScheduler;

        //
        // CONSTRUCTORS
        //
        
        internal Job(JobHostContext hostContext, JobMetadata metadata, JobHistoryManager historyManager)
        {
            Guard.ArgumentNotNull(nameof(hostContext), hostContext);
            Guard.ArgumentNotNull(nameof(metadata), metadata);
            Guard.ArgumentNotNull(nameof(historyManager), historyManager);

            this.hostContext = hostContext;
            this.metadata = metadata;
            this.historyManager = historyManager;

            // The host's ITaskSchedulerFactory service is used when present; otherwise the shared
            // default factory is used.
            taskSchedulerFactory = this.hostContext.GetService<ITaskSchedulerFactory>() ?? DefaultTaskSchedulerFactory.Instance;
            // The job stays Unknown and Deactivated, with no scheduler or instance manager, until
            // Activate is called.
            state = JobState.Unknown;
            activationState =JobActivationState.Deactivated;
            activationLock = new object();
            operationsLockObject = new object();
            progress = new JobProgress();
        }

        // PROPERTIES

        public Guid Id
        {
            get => metadata.Id;
        }

        public string Name 
        {
            // Null while the metadata has no definition; Enabled then reads as false.
            get => Definition?.Name;
        }

        public string Description
        {
            get => Definition?.Description;
        }

        public bool Enabled 
        {
            get => Definition?.Enabled ?? false;
        }

        public JobDefinition Definition 
        {
            get { return metadata.Definition; }
        }

        public DateTime? LastRunTime
        {
            get => metadata.LastRunTime;
        }

        public JobResult LastRunResult
        {
            get => metadata.LastRunResult;
        }

        public string LastRunError 
        {
            get => metadata.LastRunError;
        }

        public DateTime? NextRunTime
        {
            // Null until the first Activate creates a scheduler.
            get => scheduler?.NextRunTime;
        }

        public IDictionary SharedData
        {
            get 
            {
                // If two threads race here, CompareExchange installs only the first Hashtable and
                // discards the other, so both callers return the same dictionary.
                if (sharedData == null)
                {
                    Interlocked.CompareExchange(ref sharedData, new Hashtable(), null);
                }
                return sharedData; 
            }
        }

        public JobState State 
        {
            get => state;
        }

        public JobProgressStatus ProgressStatus
        {
            get => progress?.Status;
        }

        public TimeSpan? LastRunDuration
        {
            get => metadata.LastRunDuration;
        }

        internal JobHostContext HostContext
        {
            get => hostContext;
        }

        internal bool IsActive
        {
            get => activationState == JobActivationState.Activated;
        }

        internal TaskScheduler TaskScheduler
        {
            get => taskScheduler;
        }

        internal DateTime? UpdatedAt 
        {
            get => metadata.UpdatedAt;
        }

        //
        // EVENTS
        //
        internal event EventHandler Activating;
        internal event EventHandler Activated;
        internal event EventHandler Deactivating;
        internal event EventHandler Deactivated;
        internal event EventHandler Recycled;
        internal event EventHandler Disposing;
        internal event EventHandler Disposed;
        internal event EventHandler Completed;

        //
        // METHODS
        //
        public void Dispose()
        {
            // Exchange returns the previous value, so only the first caller (0 to 1) tears down;
            // later calls do nothing. Deactivate runs before scheduler.Dispose so the scheduler is
            // stopped first.
            if (Interlocked.Exchange(ref disposed, 1) == 0)
            {
                OnDisposing();
                Deactivate();
                scheduler?.Dispose();
                OnDisposed();
            }
        }

        internal void Activate()
        {
            lock(activationLock) 
            {
                // A null definition leaves the job untouched, a disabled one is marked Disabled
                // without creating anything, and an already active job is not rebuilt.
                var definition = Definition;
                if (definition != null)
                {
                    if (!definition.Enabled)
                    {
                        state = JobState.Disabled;
                        return;
                    }

                    if (!IsActive)
                    {
                        activationState = JobActivationState.Activating;
                        OnActivating();
                        // Created before the instance manager because instances schedule their
                        // runs on the job's TaskScheduler property.
                        taskScheduler = taskSchedulerFactory.CreateTaskScheduler((int)definition.Priority);
                        instanceManager = JobInstanceManager.Create(this);
                        scheduler = new JobScheduler(this);
                        // Marked Activated and Ready before scheduler.Start, so IsActive already
                        // holds by the time the scheduler can trigger Start.
                        activationState = JobActivationState.Activated;
                        OnActivated();
                        state = JobState.Ready;
                        scheduler.Start();
                    }
                }
                    
            }
        }

        internal void Deactivate()
        {
            lock (activationLock)
            {
                if (IsActive)
                {
                    // The scheduler stops first so it triggers no new run while the instance
                    // manager cancels current runs; the task scheduler is handed back to the
                    // factory last.
                    activationState = JobActivationState.Deactivating;
                    OnDeactivating();
                    scheduler.Stop();
                    instanceManager.Stop();
                    taskSchedulerFactory.ReleaseTaskScheduler(taskScheduler);
                    activationState = JobActivationState.Deactivated;
                    OnDeactivated();
                    // Reset to Unknown; RecycleNoLock relies on this to reactivate, and Suspend
                    // overwrites it with Suspended afterwards.
                    state = JobState.Unknown;
                }
            }
        }

        internal void Start(JobStartReason reason)
        {
            lock (activationLock)
            {
                if (IsActive)
                {
                    DiagnosticUtility.Trace.JobStarting(this, reason);
                    try 
                    {
                        // Only schedules work, so exceptions here come from creating or queueing
                        // an instance and are traced, then rethrown wrapped; failures inside a run
                        // arrive through SetResult instead.
                        instanceManager.StartAsync(reason);
                    }
                    catch (Exception ex)
                    {
                        DiagnosticUtility.Trace.JobFailedToStart(this, ex);
                        throw ThrowUtil.JobFailedToStart(this, ex);
                    }
                }
            }
        }

        internal void Stop()
        {
            lock (activationLock)
            {
                if (IsActive)
                {
                    DiagnosticUtility.Trace.JobStopping(this);
                    // Cancels current runs but leaves the job active, so the scheduler can still
                    // trigger later runs.
                    instanceManager.Stop();
                }
            }
        }

        internal JobExecutionContext CreateExecutionContext(CancellationToken cancellationToken)
        {
            // Every context shares this job's single JobProgress, which SetState(Queued) resets
            // for each new run.
            return new JobExecutionContext(this, cancellationToken, progress);
        }

        internal void SetState(JobState state)
        {
            lock (operationsLockObject)
            {
                // Once a recycle is pending, run-driven changes such as Running or Ready are
                // dropped so the marker survives until SetResult applies the recycle.
                if (this.state == JobState.RecyclePending)
                {
                    return;
                }

                // Queued opens a new run record: the previous run's time, result, error, duration
                // and progress are cleared.
                if (state == JobState.Queued)
                {
                    metadata.LastRunTime = DateTime.Now;
                    metadata.LastRunResult = JobResult.Unknown;
                    metadata.LastRunError = null;
                    metadata.LastRunDuration = null;
                    progress.Reset();
                    historyManager.OnJobStarted(metadata, out var historyId);
                    // A non-positive id means the history manager recorded nothing, and the
                    // previous LastHistoryId is kept.
                    if (historyId > 0)
                    {
                        metadata.LastHistoryId = historyId;
                    }
                }
                this.state = state;
                DiagnosticUtility.Trace.JobStatusChanged(this);
            }
        }

        internal void SetResult(JobExecutionContext context)
        {
            lock (operationsLockObject)
            {
                var result = context.Result;
                var ex = context.Error;
                // The stopwatch was started when the instance was queued, so the duration includes
                // time spent waiting.
                var duration = context.DurationStopwatch.Elapsed;
                metadata.LastRunResult = result;
                metadata.LastRunError = ex == null ? null : ex.Message;
                metadata.LastRunDuration = duration;
                DiagnosticUtility.Trace.JobCompleted(this, result, duration, ex);
                historyManager.OnJobCompleted(metadata);
                // If the job was deactivated while the run finished, only the record is kept:
                // state is left as is and Completed is not raised.
                if (IsActive)
                {
                    if (state == JobState.RecyclePending)
                    {
                        // false: a recycle failure on a run's completion is traced and swallowed
                        // instead of being thrown back into the run's thread.
                        RecycleNoLock(false);
                    }
                    else
                    {
                        // Reentrant call under the same lock; the RecyclePending case is handled
                        // above, so this update goes through.
                        SetState(JobState.Ready);
                    }
                    OnCompleted();
                }
            }
        }

        internal void Recycle(JobMetadata metadata)
        {
            Guard.ArgumentNotNull(nameof(metadata), metadata);
            lock (activationLock)
            {
                // Definition and UpdatedAt are taken at once even when the recycle is deferred, so
                // UpdatedAt already reflects the new metadata while Definition still shows the old
                // one.
                pendingDefinition = metadata.Definition;
                this.metadata.UpdatedAt = metadata.UpdatedAt;
                if (State == JobState.RecyclePending)
                {
                    return;
                }
                // Example: a Running job gets Recycle and becomes RecyclePending; when it
                // finishes, SetResult deactivates it, installs pendingDefinition and reactivates.
                if (State == JobState.Queued || State == JobState.Running)
                {
                    state = JobState.RecyclePending;
                    return;
                }
                // Any other state (Ready, Disabled, Suspended, Unknown) is recycled immediately,
                // and failures are thrown to the caller.
                RecycleNoLock(true);
            }
        }

        internal void Suspend()
        {
            lock (activationLock)
            {
                Deactivate();
                // RecycleNoLock reads this value to skip reactivation, so a suspended job takes a
                // new definition but stays inactive.
                state = JobState.Suspended;
            }
        }

        private void RecycleNoLock(bool throwOnError)
        {
            DiagnosticUtility.Trace.JobRecycling(this);
            try
            {
                // In the deferred path the job is active, and Deactivate resets it to Unknown so
                // the Suspended check below passes; a suspended job is inactive and keeps
                // Suspended.
                if (IsActive)
                {
                    Deactivate();
                }
                metadata.Definition = pendingDefinition;
                OnRecycled();
                if (State != JobState.Suspended)
                {
                    // If the new definition is disabled, Activate leaves the job Disabled and
                    // inactive.
                    Activate();
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Trace.JobFailedToRecycle(this, ex);
                if (throwOnError)
                {
                    throw ThrowUtil.JobFailedToRecycle(this, ex);
                }
            }
        }
        
        // EVENT HANDLERS
        private void OnActivating()
        {
            // Handlers run synchronously on the caller's thread, here inside activationLock, so a
            // slow handler delays activation.
            if (Activating != null)
            {
                Activating(this, EventArgs.Empty);
            }
        }

        private void OnActivated()
        {
            if (Activated != null)
            {
                Activated(this, EventArgs.Empty);
            }
        }

        private void OnDeactivating()
        {
            if (Deactivating != null)
            {
                Deactivating(this, EventArgs.Empty);
            }
        }

        private void OnDeactivated()
        {
            if (Deactivated != null)
            {
                Deactivated(this, EventArgs.Empty);
            }
        }

        private void OnRecycled()
        {
            if (Recycled != null)
            {
                Recycled(this, EventArgs.Empty);
            }
        }

        private void OnCompleted()
        {
            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }

        private void OnDisposing()
        {
            if (Disposing != null)
            {
                Disposing(this, EventArgs.Empty);
            }
        }

        private void OnDisposed()
        {
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        // NESTED TYPES
        private enum JobActivationState { Activating, Activated, Deactivating, Deactivated }
    }
}
