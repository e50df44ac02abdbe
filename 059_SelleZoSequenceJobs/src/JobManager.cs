namespace SelleZo.Sequence.Jobs
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using Data;
    using Diagnostics;
    using Notifications;
    using State;
    using Utility;

    /// <summary>
    /// Represents the service that manages the jobs and handles host lifetime.
    /// </summary>
    public sealed class JobManager : IDisposable
    {
        /// <summary>
        /// Holds the host context.
        /// </summary>
        private readonly JobHostContext hostContext;

        /// <summary>
        /// Holds a lock to the jobs synchronized dictionary.
        /// </summary>
        private readonly ReaderWriterLock jobslock;

        /// <summary>
        /// Holds a <see cref="Dictionary{TKey,TValue}" /> of the managed jobs.
        /// </summary>
        private Dictionary<Guid, Job> jobs = new Dictionary<Guid, Job>();

        /// <summary>
        /// Holds a <see cref="JobStore"/> instance to access the job persisted info.
        /// </summary>
        private readonly JobStore store;

#pragma warning disable CA2000 // Dispose objects before losing scope
        /// <summary>
        /// The history manager is created and owned here, and jobs share it. It also receives the
        /// manager's cancellation token on open.
        /// </summary>
        private readonly JobHistoryManager historyManager;
#pragma warning restore CA2000 // Dispose objects before losing scope

        /// <summary>
        /// Job changes listener polling interval.
        /// </summary>
        private static readonly TimeSpan jobChangesListenerPollingInterval = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Holds the job change listener timer.
        /// </summary>
        private Timer jobChangeListenerTimer;

        /// <summary>
        /// Holds the cancellation token source.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Holds flags to state whether the manager is opened and whether it is closing.
        /// </summary>
        private bool opened, closing;

        /// <summary>
        /// Holds a flag to state whether the manager is disposed or not.
        /// </summary>
        private int disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="JobManager" /> class.
        /// </summary>
        /// <param name="hostContext">The job host context.</param>
        internal JobManager(JobHostContext hostContext)
        {
            // The guard reports the name "jobHostContext", not the parameter's own name.
            Guard.ArgumentNotNull("jobHostContext", hostContext);

            this.hostContext = hostContext;

            // The data provider is resolved once and shared by the store and the history manager,
            // so both read and write through the same source.
            var provider = (IJobHostDataProvider)hostContext.GetService(typeof(IJobHostDataProvider));

            this.store = new JobStore(this.hostContext, provider);
            this.historyManager = new JobHistoryManager(provider);

            // ReaderWriterLock lets the thread that holds the writer lock also take reader locks.
            // That nesting is what allows GetJob to be called inside the writer-locked paths
            // below.
            this.jobslock = new ReaderWriterLock();
        }

        /// <summary>
        /// Gets a read-only collection of jobs.
        /// </summary>
        /// <value>
        /// The read-only collection of jobs.
        /// </value>
        public ReadOnlyCollection<Job> Jobs
        {
            get
            {
                // A timeout of -1 waits without limit. The values are copied into a new list under
                // the lock, so callers can enumerate it while jobs are added or removed.
                this.jobslock.AcquireReaderLock(-1);
                try
                {
                    return this.jobs.Values.ToList().AsReadOnly();
                }
                finally
                {
                    this.jobslock.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Occurs when a new job is detected in the store.
        /// </summary>
        public event EventHandler<JobEventArgs> JobAdded;

        /// <summary>
        /// Occurs when a job no longer exists in the store.
        /// </summary>
        public event EventHandler<JobEventArgs> JobDeleted;

        /// <summary>
        /// Occurs when a job is being activated.
        /// </summary>
        public event EventHandler<CancellableJobEventArgs> JobActivating;

        /// <summary>
        /// Occurs when a job has been activated.
        /// </summary>
        public event EventHandler<JobEventArgs> JobActivated;

        /// <summary>
        /// Gets an active job by id.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        /// <returns>The job.</returns>
        public Job GetJob(Guid jobId)
        {
            // Reader locks nest, so this is also called from sections that already hold the reader
            // or writer lock.
            this.jobslock.AcquireReaderLock(-1);
            try
            {
                // An unknown id returns null rather than throwing.
                this.jobs.TryGetValue(jobId, out Job job);
                return job;
            }
            finally
            {
                this.jobslock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Starts the job with the specified id.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        public void StartJob(Guid jobId) =>
            this.ProcessAction(jobId, JobAction.Start, throwOnError: true);

        /// <summary>
        /// Stops the job with the specified id.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        public void StopJob(Guid jobId) =>
            this.ProcessAction(jobId, JobAction.Stop, throwOnError: true);

        /// <summary>
        /// Recycles the job with the specified id.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        public void RecycleJob(Guid jobId) =>
            this.ProcessAction(jobId, JobAction.Recycle, throwOnError: true);

        /// <summary>
        /// Closes and releases all manager and job resources.
        /// </summary>
        public void Dispose()
        {
            // The exchange lets only the first caller run the teardown, even when several threads
            // dispose at once. Later calls do nothing.
            if (Interlocked.Exchange(ref this.disposed, 1) == 0)
            {
                // Close runs first so that the timer is stopped and every job is deactivated
                // before the dictionary is emptied.
                this.Close();
                // The jobs are removed without being disposed here.
                this.jobs.Clear();

                if (this.cancellationTokenSource != null)
                {
                    this.cancellationTokenSource.Dispose();
                }
            }
        }

        /// <summary>
        /// Processes the job store notification.
        /// </summary>
        /// <param name="notification">The store notification.</param>
        internal void ProcessNotification(JobStoreNotification notification) =>
            this.ProcessAction(notification.JobId, (JobStoreAction)notification.Action, throwOnError: false);

        /// <summary>
        /// Processes the job notification.
        /// </summary>
        /// <param name="notification">The job notification.</param>
        internal void ProcessNotification(JobNotification notification) =>
            this.ProcessAction(notification.JobId, (JobAction)notification.Action, throwOnError: false);

        /// <summary>
        /// Loads the jobs.
        /// </summary>
        internal void Load()
        {
            // The writer lock keeps readers from seeing a partly loaded set.
            this.jobslock.AcquireWriterLock(-1);
            try
            {
                DiagnosticUtility.Trace.JobManagerLoading();

                foreach (var metadata in this.store.GetJobs())
                {
                    var job = new Job(this.hostContext, metadata, this.historyManager);
                    // Add throws on a duplicate id, and the whole load stops there. Jobs added
                    // before the duplicate stay in the dictionary.
                    this.jobs.Add(job.Id, job);
                }

                DiagnosticUtility.Trace.JobManagerLoaded();
            }
            finally
            {
                this.jobslock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Opens the manager.
        /// </summary>
        internal void Open()
        {
            this.jobslock.AcquireWriterLock(-1);
            try
            {
                // A second Open while already open does nothing. That means a single token source
                // and a single timer.
                if (!this.opened)
                {
                    DiagnosticUtility.Trace.JobManagerOpening();
                    this.cancellationTokenSource = new CancellationTokenSource();

                    // The token is handed to the history manager before any job is activated, so
                    // activations can already observe cancellation.
                    this.historyManager.SetCancellationToken(this.cancellationTokenSource.Token);

                    foreach (var job in this.jobs.Values)
                    {
                        // ActivateJob catches and traces its own errors, so one failing job does
                        // not stop the others from activating.
                        this.ActivateJob(job);
                    }

                    // The first poll happens one full interval after open (5 minutes), not
                    // immediately.
                    this.jobChangeListenerTimer = new Timer(this.OnJobChangeListenerTimer, null, jobChangesListenerPollingInterval, jobChangesListenerPollingInterval);

                    DiagnosticUtility.Trace.JobManagerOpened();
                }
            }
            finally
            {
                // This runs in finally, so the manager counts as opened even if an exception
                // escaped while opening.
                this.opened = true;
                this.jobslock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Closes the manager.
        /// </summary>
        internal void Close()
        {
            // The flag is set before waiting for the lock. While it is set, ValidateState lets
            // work through even if opened is false.
            this.closing = true;
            this.jobslock.AcquireWriterLock(-1);
            try
            {
                if (this.opened)
                {
                    DiagnosticUtility.Trace.JobManagerClosing();

                    // The timer is stopped first so that no new sync starts while jobs are being
                    // deactivated.
                    this.jobChangeListenerTimer.Dispose();

                    if (this.cancellationTokenSource != null)
                    {
                        // Cancelling signals the history manager's token. The source itself is
                        // only disposed in Dispose, so Open can create a new one later.
                        this.cancellationTokenSource.Cancel();
                    }

                    foreach (var job in this.jobs.Values)
                    {
                        this.DeactivateJob(job);
                    }

                    DiagnosticUtility.Trace.JobManagerClosed();
                }
            }
            finally
            {
                // Both flags are cleared even when deactivation throws, so the manager always ends
                // up closed.
                this.closing = false;
                this.opened = false;
                this.jobslock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Activates the specified job.
        /// </summary>
        /// <param name="job">The job.</param>
        internal void ActivateJob(Job job)
        {
            try
            {
                DiagnosticUtility.Trace.JobManagerJobActivating(job);

                var e = new CancellableJobEventArgs(job);
                // Handlers can set Cancel to veto activation. A vetoed job is suspended instead of
                // activated.
                this.OnJobActivating(e);

                if (!e.Cancel)
                {
                    job.Activate();
                    // A disabled definition leaves the job inactive, so only an active job is
                    // reported as activated.
                    if (job.IsActive)
                    {
                        this.OnJobActivated(new JobEventArgs(job));
                    }
                }
                else
                {
                    job.Suspend();

                    DiagnosticUtility.Trace.JobManagerJobSuspended(job);
                }
            }
            catch (Exception ex)
            {
                // Failures are only traced, so callers in loops continue with the next job.
                DiagnosticUtility.Trace.JobManagerFailedToActivateJob(job, ex);
            }
        }

        /// <summary>
        /// Deactivates the specified job.
        /// </summary>
        /// <param name="job">The job.</param>
        internal void DeactivateJob(Job job)
        {
            try
            {
                DiagnosticUtility.Trace.JobManagerJobDeactivating(job);
                job.Deactivate();
            }
            catch (Exception ex)
            {
                // Deactivation errors are only traced, so Close still reaches every job.
                DiagnosticUtility.Trace.JobManagerFailedToDeactivateJob(job, ex);
            }
        }

        /// <summary>
        /// Handles store-level create and delete actions under the writer lock, because these
        /// change the dictionary.
        /// </summary>
        private void ProcessAction(Guid jobId, JobStoreAction action, bool throwOnError)
        {
            this.jobslock.AcquireWriterLock(-1);
            try
            {
                // When throwOnError is false, a disposed or unopened manager silently ignores the
                // action.
                if (!this.ValidateState(throwOnError))
                {
                    return;
                }

                var job = this.GetJob(jobId);

                DiagnosticUtility.Trace.JobManagerActionProcessing(jobId, action);

                if (action == JobStoreAction.Added)
                {
                    // A create for a job that is already known is ignored, so a duplicate
                    // notification is harmless.
                    if (job == null)
                    {
                        this.ProcessJobAdded(this.store.GetJobWithCheck(jobId));
                    }
                }
                else
                {
                    // Every action other than Create is handled as a delete. It throws if the job
                    // is not known.
                    if (job == null)
                    {
                        throw ThrowUtil.JobManagerJobDoesntExist(jobId);
                    }
                    else
                    {
                        this.ProcessJobDeleted(job);
                    }
                }

                DiagnosticUtility.Trace.JobManagerActionProcessed(jobId, action);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Trace.JobManagerFailedToProcessStoreAction(jobId, action, ex);

                if (throwOnError)
                {
                    // The original error is wrapped, so callers of the public methods see a single
                    // exception type.
                    throw ThrowUtil.JobManagerFailedToProcessStoreAction(jobId, action, ex);
                }
            }
            finally
            {
                this.jobslock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// The job is removed from the dictionary before it is disposed, so GetJob never returns a
        /// disposed job. The event fires last and receives the disposed job.
        /// </summary>
        private void ProcessJobDeleted(Job job)
        {
            // Callers must hold the writer lock.
            _ = this.jobs.Remove(job.Id);
            job.Dispose();
            this.OnJobDeleted(job);
        }

        /// <summary>
        /// Callers must hold the writer lock. Add throws if the id is already present.
        /// </summary>
        private void ProcessJobAdded(JobMetadata metadata)
        {
            var job = new Job(this.hostContext, metadata, this.historyManager);
            this.jobs.Add(job.Id, job);
            // JobAdded is raised before activation, so handlers subscribed to JobActivating see
            // the job first as added.
            this.OnJobAdded(job);
            this.ActivateJob(job);
        }

        /// <summary>
        /// Handles per-job start, stop and recycle actions. Only the reader lock is taken, because
        /// the dictionary itself is not changed. This means several actions can run at once on
        /// different jobs, or even on the same job.
        /// </summary>
        private void ProcessAction(Guid jobId, JobAction action, bool throwOnError)
        {
            this.jobslock.AcquireReaderLock(-1);
            try
            {
                if (!this.ValidateState(throwOnError))
                {
                    return;
                }

                var job = this.GetJob(jobId);
                if (job == null)
                {
                    throw ThrowUtil.JobManagerJobDoesntExist(jobId);
                }

                switch (action)
                {
                    case JobAction.Recycle:
                        // Recycle reloads the metadata from the store. The job-level call itself
                        // is not cached.
                        job.Recycle(this.store.GetJobWithCheck(jobId));
                        break;

                    case JobAction.Stop:
                        job.Stop();
                        break;

                    case JobAction.Start:
                        job.Start(JobStartReason.Manual);
                        break;
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Trace.JobManagerFailedToProcessAction(jobId, action, ex);

                if (throwOnError)
                {
                    // The original error is wrapped, so callers see a single exception type.
                    throw ThrowUtil.JobManagerFailedToProcessAction(jobId, action, ex);
                }
            }
            finally
            {
                this.jobslock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Raises the <see cref="JobAdded" /> event.
        /// </summary>
        /// <param name="job">The job.</param>
        private void OnJobAdded(Job job)
        {
            // Handlers run on the calling thread while the writer lock is held.
            if (this.JobAdded != null)
            {
                this.JobAdded(this, new JobEventArgs(job));
            }
        }

        /// <summary>
        /// Raises the <see cref="JobDeleted" /> event.
        /// </summary>
        /// <param name="job">The job.</param>
        private void OnJobDeleted(Job job)
        {
            if (this.JobDeleted != null)
            {
                this.JobDeleted(this, new JobEventArgs(job));
            }
        }

        /// <summary>
        /// Raises the <see cref="JobActivating" /> event.
        /// </summary>
        /// <param name="args">The <see cref="CancellableJobEventArgs" /> instance containing the event data.</param>
        private void OnJobActivating(CancellableJobEventArgs args)
        {
            if (this.JobActivating != null)
            {
                // The handler can change args.Cancel, and ActivateJob reads it afterwards.
                this.JobActivating(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="JobActivated" /> event.
        /// </summary>
        /// <param name="args">The <see cref="JobEventArgs" /> instance containing the event data.</param>
        private void OnJobActivated(JobEventArgs args)
        {
            if (this.JobActivated != null)
            {
                this.JobActivated(this, args);
            }
        }

        /// <summary>
        /// Called when the job change listener timer fires.
        /// </summary>
        /// <param name="state">The state.</param>
        private void OnJobChangeListenerTimer(object state)
        {
            // The whole sync runs under the writer lock, including the store read. Actions and
            // Jobs readers wait until it is done.
            this.jobslock.AcquireWriterLock(-1);
            try
            {
                DiagnosticUtility.Trace.JobManagerChangeListenerTriggered();

                // ToDictionary throws if the store returns the same id twice. The catch below then
                // traces the failure, and nothing is synced in that round.
                var storeJobs = this.store.GetJobs().ToDictionary(j => j.Id);

                // The values are copied because ProcessJobDeleted removes entries while this loop
                // runs.
                foreach (var job in this.jobs.Values.ToList())
                {
                    // The state is checked again for each job, so a close or dispose that happens
                    // during the sync stops it at the next job.
                    if (!this.ValidateState(false))
                    {
                        return;
                    }

                    if (!storeJobs.ContainsKey(job.Id))
                    {
                        this.ProcessJobDeleted(job);
                    }
                }

                foreach (var metadata in storeJobs.Values)
                {
                    if (!this.ValidateState(false))
                    {
                        return;
                    }

                    var job = this.GetJob(metadata.Id);
                    if (job == null)
                    {
                        this.ProcessJobAdded(metadata);
                    }
                    else if (metadata.UpdatedAt == null || job.UpdatedAt == null || metadata.UpdatedAt <= job.UpdatedAt)
                    {
                    }
                    else
                    {
                        job.Recycle(metadata);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only traced, and the timer keeps firing at the next interval.
                DiagnosticUtility.Trace.JobManagerChangeListenerFailed(ex);
            }
            finally
            {
                this.jobslock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Returns false instead of throwing when throwOnError is false. This lets notification and
        /// timer paths leave quietly.
        /// </summary>
        private bool ValidateState(bool throwOnError)
        {
            // Disposal is checked first, so a disposed manager reports "disposed" rather than
            // "must be open".
            if (this.disposed == 1)
            {
                if (throwOnError)
                {
                    throw ThrowUtil.JobManagerAlreadyDisposed();
                }
                else
                {
                    return false;
                }
            }

            // Work is allowed while Close is running, because closing is true.
            if (!this.opened && !this.closing)
            {
                if (throwOnError)
                {
                    throw ThrowUtil.JobManagerMustBeOpen();
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
    }
}
