/*
 * Hosts message-bus listeners for the job listener activities found in workflows. On open, it
 * collects the activity types assignable to JobListenerActivity. It then asks the runtime data
 * provider for this host's listener activity records and keeps one JobListenerActivityListener per
 * activity id in a concurrent dictionary. Each listener subscribes to a topic named after its job
 * definition id, may open an acknowledgement queue, and passes incoming messages to a handler
 * built from the activity. Job manager events and per-job events keep the listener set in step
 * with the jobs. A shared cancellation source and an optional semaphore stop work on close and
 * limit how many messages are handled at once.
 */
using SelleZo.Sequence.Jobs.Activities;
using SelleZo.Sequence.Jobs.Diagnostics;
using SelleZo.Sequence.Jobs.ObjectModel;
using SelleZo.Sequence.Jobs.Runtime.Data;
using SelleZo.Sequence.Jobs.Runtime.Utility;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.MBus;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Runtime
{
    /// <summary>
    /// Open must run before any listener is created, because listeners capture the cancellation
    /// source and message handling waits on the semaphore that Open sets up.
    /// </summary>
    internal sealed class JobListenerActivityJobHostComponent : JobHostComponent
    {
        #region Fields

        private JobHostContext context;
        private IWorkflowDefinitionService definitionService;
        private IMessageBus bus;
        /// <summary>
        /// Filled together with the id list in InitRegisteredJobListenerActivityTypes, one entry
        /// per matching type in the same order.
        /// </summary>
        private List<string> registeredJobListenerActivityTypes;
        /// <summary>
        /// The data provider queries use these ids to filter which activity records they return.
        /// </summary>
        private List<Guid> registeredJobListenerActivityTypeIds;
        /// <summary>
        /// A value of zero or less means no limit, because Open creates the semaphore only when
        /// this is positive.
        /// </summary>
        private int maxConcurrentMessageHandlers;
        private SemaphoreSlim concurrentMessageHandlersSemaphore;
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// True only while Close runs, so ProcessJobChanged ignores job added and deleted events
        /// raised during teardown.
        /// </summary>
        private bool isClosing;

        /// <summary>
        /// Keyed by the activity id string, so a second activation of the same activity finds the
        /// existing listener instead of adding another.
        /// </summary>
        private ConcurrentDictionary<string, JobListenerActivityListener> listeners = new ConcurrentDictionary<string, JobListenerActivityListener>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Constructors

        internal JobListenerActivityJobHostComponent(JobHostContext context, NameValueCollection config)
        {
            this.context = context;
            this.definitionService = context.GetServiceWithCheck<IWorkflowDefinitionService>();
            this.bus = context.GetServiceWithCheck<IMessageBus>();

            int tempMaxConcurrentHandlers;
            // TryParse leaves the value at 0 when the key is missing or not an integer. For
            // example, "abc" gives 0 and therefore no limit, while "4" gives a semaphore with 4
            // slots.
            int.TryParse(config["maxConcurrentMessageHandlers"], out tempMaxConcurrentHandlers);
            this.maxConcurrentMessageHandlers = tempMaxConcurrentHandlers;
        }

        #endregion

        #region Open/Close/Dispose

        /// <summary>
        /// The order matters. The token source and semaphore must exist before listeners are built,
        /// and the type ids must be loaded before the activation query filters on them. Job events
        /// are wired only after the initial activation pass.
        /// </summary>
        public override void Open()
        {
            this.cancellationTokenSource = new CancellationTokenSource();

            if (this.maxConcurrentMessageHandlers > 0)
                this.concurrentMessageHandlersSemaphore = new SemaphoreSlim(this.maxConcurrentMessageHandlers, this.maxConcurrentMessageHandlers);

            this.InitRegisteredJobListenerActivityTypes();
            this.ActivateActivityListeners();
            this.RegisterEvents();

            base.Open();
        }

        /// <summary>
        /// Cancels first, so running activation loops and pending semaphore waits throw
        /// OperationCanceledException instead of carrying on while listeners are torn down.
        /// </summary>
        public override void Close()
        {
            if (this.cancellationTokenSource != null)
                this.cancellationTokenSource.Cancel();

            try
            {
                // Reset in finally even if teardown throws, so job events are processed again
                // after a later Open.
                this.isClosing = true;
                this.DeactivateActivityListeners();
                this.UnregisterEvents();
                base.Close();
            }
            finally
            {
                this.isClosing = false;
            }
        }

        /// <summary>
        /// Releases only the semaphore and the token source; listeners are released in Close.
        /// Nulling the semaphore makes EnterMessageHandler and ExitMessageHandler skip it from then
        /// on.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.concurrentMessageHandlersSemaphore != null)
                {
                    this.concurrentMessageHandlersSemaphore.Dispose();
                    this.concurrentMessageHandlersSemaphore = null;
                }

                if (this.cancellationTokenSource != null)
                {
                    this.cancellationTokenSource.Dispose();
                    this.cancellationTokenSource = null;
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Only jobs present at this moment get the recycle handler here. Jobs added later get it
        /// in ProcessJobAdded.
        /// </summary>
        private void RegisterEvents()
        {
            JobManager manager = this.context.Manager;

            // Need to register to the new JobManager events to detect jobs that is being activate into our host.
            manager.JobAdded += new EventHandler<JobEventArgs>(OnJobAdded);
            manager.JobDeleted += new EventHandler<JobEventArgs>(OnJobDeleted);

            // Need to register to each JobListenerActivityListener job recycle event to refresh the job if something has been modified.
            foreach (Job job in manager.Jobs)
            {
                job.Recycled += new EventHandler(OnJobRecycled);
            }
        }

        /// <summary>
        /// Removal works with newly constructed delegates because delegates for the same method on
        /// the same instance compare equal.
        /// </summary>
        private void UnregisterEvents()
        {
            JobManager manager = this.context.Manager;
            
            // Need to unregister from registry the job recycle event to refresh the JobListenerActivityListener upon recycle.
            foreach (Job job in manager.Jobs)
            {
                job.Recycled -= new EventHandler(OnJobRecycled);
            }

            // Need to unregister from the new JobManager events to detect jobs that is being activate into our host.
            manager.JobAdded -= new EventHandler<JobEventArgs>(OnJobAdded);
            manager.JobDeleted -= new EventHandler<JobEventArgs>(OnJobDeleted);
        }

        private void OnJobAdded(object sender, JobEventArgs e)
        {
            ProcessJobChanged(e.Job, ProcessJobAdded);
        }

        private void OnJobDeleted(object sender, JobEventArgs e)
        {
            ProcessJobChanged(e.Job, ProcessJobDeleted);
        }

        /// <summary>
        /// Re-queries the recycled job's activities with retry, but only if the job is still
        /// enabled. Listeners of a job that became disabled remove themselves in their own Recycled
        /// handler.
        /// </summary>
        private void OnJobRecycled(object sender, EventArgs e)
        {
            Job job = (Job)sender;

            if (job.Enabled)
                this.ActivateActivityListeners(job.Name, true);
        }

        /// <summary>
        /// Drops events while closing. It swallows the OperationCanceledException that the
        /// activation and deletion loops throw once Close has cancelled the token. Any other
        /// exception propagates to whoever raised the job event.
        /// </summary>
        private void ProcessJobChanged(Job job, Action<Job> action)
        {
            if (this.isClosing)
                return;

            try
            {
                action.Invoke(job);
            }
            catch (OperationCanceledException)
            { }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Activation runs before the Recycled subscription, so if activation throws, the job is
        /// left without the recycle handler.
        /// </summary>
        private void ProcessJobAdded(Job job)
        {
            this.ActivateActivityListeners(job.Name, true);
            job.Recycled += new EventHandler(OnJobRecycled);
        }

        /// <summary>
        /// Matches listeners with listener.Job == job and collects them first. Deactivation in the
        /// second pass removes entries from the dictionary, so it is kept out of the matching pass.
        /// </summary>
        private void ProcessJobDeleted(Job job)
        {
            job.Recycled -= new EventHandler(OnJobRecycled);

            var listenersToDeactivate = new List<JobListenerActivityListener>();

            foreach (JobListenerActivityListener listener in this.listeners.Values)
            {
                if (listener.Job == job)
                    listenersToDeactivate.Add(listener);
            }

            foreach (JobListenerActivityListener listener in listenersToDeactivate)
            {
                // Checked before each listener, so a Close in progress stops the loop.
                // ProcessJobChanged swallows the resulting exception.
                this.cancellationTokenSource.Token.ThrowIfCancellationRequested();
                this.DeactivateActivityListener(listener);
            }
        }

        #endregion

        #region ActivityListener

        /// <summary>
        /// Scans every activity type the workflow factory reports and keeps those assignable to
        /// JobListenerActivity. For each one it records the assembly-qualified name and the Guid
        /// from its activity metadata. For example, three types of which one derives from
        /// JobListenerActivity yield one entry in each list. new Guid throws if the metadata string
        /// is not a valid Guid.
        /// </summary>
        private void InitRegisteredJobListenerActivityTypes()
        {
            this.registeredJobListenerActivityTypes = new List<string>();
            this.registeredJobListenerActivityTypeIds = new List<Guid>();

            foreach (Type type in this.definitionService.Factory.GetActivityTypes())
            {
                if (typeof(JobListenerActivity).IsAssignableFrom(type))
                {
                    this.registeredJobListenerActivityTypes.Add(type.AssemblyQualifiedName);
                    this.registeredJobListenerActivityTypeIds.Add(new Guid(type.GetActivityMetadata().Guid));
                }
            }
        }

        private void ActivateActivityListeners()
        {
            this.ActivateActivityListeners(null, false);
        }

        /// <summary>
        /// A null jobName queries every listener activity of this host, identified by context.Name;
        /// otherwise only the named job's activities are queried. With withRetry, the query runs
        /// under Retry with exponential backoff and the provider's error detection, and it can be
        /// cancelled through the component token. Startup calls without retry; job events call with
        /// it.
        /// </summary>
        private void ActivateActivityListeners(string jobName, bool withRetry)
        {
            IJobRuntimeDataProvider dataProvider = this.context.GetServiceWithCheck<IJobRuntimeDataProvider>();

            IEnumerable<JobListenerActivityMetadata> metadataCollection;

            try
            {
                Task<IEnumerable<JobListenerActivityMetadata>> task = null;

                if (withRetry)
                {
                    task = Retry.Create(Retry.ExponentialRetryBackoff, dataProvider.ErrorDetection)
                        .ExecuteAsync(
                            () =>
                            {
                                return jobName != null ?
                                    dataProvider.GetJobListenerActivityIdsByJobNameAsync(this.context.Name, jobName, this.registeredJobListenerActivityTypeIds) :
                                    dataProvider.GetJobListenerActivityIdsAsync(this.context.Name, this.registeredJobListenerActivityTypeIds);
                            },
                            this.cancellationTokenSource.Token);
                }
                else if (jobName == null)
                {
                    task = dataProvider.GetJobListenerActivityIdsAsync(this.context.Name, this.registeredJobListenerActivityTypeIds);
                }
                else
                {
                    task = dataProvider.GetJobListenerActivityIdsByJobNameAsync(this.context.Name, jobName, this.registeredJobListenerActivityTypeIds);
                }

                // Blocks synchronously on the query. GetAwaiter().GetResult() rethrows the
                // original exception rather than wrapping it in an AggregateException.
                metadataCollection = task.GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }

            // Cancellation is checked before each activation. An exception from one record, such
            // as a missing workflow or activity, stops activation of the remaining records.
            foreach (JobListenerActivityMetadata metadata in metadataCollection)
            {
                this.cancellationTokenSource.Token.ThrowIfCancellationRequested();
                this.ActivateActivityListener(metadata);
            }
        }

        /// <summary>
        /// A missing workflow or activity throws. A missing job only traces and returns, leaving no
        /// listener for that record.
        /// </summary>
        private void ActivateActivityListener(JobListenerActivityMetadata activityMetadata)
        {
            Workflow workflow;
            if (!definitionService.TryGetWorkflow(activityMetadata.WorkflowId, out workflow))
                throw ThrowUtil.JobListenerActivityComponentFailedToActivateBecauseWorkflowDoesntExist(activityMetadata);

            JobListenerActivity activity = workflow.GetActivity(activityMetadata.ActivityId) as JobListenerActivity;
            if (activity == null)
                throw ThrowUtil.JobListenerActivityComponentFailedToActivateBecauseActivityDoesntExist(activityMetadata);

            Job job = this.context.Manager.GetJob(activityMetadata.JobId);
            if (job == null)
            {
                DiagnosticUtility.Trace.JobListenerActivityComponentFailedToActivateBecauseJobDoesntExist(activity);
                return;
            }

            // Writes the activity name into the metadata object that the listener keeps and passes
            // to its traces.
            activityMetadata.ActivityName = activity.Name;

            string key = activityMetadata.ActivityId.ToString();

            // If the key is new, a listener is built, and it may open its subscription right away.
            // If the key exists and the listener still belongs to the same job, it is kept, so
            // re-activation after a recycle changes nothing. If the job differs, the old listener
            // is disposed and replaced. ConcurrentDictionary does not lock around these factory
            // delegates, so they can run more than once under contention.
            this.listeners.AddOrUpdate(
                key,
                (id) =>
                {
                    DiagnosticUtility.Trace.JobListenerActivityListenerCreating(activity);
                    return new JobListenerActivityListener(this, id, job, activityMetadata);
                },
                (id, old) =>
                {
                    if (old.Job != job)
                    {
                        this.DeactivateActivityListener(old);
                        DiagnosticUtility.Trace.JobListenerActivityListenerCreating(activity);
                        old = new JobListenerActivityListener(this, id, job, activityMetadata);
                    }

                    return old;
                });
        }

        /// <summary>
        /// Iterates over a snapshot array because each call removes a listener from the dictionary.
        /// </summary>
        private void DeactivateActivityListeners()
        {
            foreach (JobListenerActivityListener listener in this.listeners.Values.ToArray())
            {
                this.DeactivateActivityListener(listener);
            }
        }

        /// <summary>
        /// Disposes the listener first, then removes it by Id. Errors are traced rather than
        /// rethrown, so one failing listener does not stop a bulk deactivation. If Dispose throws,
        /// the entry stays in the dictionary.
        /// </summary>
        private void DeactivateActivityListener(JobListenerActivityListener listener)
        {
            try
            {
                DiagnosticUtility.Trace.JobListenerActivityListenerDeactivating(listener.Metadata);

                listener.Dispose();

                JobListenerActivityListener ignore;
                this.listeners.TryRemove(listener.Id, out ignore);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Trace.TraceErrorData(ex);
            }
        }

        #endregion

        #region private void EnterMessageHandler()

        /// <summary>
        /// Blocks until a handler slot is free when a limit is configured. The wait throws
        /// OperationCanceledException once Close cancels the component token. Each successful call
        /// must be paired with one ExitMessageHandler.
        /// </summary>
        private void EnterMessageHandler()
        {
            if (this.concurrentMessageHandlersSemaphore != null)
            {
                this.concurrentMessageHandlersSemaphore.Wait(this.cancellationTokenSource.Token);
            }
        }

        #endregion

        #region private void ExitMessageHandler()

        /// <summary>
        /// The semaphore starts full, so releasing without a matching Enter exceeds its maximum
        /// count and throws SemaphoreFullException.
        /// </summary>
        private void ExitMessageHandler()
        {
            if (this.concurrentMessageHandlersSemaphore != null)
            {
                this.concurrentMessageHandlersSemaphore.Release();
            }
        }

        #endregion

        #region private class JobListenerActivityListener : IDisposable

        /// <summary>
        /// One listener per activity id. It owns a topic subscription and, when the job's
        /// ListenerCommand requires acknowledgement, an acknowledgement queue. It follows its job's
        /// lifecycle events to open, close or remove itself.
        /// </summary>
        private class JobListenerActivityListener : IDisposable
        {
            #region Fields

            private readonly JobListenerActivityJobHostComponent component;
            private TopicSubscriber topicSubscriber;
            private Queue acknowledgementQueue;
            /// <summary>
            /// The cached message handler, rebuilt when the workflow returns a different activity
            /// object and guarded by handlerLockObject.
            /// </summary>
            private JobListenerActivityMessageHandler handler;
            private readonly object handlerLockObject = new object();
            /// <summary>
            /// Guards opened and the opening and closing of the subscriber and queue. It is also
            /// held while the listener removes itself on job recycle or disposal.
            /// </summary>
            private object lockObject;
            private bool opened;
            private readonly string id;
            private readonly JobListenerActivityMetadata metadata;
            private readonly Job job;
            private IWorkflowEngineLifeTimeManager lifeTimeManager;
            private JobListenerActivityListenerCancellationToken cancellationToken;

            #endregion

            #region Constructors

            internal JobListenerActivityListener(JobListenerActivityJobHostComponent component, string id, Job job, JobListenerActivityMetadata metadata)
            {
                this.component = component;
                this.job = job;
                this.metadata = metadata;
                this.id = id;
                this.lifeTimeManager = component.context.GetServiceWithCheck<IWorkflowEngineLifeTimeManager>();
                // Combines the engine lifetime state with the component's token source, which must
                // already exist, that is, the component's Open has run.
                this.cancellationToken = new JobListenerActivityListenerCancellationToken(this.lifeTimeManager, this.component.cancellationTokenSource);
                this.lockObject = new object();

                // Events are wired before the initial Open, so a listener created for a suspended
                // or disabled job can still be opened later by Activating.
                this.RegisterEvents();

                if (job.Enabled && job.State != JobState.Suspended && job.State != JobState.Disabled)
                {
                    this.Open();
                }
            }

            #endregion

            #region Properties

            internal string Id
            {
                get { return this.id; }
            }

            internal JobListenerActivityMetadata Metadata
            {
                get { return this.metadata; }
            }

            internal Job Job
            {
                get { return this.job; }
            }

            #endregion

            #region IDiosposable Members

            /// <summary>
            /// Unhooks the job events before closing, so an Activating event cannot reopen the
            /// listener as it is being disposed.
            /// </summary>
            public void Dispose()
            {
                this.UnregisterEvents();
                this.Close();
            }

            #endregion

            #region Open/Close

            /// <summary>
            /// Does nothing if already open, under lockObject. The topic is the job definition id
            /// and the subscription name is the listener id, so each activity has its own
            /// subscription on its job's topic. The queue name appends "_AcknowledgementQueue" to
            /// the topic, so topic T gives queue T_AcknowledgementQueue.
            /// </summary>
            private void Open()
            {
                lock (this.lockObject)
                {
                    if (this.opened)
                    {
                        return;
                    }

                    DiagnosticUtility.Trace.JobListenerActivityListenerStarting(this.metadata, this.job);

                    IMessageBus bus = this.component.bus;
                    string topicName = job.Definition.Id.ToString();
                    string subscriptionName = this.id;

                    DiagnosticUtility.Trace.JobListenerActivityTopicSubscriberInitializing(topicName, subscriptionName, this.job, this.metadata);
                    this.topicSubscriber = bus.CreateTopicSubscriber(topicName, subscriptionName);
                    // The message callback is attached before the subscriber is opened.
                    this.topicSubscriber.OnMessageAsync(this.OnMessageAsync);
                    this.topicSubscriber.Open();

                    ListenerCommand command = this.job.Definition.Command as ListenerCommand;

                    if (command != null && command.RequiresAcknowledgement)
                    {
                        string queueName = topicName + "_AcknowledgementQueue";

                        DiagnosticUtility.Trace.JobListenerActivityAcknowledgementQueueInitializing(queueName, this.job, this.metadata);
                        this.acknowledgementQueue = bus.CreateQueue(queueName);
                        this.acknowledgementQueue.Open();
                    }

                    // Open listener components

                    this.topicSubscriber.Open();

                    if (this.acknowledgementQueue != null)
                    {
                        this.acknowledgementQueue.Open();
                    }

                    this.opened = true;
                }
            }

            /// <summary>
            /// Does nothing if already closed, under lockObject. Each bus object is closed only
            /// while its state reports Opened. The next Open creates new subscriber and queue
            /// objects.
            /// </summary>
            private void Close()
            {
                lock (this.lockObject)
                {
                    if (!this.opened)
                    {
                        return;
                    }

                    DiagnosticUtility.Trace.JobListenerActivityListenerStopping(this.metadata, this.job);

                    // Close listener components

                    if (this.topicSubscriber.State == MessageBusObjectState.Opened)
                    {
                        this.topicSubscriber.Close();
                    }

                    if (this.acknowledgementQueue != null && this.acknowledgementQueue.State == MessageBusObjectState.Opened)
                    {
                        this.acknowledgementQueue.Close();
                    }

                    this.opened = false;
                }
            }

            #endregion

            #region OnMessageAsync

            /// <summary>
            /// Does all its work synchronously on the caller's thread and returns a task that is
            /// already completed, cancelled or faulted. First it takes a concurrency slot and
            /// raises the engine busy count. It then looks up the workflow and activity again and
            /// passes the message to the cached handler. If the workflow or activity is gone, or
            /// the activity names a different job (compared case-insensitively), the listener
            /// removes itself. A disabled activity only traces, and the message completes
            /// successfully.
            /// </summary>
            private Task OnMessageAsync(Message message, CancellationToken cancellationToken)
            {
                TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
                // These flags record which acquisitions succeeded, so the finally block releases
                // exactly those.
                bool busyStateSuccessfullyBumped = false;
                bool messageHandlerEntered = false;

                DiagnosticUtility.Trace.JobListenerActivityMessageRecieved(this.metadata, message.Id, message.CorrelationId);

                // Handle multi-threading by limiting max number of concurrent message handlers.

                try
                {
                    this.component.EnterMessageHandler();
                    messageHandlerEntered = true;

                    // Handle engine or component shutdown.
                    // Try to bump busy count. If lifetime manager is disposed instead of locking the call it is best no to perform operations with it anymore.

                    try
                    {
                        // If the lifetime manager is disposed and no cancellation is pending, the
                        // flag stays false. The message then completes successfully without being
                        // handled.
                        this.lifeTimeManager.IncrementBusyCount();
                        busyStateSuccessfullyBumped = true;
                    }
                    catch (ObjectDisposedException)
                    {
                        // Check for cancellation to produce a OperationCanceledException otherwise we just proceed normally.
                        this.cancellationToken.ThrowIfCancellationRequested();
                    }

                    if (busyStateSuccessfullyBumped)
                    {
                        // Handle workflow definition missing.
                        Workflow workflow;
                        if (!this.component.definitionService.TryGetWorkflow(this.metadata.WorkflowId, out workflow))
                        {
                            DiagnosticUtility.Trace.JobListenerActivityListenerUnableToExecuteBecauseWorkflowDoesntExist(this.metadata);
                            // This disposes the listener from inside its own message callback.
                            this.component.DeactivateActivityListener(this);
                        }
                        else
                        {
                            // Handle workflow activity missing.
                            JobListenerActivity activity = workflow.GetActivity(this.metadata.ActivityId) as JobListenerActivity;
                            if (activity == null)
                            {
                                DiagnosticUtility.Trace.JobListenerActivityListenerUnableToExecuteBecauseActivityDoesntExist(this.metadata);
                                this.component.DeactivateActivityListener(this);
                            }
                            else if (!string.Equals(activity.JobName, this.job.Name, StringComparison.OrdinalIgnoreCase))
                            {
                                DiagnosticUtility.Trace.JobListenerActivityListenerUnableToExecuteBecauseAssociatedJobNameWasChanged(this.metadata);
                                this.component.DeactivateActivityListener(this);
                            }
                            else if (!activity.Enabled)
                            {
                                DiagnosticUtility.Trace.JobListenerActivityListenerUnableToExecuteBecauseActivityIsNotEnabled(this.metadata);
                            }
                            else
                            {
                                // Double-checked lock. The outer test skips the lock on the usual
                                // path, and the inner test stops two concurrent messages from both
                                // building a handler. The cached handler's Activity is compared
                                // with the current activity using !=.
                                if (this.handler == null || this.handler.Activity != activity)
                                {
                                    lock (this.handlerLockObject)
                                    {
                                        if (this.handler == null || this.handler.Activity != activity)
                                        {
                                            this.handler = JobListenerActivityMessageHandlerFactory.GetHandler(activity, CreateActivityMessageHandlerSettings());
                                        }
                                    }
                                }

                                this.handler.OnMessageInternal(new MessageBusJobListenerActivityMessage(message));
                            }
                        }
                    }

                    tcs.TrySetResult(null);
                }
                catch (Exception ex)
                {
                    // Cancellations from the semaphore wait or the cancellation token become a
                    // cancelled task. Other errors become a faulted task, so nothing is thrown
                    // synchronously to the bus.
                    if (ex is OperationCanceledException)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        tcs.TrySetException(ex);
                    }
                }
                finally
                {
                    if (messageHandlerEntered)
                    {
                        this.component.ExitMessageHandler();
                    }

                    if (busyStateSuccessfullyBumped)
                    {
                        this.lifeTimeManager.DecrementBusyCount();
                    }
                }

                return tcs.Task;
            }

            #endregion

            #region Events

            private void RegisterEvents()
            {
                this.job.Activating += new EventHandler(OnJobActivating);
                this.job.Deactivated += new EventHandler(OnJobDeactivated);
                this.job.Recycled += new EventHandler(OnJobRecycled);
                this.job.Disposed += new EventHandler(OnJobDisposed);
            }

            private void UnregisterEvents()
            {
                this.job.Activating -= new EventHandler(OnJobActivating);
                this.job.Deactivated -= new EventHandler(OnJobDeactivated);
                this.job.Recycled -= new EventHandler(OnJobRecycled);
                this.job.Disposed -= new EventHandler(OnJobDisposed);
            }

            private void OnJobActivating(object sender, EventArgs e)
            {
                this.Open();
            }

            private void OnJobDeactivated(object sender, EventArgs e)
            {
                this.Close();
            }

            /// <summary>
            /// Only a disabled job removes the listener here. When an enabled job is recycled, the
            /// component's own Recycled handler re-activates it.
            /// </summary>
            private void OnJobRecycled(object sender, EventArgs e)
            {
                if (!this.job.Enabled)
                {
                    lock (this.lockObject)
                    {
                        this.component.DeactivateActivityListener(this);
                    }
                }
            }

            /// <summary>
            /// Disposing the job always removes the listener. This runs under lockObject, so it is
            /// serialized with Open and Close.
            /// </summary>
            private void OnJobDisposed(object sender, EventArgs e)
            {
                lock (this.lockObject)
                {
                    this.component.DeactivateActivityListener(this);
                }
            }

            #endregion

            #region private JobListenerActivityMessageHandlerSettings CreateActivityMessageHandlerSettings()

            /// <summary>
            /// Built each time a new handler is created. Without a ListenerCommand, the flags keep
            /// their defaults and no binding is added. With RequiresAcknowledgement, an
            /// acknowledgement step bound to this listener's queue is added; that queue exists only
            /// once Open has created it.
            /// </summary>
            private JobListenerActivityMessageHandlerSettings CreateActivityMessageHandlerSettings()
            {
                JobListenerActivityMessageHandlerSettings settings = new JobListenerActivityMessageHandlerSettings();
                settings.CancellationToken = this.cancellationToken;

                var command = this.job.Definition.Command as ListenerCommand;

                if (command != null)
                {
                    settings.RequiresAcknowledgement = command.RequiresAcknowledgement;
                    settings.RequiresDuplicateDetection = command.RequiresDuplicateDetection;

                    if (command.RequiresAcknowledgement)
                    {
                        settings.Bindings.Add(new AcknowledgementMessageJobListenerActivityExecutionStep(this.metadata, this.acknowledgementQueue));
                    }
                }

                return settings;
            }

            #endregion
        }

        #endregion
        
        #region class MessageBusJobListenerActivityMessage : JobListenerActivityMessage

        /// <summary>
        /// Adapts a bus Message to the activity message type. The Id and CorrelationId setters
        /// write through to the underlying Message, and Properties returns its dictionary.
        /// </summary>
        private class MessageBusJobListenerActivityMessage : JobListenerActivityMessage
        {
            private readonly Message message;

            internal MessageBusJobListenerActivityMessage(Message message)
            {
                this.message = message;
            }

            public override string Id
            {
                get { return this.message.Id; }
                set { this.message.Id = value; }
            }

            public override string CorrelationId
            {
                get { return this.message.CorrelationId; }
                set { this.message.CorrelationId = value; }
            }

            public override IDictionary<string, object> Properties
            {
                get { return this.message.Properties; }
            }

            public override T GetBody<T>()
            {
                return this.message.GetBody<T>();
            }
        }

        #endregion

        #region class AcknowledgementMessageJobListenerActivityExecutionStep : JobListenerActivityExecutionStep

        /// <summary>
        /// Execution step that sends an acknowledgement before passing the message on.
        /// RegisterSteps registers it once it has been added to the handler settings' Bindings.
        /// </summary>
        private class AcknowledgementMessageJobListenerActivityExecutionStep : JobListenerActivityExecutionStep, IJobListenerActivityExecutionBinding
        {
            private readonly JobListenerActivityMetadata metadata;
            private readonly Queue acknowledgementQueue;

            internal AcknowledgementMessageJobListenerActivityExecutionStep(JobListenerActivityMetadata metadata, Queue acknowledgementQueue)
                : base(JobListenerActivityExecutionStepNames.AcknowledgementMessageStep)
            {
                this.metadata = metadata;
                this.acknowledgementQueue = acknowledgementQueue;
            }

            public void RegisterSteps(JobListenerActivityExecutionBindingContext context)
            {
                context.RegisterStep(this);
            }

            /// <summary>
            /// Blocks on the send, so later steps run only after the acknowledgement has been sent.
            /// A send failure surfaces from Wait as an AggregateException, and the later steps do
            /// not run.
            /// </summary>
            protected override void Execute(JobListenerActivityExecutionContext context, ref JobListenerActivityMessage message)
            {
                this.SendAcknowledgementAsync(context, message).Wait();
                context.Execute(ref message);
            }

            /// <summary>
            /// The acknowledgement carries the incoming correlation id and a copy of every entry in
            /// the context's AcknowledgementMessageProperties.
            /// </summary>
            private async Task SendAcknowledgementAsync(JobListenerActivityExecutionContext context, JobListenerActivityMessage message)
            {
                Message acknowledgementMessage = new Message();
                acknowledgementMessage.CorrelationId = message.CorrelationId;

                foreach (string key in context.AcknowledgementMessageProperties.Keys)
                {
                    acknowledgementMessage.Properties[key] = context.AcknowledgementMessageProperties[key];
                }

                DiagnosticUtility.Trace.JobListenerActivitySendingAcknowledgementMessage(this.metadata, message.CorrelationId);

                await this.acknowledgementQueue.SendAsync(acknowledgementMessage, default(CancellationToken)).ConfigureAwait(false);
            }
        }

        #endregion

        #region class JobListenerActivityListenerCancellationToken : ICancellationToken

        /// <summary>
        /// Reports cancellation when the component token is cancelled or when the engine lifetime
        /// state is anything other than Opened.
        /// </summary>
        private class JobListenerActivityListenerCancellationToken : ICancellationToken
        {
            private CancellationTokenSource cancellationTokenSource;
            private IWorkflowEngineLifeTimeManager lifeTimeManager;

            internal JobListenerActivityListenerCancellationToken(IWorkflowEngineLifeTimeManager lifeTimeManager, CancellationTokenSource cancellationTokenSource)
            {
                this.lifeTimeManager = lifeTimeManager;
                this.cancellationTokenSource = cancellationTokenSource;
            }

            public bool IsCancellationRequested
            {
                get
                {
                    if (this.lifeTimeManager.State != WorkflowEngineLifetimeState.Opened)
                        return true;

                    return this.cancellationTokenSource.Token.IsCancellationRequested;
                }
            }

            /// <summary>
            /// Throws OperationCanceledException in both cases; in the lifetime case it cancels a
            /// throwaway source to produce the exception. The component token is checked first, so
            /// when both apply, the exception carries that token.
            /// </summary>
            public void ThrowIfCancellationRequested()
            {
                this.cancellationTokenSource.Token.ThrowIfCancellationRequested();

                if (this.lifeTimeManager.State != WorkflowEngineLifetimeState.Opened)
                {
                    CancellationTokenSource cancelledSource = new CancellationTokenSource();
                    cancelledSource.Cancel();
                    cancelledSource.Token.ThrowIfCancellationRequested();
                }
            }
        }

        #endregion
    }
}
