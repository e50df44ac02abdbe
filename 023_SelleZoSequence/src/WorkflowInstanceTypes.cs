/*
 * Support types for deleting, rolling back, aborting, querying and persisting workflow instances.
 * A delete or rollback starts with a WorkflowInstanceDeleteContext that names the instance, an
 * optional target activity instance and optional rollback parameters.
 * WorkflowInstanceDeleteVerifier then checks permissions, lets each affected activity veto through
 * ActivityInstanceDeletingEventArgs and fills the context's list, and the caller acts on that list
 * and reports a WorkflowInstanceDeleteResult. Query results are opened lazily one by one, and
 * WorkflowInstanceStore and WorkflowInstanceStoreManager define the persistence back end behind
 * each instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Transactions;

using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Immutable result; the parameterless constructor means the abort finished without being
    /// cancelled.
    /// </summary>
    public sealed class WorkflowInstanceAbortResult
    {
        readonly bool cancelled;
        readonly string cancelReason;
        readonly string cancelReasonKey;

        internal WorkflowInstanceAbortResult()
            : this(false, null, null)
        {
        }

        internal WorkflowInstanceAbortResult(bool cancelled, string cancelReason, string cancelReasonKey)
        {
            this.cancelled = cancelled;
            this.cancelReason = cancelReason;
            this.cancelReasonKey = cancelReasonKey;
        }

        public bool Cancelled { get { return cancelled; } }

        public string CancelReason { get { return cancelReason; } }

        public string CancelReasonKey { get { return cancelReasonKey; } }
    }

    /// <summary>
    /// Describes the work of one delete or rollback: rollback parameters choose the mode (null
    /// means delete), and a null ToInstance means the whole workflow instance rather than the
    /// instances after one activity.
    /// </summary>
    public sealed class WorkflowInstanceDeleteContext
    {
        readonly ActivityInstance toInstance;
        readonly WorkflowInstance workflowInstance;
        WorkflowInstanceRollbackParameters rollbackParameters;

        List<ActivityInstance> instancesToDelete;
        System.Collections.IDictionary state;

        internal WorkflowInstanceDeleteContext(ActivityInstance toInstance, WorkflowInstanceRollbackParameters rollbackParameters)
        {
            this.toInstance = toInstance;
            // toInstance is dereferenced here, so this constructor requires a non-null activity
            // instance.
            this.workflowInstance = toInstance.WorkflowInstance;
            this.rollbackParameters = rollbackParameters;
        }

        internal WorkflowInstanceDeleteContext(WorkflowInstance workflowInstance, WorkflowInstanceRollbackParameters rollbackParameters)
        {
            this.toInstance = null;
            this.workflowInstance = workflowInstance;
            this.rollbackParameters = rollbackParameters;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowInstanceDeleteContext"/> class.
        /// </summary>
        /// <param name="parentContext">The parent context.</param>
        /// <param name="workflowInstance">The workflowI instance.</param>
        /// <remarks>The instances in both the parentContext as well as the workflowInstance must originate from the same
        /// database. A normal use of this constructor is for a termination event definition which target different
        /// sub workflows.</remarks>
        public WorkflowInstanceDeleteContext(WorkflowInstanceDeleteContext parentContext, WorkflowInstance workflowInstance)
        {
            Guard.ArgumentNotNull("parentContext", parentContext);
            Guard.ArgumentNotNull("workflowInstance", workflowInstance);

            this.workflowInstance = workflowInstance;
            this.toInstance = null;
            // Inherits only the parent's rollback parameters, so the same mode and force setting
            // apply to another instance, always to the whole of it.
            this.rollbackParameters = parentContext.rollbackParameters;
        }

        public ActivityInstance ToInstance { get { return toInstance; } }

        public WorkflowInstance WorkflowInstance { get { return workflowInstance; } }

        public bool WithRollback { get { return rollbackParameters != null; } }

        public bool ForceRollback { get { return rollbackParameters != null && rollbackParameters.ForceRollback; } }

        public WorkflowInstanceRollbackParameters RollbackParameters { get { return rollbackParameters; } }

        /// <summary>
        /// Created on first access and filled by the verifier, newest instance first.
        /// </summary>
        internal IList<ActivityInstance> InstancesToDelete
        {
            get
            {
                if (instancesToDelete == null)
                    instancesToDelete = new List<ActivityInstance>();
                return instancesToDelete;
            }
        }

        internal System.Collections.IDictionary State
        {
            get
            {
                if (state == null)
                    state = new System.Collections.Specialized.HybridDictionary();
                return state;
            }
        }
    }

    public sealed class WorkflowInstanceDeleteVerifier
    {
        WorkflowInstanceDeleteVerifier()
        {
        }

        /// <summary>
        /// Permissions are checked first: a rollback needs CanRollback and a delete needs
        /// CanDelete, and a refusal returns a cancelled result that leaves the list empty.
        /// </summary>
        public static WorkflowInstanceDeleteResult Verify(WorkflowInstanceDeleteContext context)
        {
            Guard.ArgumentNotNull("context", context);

            if (context.WithRollback)
            {
                if (!context.WorkflowInstance.AuthorizationContext.CanRollback)
                    return new WorkflowInstanceDeleteResult(true, Rs.MsgWorkflowRollbackInsufficientPermissions, "MsgWorkflowRollbackInsufficientPermissions", false);
            }
            else if (!context.WorkflowInstance.AuthorizationContext.CanDelete)
                return new WorkflowInstanceDeleteResult(true, Rs.MsgWorkflowDeleteInsufficientPermissions, "MsgWorkflowDeleteInsufficientPermissions", false);

            // Candidates are all activity instances of the workflow instance, newest first by
            // descending Id.
            IList<ActivityInstance> allActivityInstances =
                context.WorkflowInstance.ActivityInstances.UnsafeGetItems().OrderByDescending(ai => ai.Id).ToList();

            // With a target, only instances created after it (higher Id) remain, and a branch-only
            // rollback keeps just the target's descendants.
            if (context.ToInstance != null)
            {
                long toInstanceId = context.ToInstance.Id;

                allActivityInstances = allActivityInstances.Where(ai => ai.Id > toInstanceId).ToList();
                if (context.WithRollback && context.RollbackParameters.BranchOnly)
                    allActivityInstances = FilterForBranchRollback(allActivityInstances, toInstanceId);
            }

            WorkflowInstanceDeleteResult result = null;

            foreach (ActivityInstance ai in allActivityInstances)
            {
                ActivityInstanceDeletingEventArgs e = new ActivityInstanceDeletingEventArgs(context, ai);
                // Each activity may veto through the event arguments before its instance is
                // queued.
                ai.Activity.OnInstanceDeletingInternal(e);

                if (e.Cancel)
                {
                    // A veto that cannot be forced, or any veto while ForceRollback is set, ends
                    // the scan with a result that does not offer forcing, and the vetoing instance
                    // is not queued. A forceable veto only records the first result and the scan
                    // goes on.
                    if (!e.SupportsForceRollback || context.ForceRollback)
                    {
                        result = new WorkflowInstanceDeleteResult(e.Cancel, e.CancelReason, e.CancelReasonKey, false);
                        break;
                    }
                    else
                    {
                        if (result == null)
                            result = new WorkflowInstanceDeleteResult(e.Cancel, e.CancelReason, e.CancelReasonKey, e.SupportsForceRollback);
                    }
                }

                // Duplicates are skipped, so the list holds each instance once.
                if (!context.InstancesToDelete.Contains(ai))
                    context.InstancesToDelete.Add(ai);
            }

            // With no veto the caller gets a default, non-cancelled result.
            return result ?? new WorkflowInstanceDeleteResult();
        }

        /// <summary>
        /// Walks from the oldest instance to the newest and keeps an instance when its source was
        /// kept, starting from the target. Example: target 10 with 11 (source 10), 12 (source 5)
        /// and 13 (source 11) keeps 11 and 13 and drops 12.
        /// </summary>
        static IList<ActivityInstance> FilterForBranchRollback(IList<ActivityInstance> allInstances, long toInstanceId)
        {
            IList<ActivityInstance> result = new List<ActivityInstance>();

            Dictionary<long, bool> instanceIdMap = new Dictionary<long, bool>();
            instanceIdMap.Add(toInstanceId, true);

            for (int i = allInstances.Count - 1; i >= 0; i--)
            {
                ActivityInstance ai = allInstances[i];
                bool include;
                // A missing source reads as id 0, which is in the map only when the target id is
                // 0, so instances without a source are dropped.
                instanceIdMap.TryGetValue(ai.SourceActivityInstanceId.GetValueOrDefault(), out include);
                if (include)
                    result.Insert(0, ai);
                // Dropped instances are recorded as false so that their own descendants are
                // dropped too.
                instanceIdMap.Add(ai.Id, include);
            }

            return result;
        }
    }

    /// <summary>
    /// Immutable result; the parameterless constructor means the delete was not cancelled and
    /// forcing is not offered.
    /// </summary>
    public sealed class WorkflowInstanceDeleteResult
    {
        readonly bool cancelled;
        readonly string cancelReason;
        readonly string cancelReasonKey;
        readonly bool supportsForceRollback;

        internal WorkflowInstanceDeleteResult()
            : this(false, null, null, false)
        {
        }

        internal WorkflowInstanceDeleteResult(bool cancelled, string cancelReason, string cancelReasonKey, bool supportsForceRollback)
        {
            this.cancelled = cancelled;
            this.cancelReason = cancelReason;
            this.cancelReasonKey = cancelReasonKey;
            this.supportsForceRollback = supportsForceRollback;
        }

        public bool Cancelled { get { return cancelled; } }

        public string CancelReason { get { return cancelReason; } }

        public string CancelReasonKey { get { return cancelReasonKey; } }

        public bool SupportsForceRollback { get { return supportsForceRollback; } }
    }

    /// <summary>
    /// Carries one activity instance's chance to veto a delete or rollback, with a reason, a reason
    /// key and whether forcing may override it.
    /// </summary>
    public sealed class ActivityInstanceDeletingEventArgs : System.ComponentModel.CancelEventArgs
    {
        readonly WorkflowInstanceDeleteContext context;
        readonly ActivityInstance activityInstance;
        string cancelReason;
        string cancelReasonKey;
        bool supportsForceRollback;

        internal ActivityInstanceDeletingEventArgs(WorkflowInstanceDeleteContext context, ActivityInstance activityInstance)
        {
            this.context = context;
            this.activityInstance = activityInstance;
        }

        public WorkflowInstanceDeleteContext Context { get { return context; } }

        public ActivityInstance ActivityInstance { get { return activityInstance; } }

        public string CancelReason
        {
            get { return cancelReason; }
            set { cancelReason = value; }
        }

        public string CancelReasonKey
        {
            get { return cancelReasonKey; }
            set { cancelReasonKey = value; }
        }

        public bool SupportsForceRollback
        {
            get { return supportsForceRollback; }
            // Once any handler sets this to true it stays true; assigning false has no effect.
            set { if (value) supportsForceRollback = value; }
        }
    }

    /// <summary>
    /// Wraps an enumerator over instance metadata and opens a WorkflowInstance from each entry.
    /// </summary>
    internal sealed class WorkflowInstanceEnumerator : IEnumerator<WorkflowInstance>
    {
        readonly IEnumerator<WorkflowInstanceMetadata> coll;
        readonly IWorkflowEngine engine;

        internal WorkflowInstanceEnumerator(IEnumerable<WorkflowInstanceMetadata> coll, IWorkflowEngine engine)
        {
            this.coll = coll.GetEnumerator();
            this.engine = engine;
        }

        #region IEnumerator Members

        bool System.Collections.IEnumerator.MoveNext()
        {
            return coll.MoveNext();
        }

        void System.Collections.IEnumerator.Reset()
        {
            coll.Reset();
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        #endregion

        #region IEnumerator<WorkflowInstance> Members

        public WorkflowInstance Current
        {
            // WorkflowInstance.Open is called on every read of Current; no instance is cached
            // here.
            get { return WorkflowInstance.Open(coll.Current, engine); }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            coll.Dispose();
        }

        #endregion
    }

    public sealed class WorkflowInstanceEventArgs : EventArgs
    {
        readonly WorkflowInstance workflowInstance;

        internal WorkflowInstanceEventArgs(WorkflowInstance workflowInstance)
        {
            Guard.ArgumentNotNull("workflowInstance", workflowInstance);

            this.workflowInstance = workflowInstance;
        }

        public WorkflowInstance WorkflowInstance { get { return this.workflowInstance; } }
    }

    /// <summary>
    /// Receives the run's change sets by reference and turns each into a read-only list on first
    /// access.
    /// </summary>
    public sealed class WorkflowInstanceExecutedEventArgs : EventArgs
    {
        readonly WorkflowInstance workflowInstance;
        HashSet<WorkflowVariable> modifiedVariables;
        HashSet<ActivityInstance> origCreatedActivityInstances;
        HashSet<ActivityInstance> origExecutedActivityInstances;
        HashSet<ActivityInstance> origDeletedActivityInstances;
        readonly bool intersect;
        IEnumerable<ActivityInstance> createdActivityInstances;
        IEnumerable<ActivityInstance> executedActivityInstances;
        IEnumerable<ActivityInstance> deletedActivityInstances;

        internal WorkflowInstanceExecutedEventArgs(WorkflowInstance workflowInstance, HashSet<WorkflowVariable> modifiedVariables,
            HashSet<ActivityInstance> createdActivityInstances, HashSet<ActivityInstance> executedActivityInstances, HashSet<ActivityInstance> deletedActivityInstances, bool intersect)
        {
            this.workflowInstance = workflowInstance;
            this.modifiedVariables = modifiedVariables;
            this.origCreatedActivityInstances = createdActivityInstances;
            this.origExecutedActivityInstances = executedActivityInstances;
            this.origDeletedActivityInstances = deletedActivityInstances;
            this.intersect = intersect;
        }

        public IEnumerable<ActivityInstance> CreatedActivityInstances
        {
            get
            {
                if (createdActivityInstances == null)
                {
                    // A null or empty set yields an empty read-only list, and the result is cached
                    // for later reads.
                    if (origCreatedActivityInstances == null || origCreatedActivityInstances.Count == 0)
                    {
                        createdActivityInstances = new List<ActivityInstance>().AsReadOnly();
                    }
                    else
                    {
                        // With intersect set, the set is narrowed in place to instances the
                        // workflow instance still has, which also changes the set passed to the
                        // constructor.
                        if (intersect)
                        {
                            origCreatedActivityInstances.IntersectWith(workflowInstance.ActivityInstances.GetItems());
                        }
                        createdActivityInstances = new List<ActivityInstance>(origCreatedActivityInstances).AsReadOnly();
                    }
                }
                return createdActivityInstances;
            }
        }

        public IEnumerable<ActivityInstance> ExecutedActivityInstances
        {
            get
            {
                if (executedActivityInstances == null)
                {
                    if (origExecutedActivityInstances == null || origExecutedActivityInstances.Count == 0)
                    {
                        executedActivityInstances = new List<ActivityInstance>().AsReadOnly();
                    }
                    else
                    {
                        // A single executed instance is tested through its permission access
                        // instead of by intersection, as the comment below explains; larger sets
                        // are intersected with the current items.
                        if (intersect)
                        {
                            // In most cases if there is a single executed activity instance, that means no instance is created.
                            // Typical example is that the activity is responsible for deleting the instance or rollback to
                            // another instance. In that case since the executed instance do not exist any more we perfrom
                            // a short cut of clearing the set rather than testing the instance for existense.
                            if (origExecutedActivityInstances.Count == 1)
                            {
                                if (origExecutedActivityInstances.First().GetPermissionAccess() == ActivityPermissionAccess.None)
                                    origExecutedActivityInstances.Clear();
                            }
                            else
                            {
                                origExecutedActivityInstances.IntersectWith(workflowInstance.ActivityInstances.GetItems());
                            }
                        }
                        executedActivityInstances = new List<ActivityInstance>(origExecutedActivityInstances).AsReadOnly();
                    }
                }
                return executedActivityInstances;
            }
        }

        public IEnumerable<ActivityInstance> DeletedActivityInstances
        {
            get
            {
                if (deletedActivityInstances == null)
                {
                    if (origDeletedActivityInstances == null || origDeletedActivityInstances.Count == 0)
                    {
                        deletedActivityInstances = new List<ActivityInstance>().AsReadOnly();
                    }
                    else
                    {
                        if (intersect)
                        {
                            origDeletedActivityInstances.IntersectWith(workflowInstance.ActivityInstances.GetItems());
                        }
                        deletedActivityInstances = new List<ActivityInstance>(origDeletedActivityInstances).AsReadOnly();
                    }
                }
                return deletedActivityInstances;
            }
        }

        /// <summary>
        /// Returns the set passed to the constructor, not a copy, and it can be null.
        /// </summary>
        public IEnumerable<WorkflowVariable> ModifiedVariables { get { return this.modifiedVariables; } }
    }

    /// <summary>
    /// Provides extension methods for <see cref="WorkflowInstance"/> and <see cref="ActivityInstance"/>.
    /// </summary>
    public static class WorkflowInstanceLoggingExtensions
    {
        /// <summary>
        /// Logs the action for the given workflow instance.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        /// <param name="action">The action.</param>
        /// <param name="performedById">The performed by id.</param>
        /// <param name="performedByOriginalId">The performed by original id.</param>
        /// <param name="date">The date.</param>
        /// <param name="args">The args.</param>
        public static void LogAction(this WorkflowInstance workflowInstance, string action,
            int performedById, int performedByOriginalId, DateTime date, params object[] args)
        {
            Guard.ArgumentNotNull("workflowInstance", workflowInstance);
            // Forwards to the instance's store; the activity overload below also passes the
            // activity instance id.
            workflowInstance.Store.LogAction(action, performedById, performedByOriginalId, date, args);
        }

        /// <summary>
        /// Logs the action for the given activity instance.
        /// </summary>
        /// <param name="activityInstance">The activity instance.</param>
        /// <param name="action">The action.</param>
        /// <param name="performedById">The performed by id.</param>
        /// <param name="performedByOriginalId">The performed by original id.</param>
        /// <param name="date">The date.</param>
        /// <param name="args">The args.</param>
        public static void LogAction(this ActivityInstance activityInstance, string action,
            int performedById, int performedByOriginalId, DateTime date, params object[] args)
        {
            Guard.ArgumentNotNull("activityInstance", activityInstance);
            activityInstance.WorkflowInstance.Store.LogAction(activityInstance.Id, action, performedById, performedByOriginalId, date, args);
        }
    }

    public sealed class WorkflowInstanceRedirectingEventArgs : System.ComponentModel.CancelEventArgs
    {
        Link link;

        internal WorkflowInstanceRedirectingEventArgs(Link link)
        {
            this.link = link;
        }

        public Link Link { get { return this.link; } }
    }

    /// <summary>
    /// Resolve is virtual so a subclass can change how an id is looked up; the internal
    /// ResolveInternal overloads turn a null result into a does-not-exist exception.
    /// </summary>
    public class WorkflowInstanceResolver
    {
        IWorkflowEngine engine;

        public WorkflowInstanceResolver(IWorkflowEngine engine)
        {
            Guard.ArgumentNotNull("engine", engine);

            this.engine = engine;
        }

        internal IWorkflowEngine Engine { get { return this.engine; } }

        internal WorkflowInstance ResolveInternal(long workflowInstanceId)
        {
            WorkflowInstance wi = Resolve(workflowInstanceId);

            if (wi == null)
            {
                throw ThrowUtil.WorkflowInstanceDoesNotExist(workflowInstanceId);
            }

            return wi;
        }

        internal WorkflowInstance ResolveInternal(WorkflowInstanceMetadata workflowInstanceMetadata)
        {
            // Only the metadata's Id is used; the instance is looked up again by id rather than
            // built from the metadata given.
            WorkflowInstance wi = Resolve(workflowInstanceMetadata.Id);

            if (wi == null)
            {
                throw ThrowUtil.WorkflowInstanceDoesNotExist(workflowInstanceMetadata.Id);
            }

            return wi;
        }

        /// <summary>
        /// Resolves the workflow instance with the specified ID.
        /// </summary>
        /// <param name="workflowInstanceId">The workflow instance ID.</param>
        /// <returns>The <see cref="WorkflowInstance"/> or <c>null</c> if no such workflow instance exists.</returns>
        protected virtual WorkflowInstance Resolve(long workflowInstanceId)
        {
            WorkflowInstanceMetadata wi = engine.GetServiceWithCheck<IWorkflowExecutionInternalService>().GetWorkflowInstance(workflowInstanceId);

            // A missing record gives null; otherwise OpenDirect builds a new object straight from
            // the metadata.
            return wi == null ? null : WorkflowInstance.OpenDirect(wi, engine);
        }
    }

    public sealed class WorkflowInstanceRollbackResult
    {
        bool cancelled;
        string cancelReason;
        string cancelReasonKey;
        bool supportsForceRollback;

        internal WorkflowInstanceRollbackResult()
        {
        }

        internal WorkflowInstanceRollbackResult(bool cancelled, string cancelReason, string cancelReasonKey, bool supportsForceRollback)
        {
            this.cancelled = cancelled;
            this.cancelReason = cancelReason;
            this.cancelReasonKey = cancelReasonKey;
            this.supportsForceRollback = supportsForceRollback;
        }

        public bool Cancelled { get { return cancelled; } }

        public string CancelReason { get { return cancelReason; } }

        public string CancelReasonKey { get { return cancelReasonKey; } }

        public bool SupportsForceRollback { get { return supportsForceRollback; } }
    }

    /// <summary>
    /// ActivityInstanceId names the rollback target, BranchOnly limits the verifier to the target's
    /// descendants, and ForceRollback is exposed through the delete context.
    /// </summary>
    public sealed class WorkflowInstanceRollbackParameters
    {
        public WorkflowInstanceRollbackParameters()
        {
        }

        public long ActivityInstanceId { get; set; }

        public bool ForceRollback { get; set; }

        public bool BranchOnly { get; set; }
    }


    /// <summary>
    /// Represents the selection arguments which are supplied to workflow instances query.
    /// </summary>
    public sealed class WorkflowInstanceSelectArguments
    {
        List<WorkflowInstanceStatus> statusFilter;

        /// <summary>
        /// Gets or sets a value indicating whether to query only redirected workflow instances.
        /// </summary>
        /// <value><c>true</c> if only redirected workflow instances should be queried; otherwise, <c>false</c>.</value>
        [Obsolete]
        public bool ForRedirectOnly { get; set; }

        /// <summary>
        /// Gets or sets the number of client services.
        /// </summary>
        /// <value><see cref="int"/> indicating the amount of client services.</value>
        [Obsolete]
        public int NumberOfServices { get; set; }

        /// <summary>
        /// Gets or sets the mod value.
        /// </summary>
        /// <value>The mod value.</value>
        [Obsolete]
        public int ModValue { get; set; }

        /// <summary>
        /// Gets the workflow instance statuses to filter the query by.
        /// </summary>
        public List<WorkflowInstanceStatus> StatusFilter
        {
            // Created on demand, so an unset filter is an empty list rather than null.
            get
            {
                if (statusFilter == null)
                    statusFilter = new List<WorkflowInstanceStatus>();

                return statusFilter;
            }
        }

        public int MaximumRows { get; set; }

        public int StartRowIndex { get; set; }

        /// <summary>
        /// Gets or sets the start row id.
        /// </summary>
        /// <value>The start row id.</value>
        public int StartRowId { get; set; }

        public string SortExpression { get; set; }

        public Guid WorkflowId { get; set; }
    }

    /// <summary>
    /// Every GetEnumerator call returns the single enumerator this object was built with, not a new
    /// one.
    /// </summary>
    internal sealed class WorkflowInstanceSelectResult : IEnumerable<WorkflowInstance>
    {
        readonly WorkflowInstanceEnumerator e;

        internal WorkflowInstanceSelectResult (WorkflowInstanceEnumerator e)
        {
            this.e = e;
        }

        #region IEnumerable<WorkflowInstance> Members

        public IEnumerator<WorkflowInstance> GetEnumerator()
        {
            return e;
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return e;
        }

        #endregion
    }

    /// <summary>
    /// Persistence back end for a single workflow instance, holding its workflow definition and
    /// metadata and carrying out saves, locks, action logging and activity-instance changes.
    /// </summary>
    public abstract class WorkflowInstanceStore
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowInstanceStore"/> class.
        /// </summary>
        internal WorkflowInstanceStore()
        {
        }

        internal abstract WorkflowExecutionPersistenceMode MetadataPersistenceMode { get; }
        internal abstract WorkflowExecutionPersistenceMode DataPersistenceMode { get; }
        /// <summary>
        /// Unless overridden, messages are persisted in the same mode as the instance data.
        /// </summary>
        internal virtual WorkflowExecutionPersistenceMode MessagePersistenceMode { get { return this.DataPersistenceMode; } }
        internal abstract Workflow Workflow { get; }
        internal abstract WorkflowInstanceMetadata WorkflowInstanceMetadata { get; }

        /// <summary>
        /// All four capability flags default to true; WorkflowInstance checks them before delete,
        /// rollback, abort and message work.
        /// </summary>
        internal virtual bool SupportsDelete { get { return true; } }
        internal virtual bool SupportsRollback { get { return true; } }
        internal virtual bool SupportsAbort { get { return true; } }
        internal virtual bool SupportsMessages { get { return true; } }

        public abstract IDbTableDataSourceExecutor GetExecutor(DbDataSourceDefinition dataSource);


        internal abstract bool AcquireLock(TimeSpan lockDuration);
        internal abstract void Save();
        internal abstract void Abort();
        internal abstract void Delete();
        internal abstract void Rollback();
        internal abstract IDictionary<string, object> GetVariables(ICollection<string> keys);
        internal abstract void SaveVariables(IDictionary<WorkflowVariable, object> variables);
        internal abstract IEnumerable<ActivityInstanceMetadata> GetActivityInstances();
        internal abstract void AddActivityInstance(ActivityInstanceMetadata metadata);
        internal abstract void CloseActivityInstance(IEnumerable<ActivityInstanceMetadata> instances);
        internal abstract void UpdateActivityInstance(ActivityInstanceMetadata metadata, bool forcePersistence);
        internal abstract void UpdateActivityInstanceState(ActivityInstanceMetadata metadata);
        internal abstract void RollbackActivityInstance(ActivityInstanceMetadata metadata);
        internal abstract void DeleteActivityInstance(long activityInstanceId);
        internal abstract void LogAction(string actionKey, int performedById, 
            int performedByOriginalId, DateTime date, params object[] args);
        internal abstract void LogAction(long activityInstanceId, string actionKey, 
            int performedById, int performedByOriginalId, DateTime date, params object[] args);
    }

    /// <summary>
    /// Loads instance metadata by id or by query and creates or opens the store behind each
    /// workflow instance.
    /// </summary>
    internal abstract class WorkflowInstanceStoreManager
    {
        protected WorkflowInstanceStoreManager()
        {
        }

        internal abstract WorkflowInstanceMetadata GetWorkflowInstance(long workflowInstanceId);

        internal abstract void GetActivityInstance(long activityInstanceId, out ActivityInstanceMetadata activityInstanceMetadata, out WorkflowInstanceMetadata workflowMetadata);

        internal abstract IEnumerable<WorkflowInstanceMetadata> QueryWorkflowInstances(WorkflowInstanceSelectArguments selectArguments, int userId);

        internal abstract void QueryActivityInstances(ActivityInstanceSelectArguments selectArguments,
            out IEnumerable<ActivityInstanceMetadata> activityInstancesMetadata, out IEnumerable<WorkflowInstanceMetadata> workflowInstancesMetadata);

        internal abstract WorkflowInstanceStore CreateStore(Workflow workflow, WorkflowInstanceMetadata metadata);

        internal abstract WorkflowInstanceStore OpenStore(Workflow workflow, WorkflowInstanceMetadata metadata);
    }
}
