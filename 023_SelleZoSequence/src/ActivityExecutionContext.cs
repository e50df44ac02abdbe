/*
 * Holds the state of one run of an activity over its instances and drives that run.
 * ExecuteInternal, RedirectInternal and RollbackInternal each rebuild the per-run lists, mark the
 * context as executing, and refuse to start while it already is. During an execution or rollback
 * the context listens to the workflow instance's activity-instance collection, so instances of the
 * same activity added or removed mid-run join or leave the queue. Each instance is attached to the
 * context while it runs, then detached and recorded as executed. A thread-static Current exposes
 * the ambient context, and service lookups go to the workflow instance's engine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    using SR=SelleZo.Sequence.Resources.Strings.Runtime;

    public sealed class ActivityExecutionContext : IServiceProviderEx
    {
        private readonly Activity activity;
        private readonly WorkflowInstance workflowInstance;
        private ActivityInstance sourceInstance;
        private ActivityInstance currentInstance;
        private readonly object inputData;
        private object outputData;
        private bool isExecuting;
        /// <summary>
        /// The work queue of a run: Initialize rebuilds it, and the collection-changed handler
        /// grows or shrinks it.
        /// </summary>
        private IList<ActivityInstance> instancesToExecute;
        private List<ActivityInstance> createdInstances;
        private List<ActivityInstance> executedInstances;
        private List<ActivityInstance> deletedInstances;
        private List<Link> links;
        /// <summary>
        /// When true, ExecuteInternal skips the CompleteSource call it otherwise makes for each
        /// instance before running it.
        /// </summary>
        private bool skipCloseSourceInstances = false;

        /// <summary>
        /// Each thread has its own value, and it starts as null on every thread.
        /// </summary>
        [ThreadStatic]
        private static ActivityExecutionContext current = null;

        private ActivityExecutionContext(Activity activity, WorkflowInstance workflowInstance, ActivityInstance currentInstance, ActivityInstance sourceInstance) 
        { 
            this.activity = activity;
            this.workflowInstance = workflowInstance;
            this.currentInstance = currentInstance;
            this.sourceInstance = sourceInstance;

            // Starts from the instance's stored output, so OutputData returns that value before
            // any assignment.
            if (currentInstance != null)
                outputData = currentInstance.OutputData;
        }

        /// <summary>
        /// Used by the public Create. The activity and workflow instance come from the given
        /// instance, and no source is set, so SourceInstance falls back to the instance's own
        /// source.
        /// </summary>
        private ActivityExecutionContext(ActivityInstance currentInstance, object inputData)
        {
            this.currentInstance = currentInstance;
            activity = currentInstance.Activity;
            workflowInstance = currentInstance.WorkflowInstance;
            this.inputData = inputData;
        }

        public Activity Activity
        {
            get { return activity; }
        }

        public WorkflowInstance WorkflowInstance
        {
            get { return workflowInstance; }
        }

        public ActivityInstance SourceInstance
        {
            get 
            {
                // An explicit source given at creation takes precedence; otherwise the current
                // instance's recorded source is used.
                if (sourceInstance != null)
                    return sourceInstance;

                if (currentInstance != null)
                    return currentInstance.SourceActivityInstance;

                return null;
            }
        }

        public ActivityInstance CurrentInstance
        {
            get { return currentInstance; }
        }

        public object InputData
        {
            get { return inputData; }
        }

        public object OutputData
        {
            get { return outputData; }
            set 
            { 
                outputData = value;
                
                // Writes through, so the value is kept on the current instance as well as in this
                // context.
                if (currentInstance != null)
                    currentInstance.OutputData = value;
            }
        }

        public bool IsExecuting
        {
            get { return isExecuting; }
        }

        public Exception Error
        {
            // Computed from the executed instances on every read. Before any run,
            // executedInstances is null and the result is null.
            get { return GetLastError(); }
        }

        internal IList<ActivityInstance> InstancesToExecute
        {
            get { return instancesToExecute; }
        }

        internal IEnumerable<ActivityInstance> CreatedInstances
        {
            // These read-only wrappers expose the per-run lists, which Initialize assigns.
            get { return createdInstances.AsReadOnly(); }
        }

        internal IEnumerable<ActivityInstance> ExecutedInstances
        {
            get { return executedInstances.AsReadOnly(); }
        }

        internal IEnumerable<ActivityInstance> DeletedInstances
        {
            get { return deletedInstances.AsReadOnly(); }
        }

        internal IList<Link> Links
        {
            get 
            {
                // Copied from the activity's target links on first read and kept across runs.
                // While executing, the copy is returned writable so a canceled redirect can clear
                // it; otherwise it is wrapped read-only.
                if (links == null)
                    links = new List<Link>(activity.TargetLinks);

                return isExecuting 
                    ? links 
                    : links.AsReadOnly();
            }
        }

        internal bool SkipCloseSourceInstances
        {
            get { return skipCloseSourceInstances; }
            set { skipCloseSourceInstances = value; }
        }

        public static ActivityExecutionContext Current
        {
            get { return current; }
        }

        public void Execute()
        {
            Execute(false);
        }

        /// <summary>
        /// The workflow instance decides how the run proceeds; doRedirect is passed through
        /// unchanged.
        /// </summary>
        public void Execute(bool doRedirect)
        {
            workflowInstance.ExecuteActivity(this, doRedirect);
        }

        internal void ExecuteInternal()
        {
            // A context runs one operation at a time, so calling any of the three run methods
            // while one is active throws.
            if (isExecuting)
                throw ThrowUtil.ActivityExecutionContextAlreadyInExecutingState();

            // Gives the run fresh lists and seeds the queue with the current instance, if there is
            // one.
            Initialize();

            isExecuting = true;
            
            try
            {
                // Subscribing before the executing event lets instances created by its handlers be
                // queued.
                RegisterEvents();

                ActivityExecutingEventArgs e = new ActivityExecutingEventArgs(this);
                activity.OnExecutingInternal(e);

                // A canceled run still unsubscribes and clears the flag in the finally block, but
                // OnExecuted is not raised.
                if (e.Cancel) return;

                // Example: with the queue [A], where running A creates B and C, the loop runs A
                // and rescans. It skips A and runs B, rescans, skips A and B, runs C, and then
                // ends.
                for (int i = 0; i < instancesToExecute.Count; i++)
                {
                    ActivityInstance instance = instancesToExecute[i];

                    // Each instance runs at most once per run.
                    if (executedInstances.Contains(instance))
                        continue;

                    if (!skipCloseSourceInstances)
                    {
                        // Completes the source instance against this instance before it runs.
                        ActivityInstance.CompleteSource(instance, sourceInstance);
                    }
                    // currentInstance follows the loop, so afterwards it refers to the last
                    // instance executed.
                    currentInstance = instance;
                    currentInstance.AttachContext(this);

                    if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                        DiagnosticUtility.Runtime.StartActivityExecutionOperation(currentInstance);

                    try
                    {
                        // An exception from the activity marks the instance Faulted and is traced,
                        // not rethrown, so the remaining instances still run.
                        activity.Execute(this);
                        currentInstance.SetResult(ActivityInstanceResult.Succeeded, null);
                    }
                    catch (Exception exception)
                    {
                        currentInstance.SetResult(ActivityInstanceResult.Faulted, exception);

                        if (DiagnosticUtility.Runtime.ShouldTraceError)
                            DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Error, exception);
                    }
                    finally
                    {
                        currentInstance.DetachContext();
                        // Recorded in the finally block, so a faulted instance also counts as
                        // executed and is skipped on later passes.
                        executedInstances.Add(currentInstance);

                        // Rescan from the start; executed instances are skipped, so removals made
                        // during the run cannot shift a pending instance past the index.
                        i = -1;

                        if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                            DiagnosticUtility.Runtime.StopActivityExecutionOperation();

                    }
                }

                // Reached only after every queued instance has been processed.
                Activity.OnExecutedInternal(new ActivityExecutedEventArgs(this));
            }
            finally
            {
                // Unsubscribing in the finally block stops the handler from seeing later changes,
                // even when an event handler throws.
                UnregisterEvents();
                isExecuting = false;
            }
        }

        /// <summary>
        /// Raises the redirecting event for the current instance, and canceling that event clears
        /// the copied links. The current instance must be set, since it is attached and detached
        /// unconditionally. Errors are traced and swallowed, and the instance is not recorded as
        /// executed.
        /// </summary>
        internal void RedirectInternal()
        {
            if (isExecuting)
                throw ThrowUtil.ActivityExecutionContextAlreadyInExecutingState();

            Initialize();

            isExecuting = true;

            try
            {
                currentInstance.AttachContext(this);

                ActivityRedirectingEventArgs e = new ActivityRedirectingEventArgs(this);
                activity.OnRedirectingInternal(e);

                if (e.Cancel)
                    Links.Clear();
            }
            catch (Exception exception)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                    DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Error, exception);
            }
            finally
            {
                currentInstance.DetachContext();
                isExecuting = false;
            }
        }

        /// <summary>
        /// Marks the current instance Executed, raises the rollback-to-self event and saves the
        /// instance. Exceptions are traced, not rethrown, and the finally block records the
        /// instance as executed in every case.
        /// </summary>
        internal void RollbackInternal()
        {
            if (isExecuting)
                throw ThrowUtil.ActivityExecutionContextAlreadyInExecutingState();

            Initialize();

            isExecuting = true;

            try
            {
                RegisterEvents();

                currentInstance.AttachContext(this);

                currentInstance.SetStatus(ActivityInstanceStatus.Executed);
                activity.OnInstanceRollbackToSelfInternal(new ActivityInstanceEventArgs(currentInstance));

                // Save the Activity Instance anyway.
                currentInstance.Save();
            }
            catch (Exception exception)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                    DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Error, exception);
            }
            finally
            {
                currentInstance.DetachContext();
                executedInstances.Add(currentInstance);
                UnregisterEvents();
                isExecuting = false;
            }
        }

        /// <summary>
        /// Sets the calling thread's ambient context. ActivityExecutionScope calls this on entry
        /// and again on dispose to restore the prior value.
        /// </summary>
        internal static void SetCurrent(ActivityExecutionContext current)
        {
            ActivityExecutionContext.current = current;
        }

        /// <summary>
        /// Current and source instances may be null here; with no current instance, a run starts
        /// with an empty queue.
        /// </summary>
        internal static ActivityExecutionContext Create(
            Activity activity, WorkflowInstance workflowInstance, ActivityInstance currentInstance, ActivityInstance sourceInstance)
        {
            Guard.ArgumentNotNull("activity", activity);
            Guard.ArgumentNotNull("workflowInstance", workflowInstance);
            return new ActivityExecutionContext(activity, workflowInstance, currentInstance, sourceInstance);
        }

        public static ActivityExecutionContext Create(ActivityInstance currentInstance, object inputData)
        {
            Guard.ArgumentNotNull("currentInstance", currentInstance);
            return new ActivityExecutionContext(currentInstance, inputData);
        }

        private void Initialize()
        {
            createdInstances = new List<ActivityInstance>();
            instancesToExecute = new List<ActivityInstance>();
            executedInstances = new List<ActivityInstance>();
            deletedInstances = new List<ActivityInstance>();

            if (currentInstance != null)
                instancesToExecute.Add(currentInstance);
        }

        private void RegisterEvents()
        {
            WorkflowInstance.ActivityInstances.CollectionChanged += OnActivityInstancesCollectionChanged;
        }

        private void UnregisterEvents()
        {
            WorkflowInstance.ActivityInstances.CollectionChanged -= OnActivityInstancesCollectionChanged;
        }

        /// <summary>
        /// Only instances of this context's activity are tracked. An added instance is queued and
        /// marked created; a removed one leaves both lists and is recorded once as deleted.
        /// </summary>
        private void OnActivityInstancesCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            ActivityInstance instance = (ActivityInstance)e.Element;

            if (!ReferenceEquals(instance.Activity, this.Activity))
                return;

            switch (e.Action)
            {
                case CollectionChangeAction.Add:
                    createdInstances.Add(instance);
                    instancesToExecute.Add(instance);
                    break;
                case CollectionChangeAction.Remove:
                    {
                        if (createdInstances.Contains(instance))
                            createdInstances.Remove(instance);

                        if (instancesToExecute.Contains(instance))
                            instancesToExecute.Remove(instance);

                        if (!deletedInstances.Contains(instance))
                            deletedInstances.Add(instance);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the first temporary error in execution order, or null if none.
        /// </summary>
        private Exception GetLastError()
        {
            if (executedInstances != null)
            {
                foreach (ActivityInstance instance in executedInstances)
                {
                    if (instance.TempError != null)
                        return instance.TempError;
                }
            }

            return null;
        }

        /// <summary>
        /// Both service lookups are forwarded to the workflow instance's engine.
        /// </summary>
        public T GetService<T>()
        {
            return workflowInstance.Engine.GetService<T>();
        }

        public object GetService(Type serviceType)
        {
            return workflowInstance.Engine.GetService(serviceType);
        }
    }
}
