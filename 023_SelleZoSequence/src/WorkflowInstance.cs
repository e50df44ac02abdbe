/*
 * Runs one instance of a workflow definition on top of a WorkflowInstanceStore, whose metadata
 * object most properties read and write directly, while related objects (users, source and master
 * instances, statistics, variables) are loaded lazily through engine services. Internal entry
 * points lock SyncRoot, reject completed, aborted or deleted instances, and open a
 * WorkflowExecutionContext. Inside it, Execute drives chains of step objects, state machines that
 * execute or redirect activity instances, through a loop. The run's created, executed and deleted
 * activity instances and modified variables are gathered into per-run sets. A finally block then
 * stamps the metadata, saves the store and raises events. Delete, rollback and abort always run in
 * a transaction and restore the previous status when they fail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Transactions;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents a workflow instance object which is a runing instance of the workflow definition logic created from the <see cref="SelleZo.Sequence.Workflow" /> object.
    /// </summary>
    public class WorkflowInstance
    {
        #region Private variabled and fields

        private readonly WorkflowInstanceMetadata metadata;
        private readonly IWorkflowExecutionInternalService executionInternalService;
        /// <summary>
        /// Authorization contexts keyed by user id, filled by
        /// GetWorkflowAuthorizationContextInternal and kept for the lifetime of this object; this
        /// class never removes entries.
        /// </summary>
        private Dictionary<int, WorkflowAuthorizationContext> permissionsCache;
        /// <summary>
        /// The context of the most recent execute, abort or delete run; ExecutionState reads its
        /// Items, and each run replaces it without clearing it afterwards.
        /// </summary>
        private WorkflowExecutionContext executionContext;

        /// <summary>
        /// Per-run change sets, recreated at the start of each execution or activity rollback and
        /// passed to the Executed event; they stay null until the first such run.
        /// </summary>
        private HashSet<WorkflowVariable> modifiedVariables;
        private HashSet<ActivityInstance> createdActivityInstances;
        private HashSet<ActivityInstance> executedActivityInstances;
        private HashSet<ActivityInstance> deletedActivityInstances;

        /// <summary>
        /// Maximum number of activity executions in one run, read from configuration; the counter
        /// below is reset by SetExecuting and checked in OnActivityExecuting.
        /// </summary>
        private int instanceExecutionLimit;
        private int instanceExecutionCounter;

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so within this code only Start and OpenDirect construct instances; the store
        /// supplies both the workflow definition and the metadata object shared with it.
        /// </summary>
        private WorkflowInstance(WorkflowInstanceStore store, IWorkflowEngine engine, IWorkflowExecutionInternalService executionInternalService)
        {
            Guard.ArgumentNotNull("store", store);
            Guard.ArgumentNotNull("engine", engine);

            this.store = store;
            this.engine = engine;
            this.executionInternalService = executionInternalService;

            this.workflow = store.Workflow;
            this.metadata = store.WorkflowInstanceMetadata;

            this.permissionsCache = new Dictionary<int, WorkflowAuthorizationContext>();

            // The limit is read once per object, so a configuration change affects only instances
            // built afterwards.
            var executionSettings = ConfigUtil.GetWorkflowExecution();
            this.instanceExecutionLimit = executionSettings.InstanceExecutionLimit;
            this.instanceExecutionCounter = 0;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the workflow instance identifier.
        /// </summary>
        /// <value>
        /// The workflow instance identifier.
        /// </value>
        public long Id
        {
            get { return this.metadata.Id; }
        }

        /// <summary>
        /// Gets the current workflow instance workflow identifier.
        /// </summary>
        /// <value>
        /// The current workflow instance workflow identifier.
        /// </value>
        /// <seealso cref="SelleZo.Sequence.Workflow.Id"/>
        public Guid WorkflowId
        {
            get { return this.workflow.Id; }
        }

        /// <summary>
        /// Gets the current workflow instance workflow.
        /// </summary>
        /// <value>
        /// The current workflow instance workflow.
        /// </value>
        public Workflow Workflow
        {
            get { return this.workflow; }
        }

        /// <summary>
        /// Gets the workflow instance execution status.
        /// </summary>
        /// <value>
        /// The workflow instance execution status.
        /// </value>
        public WorkflowInstanceStatus Status
        {
            get { return this.metadata.Status; }
        }

        /// <summary>
        /// Gets the workflow instance activity instances.
        /// </summary>
        /// <value>
        /// The workflow instance activity instances.
        /// </value>
        public ActivityInstanceCollection ActivityInstances
        {
            get
            {
                // Built on first access; abort and delete set the field back to null so the
                // collection is rebuilt from the store on the next access.
                if (this.activityInstances == null)
                {
                    this.activityInstances = new ActivityInstanceCollection(this);
                }

                return this.activityInstances;
            }
        }

        /// <summary>
        /// Gets the derived workflow instance identifier, if any.
        /// </summary>
        /// <value>
        /// The source workflow instance identifier.
        /// </value>
        public long? SourceWorkflowInstanceId
        {
            get { return this.metadata.SourceWorkflowInstanceId.HasValue ? this.metadata.SourceWorkflowInstanceId.Value : (long?)null; }
        }

        /// <summary>
        /// Gets the source workflow instance object, if any.
        /// </summary>
        /// <value>
        /// The source workflow instance object.
        /// </value>
        public WorkflowInstance SourceWorkflowInstance
        {
            get
            {
                // Prefers the owner of the source activity instance, which needs no extra lookup,
                // and otherwise loads by SourceWorkflowInstanceId; a null result is not cached, so
                // it is looked up again on every read.
                if (this.sourceWorkflowInstance == null)
                {
                    if (this.SourceActivityInstance != null)
                    {
                        this.sourceWorkflowInstance = this.SourceActivityInstance.WorkflowInstance;
                    }
                    else if (this.SourceWorkflowInstanceId.HasValue)
                    {
                        var workflowExecutionService = this.engine.GetServiceWithCheck<IWorkflowExecutionService>();
                        this.sourceWorkflowInstance = workflowExecutionService.GetWorkflowInstance(this.SourceWorkflowInstanceId.Value);
                    }
                }

                return this.sourceWorkflowInstance;
            }
        }

        /// <summary>
        /// Gets the derived activity instance identifier, if any.
        /// </summary>
        /// <value>
        /// The source activity instance identifier.
        /// </value>
        public long? SourceActivityInstanceId
        {
            get { return this.metadata.SourceActivityInstanceId.HasValue ? this.metadata.SourceActivityInstanceId.Value : (long?)null; }
        }

        /// <summary>
        /// Gets the source activity instance object, if any.
        /// </summary>
        /// <value>
        /// The source activity instance object.
        /// </value>
        public ActivityInstance SourceActivityInstance
        {
            get
            {
                // The cache is consulted only while metadata names a source activity; Start and
                // Open(ActivityInstance, long) preset it so the object passed in is reused.
                if (this.SourceActivityInstanceId.HasValue)
                {
                    if (this.sourceActivityInstance == null)
                    {
                        var service = this.Engine.GetServiceWithCheck<IWorkflowExecutionService>();
                        this.sourceActivityInstance = service.GetActivityInstance(this.SourceActivityInstanceId.Value);
                    }

                    return this.sourceActivityInstance;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the identifier of the associated master workflow instance, or the current executing workflow instance, if there is no associated master workflow instance.
        /// </summary>
        /// <value>
        /// The master workflow instance identifier.
        /// </value>
        public long MasterWorkflowInstanceId
        {
            // A top-level instance has no master id stored and reports its own Id, which is how
            // MasterWorkflowInstance recognizes that it should return this object.
            get { return this.metadata.MasterWorkflowInstanceId.GetValueOrDefault(this.Id); }
        }

        /// <summary>
        /// Gets the associated master workflow instance object, or the current executing workflow instance, if there is no associated master workflow instance.
        /// </summary>
        /// <value>
        /// The master workflow instance object.
        /// </value>
        public WorkflowInstance MasterWorkflowInstance
        {
            get
            {
                if (this.MasterWorkflowInstanceId == this.Id)
                {
                    return this;
                }
                else
                {
                    if (this.masterWorkflowInstance == null)
                    {
                        var workflowExecutionService = this.Engine.GetServiceWithCheck<IWorkflowExecutionService>();
                        this.masterWorkflowInstance = workflowExecutionService.GetWorkflowInstance(this.MasterWorkflowInstanceId);
                    }

                    return this.masterWorkflowInstance;
                }
            }
        }

        /// <summary>
        /// Gets the date and time when the workflow instance was created on the source machine.
        /// </summary>
        /// <value>
        /// The date and time when the workflow instance was created on the source machine.
        /// </value>
        public DateTime CreatedAt
        {
            get { return this.metadata.CreatedAt; }
        }

        /// <summary>
        /// Gets the identifier of the workflow instance owner.
        /// </summary>
        /// <value>
        /// The identifier of the workflow instance owner.
        /// </value>
        public int OwnedById
        {
            get { return this.metadata.OwnedById; }
        }

        /// <summary>
        /// Gets the identifier of workflow instance creator.
        /// </summary>
        /// <value>
        /// The identifier of workflow instance creator.
        /// </value>
        public int CreatedById
        {
            get { return this.metadata.CreatedById; }
        }

        /// <summary>
        /// Gets the workflow instance owner object.
        /// </summary>
        /// <value>
        /// The workflow instance owner object.
        /// </value>
        public IUserInfo OwnedBy
        {
            get
            {
                // Loaded through the user service on first read and cached once non-null; the same
                // pattern is used for the creator and updater properties below.
                if (this.ownedBy == null)
                {
                    this.ownedBy = this.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(this.OwnedById);
                }

                return this.ownedBy;
            }
        }

        /// <summary>
        /// Gets the workflow instance creator object.
        /// </summary>
        /// <value>
        /// The workflow instance creator object.
        /// </value>
        public IUserInfo CreatedBy
        {
            get
            {
                if (this.createdBy == null)
                {
                    this.createdBy = this.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(this.CreatedById);
                }

                return this.createdBy;
            }
        }

        /// <summary>
        /// Gets the date and time when the workflow instance was last updated on the source machine.
        /// </summary>
        /// <value>
        /// The date and time when the workflow instance was last updated on the source machine.
        /// </value>
        public DateTime? UpdatedAt
        {
            get { return this.metadata.UpdatedAt; }
        }

        /// <summary>
        /// Gets the identifier of the user that last updated the workflow instance.
        /// </summary>
        /// <value>
        /// The identifier of the user that last updated the workflow instance.
        /// </value>
        public int? UpdatedById
        {
            get { return this.metadata.UpdatedById; }
        }

        /// <summary>
        /// Gets the the user that last updated the workflow instance.
        /// </summary>
        /// <value>
        /// The user that last updated the workflow instance.
        /// </value>
        public IUserInfo UpdatedBy
        {
            get
            {
                if (this.updatedBy == null)
                {
                    // An instance nobody has updated yet has no id, so no lookup is made and the
                    // property stays null.
                    if (this.UpdatedById.HasValue)
                    {
                        this.updatedBy = this.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(this.UpdatedById.Value);
                    }
                }

                return this.updatedBy;
            }
        }

        /// <summary>
        /// Gets the date and time when the workflow instance was last redirected.
        /// </summary>
        /// <value>
        /// The date and time when the workflow instance was last redirected.
        /// </value>
        public DateTime RedirectedAt
        {
            get { return this.metadata.RedirectedAt; }
        }

        /// <summary>
        /// Gets the date and time when the workflow instance was completed.
        /// </summary>
        /// <value>
        /// The date and time when the workflow instance was completed.
        /// </value>
        public DateTime? CompletedAt
        {
            get { return this.metadata.CompletedAt; }
        }

        /// <summary>
        /// Gets the identifier of the instance from which this instance was duplicated. 
        /// </summary>
        /// <value>
        /// The identifier of the instance from which this instance was duplicated 
        /// </value>
        public long? DuplicatedFromWorkflowInstanceId
        {
            // Non-null only when metadata names a source workflow instance but no source activity
            // instance, which is the shape Start produces when it is given a source workflow
            // instance without a source activity.
            get { return (this.SourceWorkflowInstanceId != null && this.SourceActivityInstanceId == null) ? this.SourceWorkflowInstanceId : null; }
        }

        /// <summary>
        /// Gets the workflow instance display field.
        /// </summary>
        /// <value>
        /// The workflow instance display field.
        /// </value>
        public string DisplayField
        {
            get { return this.metadata.DisplayField; }
        }

        /// <summary>
        /// Gets the hosting <see cref="IWorkflowEngine" /> instance of this workflow instance.
        /// </summary>
        /// <remarks>
        /// This workflow engine instance should be used in all method call to the workflow object instance.
        /// </remarks>
        /// <value>
        /// The workflow engine instance.
        /// </value>
        public IWorkflowEngine Engine
        {
            get { return this.engine; }
        }

        /// <summary>
        /// Gets the hosting <see cref="WorkflowInstanceStore" /> instance of this workflow instance.
        /// </summary>
        /// <value>
        /// The workflow instance store instance.
        /// </value>
        public WorkflowInstanceStore Store
        {
            get { return store; }
        }

        private IWorkflowEngine engine;
        private readonly WorkflowInstanceStore store;

        /// <summary>
        /// Gets the dictionary of workflow instance variables.
        /// </summary>
        /// <value>
        /// The dictionary of workflow instance variables.
        /// </value>
        public IDictionary<string, object> Variables
        {
            get
            {
                // The dictionary is created on first access; Execute saves variables only when
                // this field was created, so runs that never touched Variables skip that save.
                this.EnsureWorkflowVariables();
                return this.variables;
            }
        }

        /// <summary>
        /// Gets the dictionary of workflow instance statistics.
        /// </summary>
        /// <value>
        /// The dictionary of workflow instance statistics.
        /// </value>
        public IDictionary<string, double> Statistics
        {
            get
            {
                // Fetched once from the statistics service for the workflow definition and then
                // served from the field on every later read.
                this.EnsureWorkflowStatistics();
                return this.statistics;
            }
        }

        private IDictionary<string, double> statistics;

        /// <summary>
        /// Gets the identifier of workflow instance creator.
        /// </summary>
        /// <value>
        /// The identifier of workflow instance creator.
        /// </value>
        public int CreatedByOriginalId
        {
            get { return this.metadata.CreatedByOriginalId; }
        }

        /// <summary>
        /// Gets the workflow instance creator object.
        /// </summary>
        /// <value>
        /// The workflow instance creator object.
        /// </value>
        public IUserInfo CreatedByOriginal
        {
            get
            {
                if (this.createdByOriginal == null)
                {
                    this.createdByOriginal = this.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(this.CreatedByOriginalId);
                }

                return this.createdByOriginal;
            }
        }

        /// <summary>
        /// Gets the identifier of the user that last updated the workflow instance.
        /// </summary>
        /// <value>
        /// The identifier of the user that last updated the workflow instance.
        /// </value>
        public int? UpdatedByOriginalId
        {
            get { return this.metadata.UpdatedByOriginalId; }
        }

        /// <summary>
        /// Gets the the user that last updated the workflow instance.
        /// </summary>
        /// <value>
        /// The user that last updated the workflow instance.
        /// </value>
        public IUserInfo UpdatedByOriginal
        {
            get
            {
                if (this.updatedByOriginal == null)
                {
                    if (this.UpdatedByOriginalId.HasValue)
                    {
                        this.updatedByOriginal = this.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(this.UpdatedByOriginalId.Value);
                    }
                }

                return this.updatedByOriginal;
            }
        }

        /// <summary>
        /// Gets the workflow instance stage.
        /// </summary>
        /// <value>
        /// The workflow instance stage.
        /// </value>
        public string Stage
        {
            get
            {
                return this.metadata.Stage;
            }
        }

        /// <summary>
        /// Gets the workflow instance stage item.
        /// </summary>
        /// <value>
        /// The workflow instance stage item.
        /// </value>
        public WorkflowStageItem StageItem
        {
            get
            {
                // Returns null unless the instance has a stage name, the workflow defines a stage
                // set name, and that set is found through the engine; resolving the name inside
                // the set is left to its Items indexer.
                string stageName = this.Stage;

                if (!string.IsNullOrEmpty(stageName))
                {
                    string stageSetName = this.workflow.Stages.StageSetName;

                    if (!string.IsNullOrEmpty(stageSetName))
                    {
                        var stageItemSet = WorkflowStageItemSet.GetStageItemSet(stageSetName, this.engine);

                        if (stageItemSet != null)
                        {
                            return stageItemSet.Items[stageName];
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the workflow instance authorization context for the current user.
        /// </summary>
        /// <value>
        /// The workflow instance authorization context for the current user.
        /// </value>
        public WorkflowAuthorizationContext AuthorizationContext
        {
            get
            {
                // Evaluated for whoever is the current user at the time of the call, through the
                // per-user cache, so repeated reads for the same user reuse one context object.
                return this.GetWorkflowAuthorizationContextInternal(this.engine.GetCurrentUserWithCheck().UserId);
            }
        }

        /// <summary>
        /// Gets the workflow instance state that could be used to share state between activity and event handlers.
        /// </summary>
        /// <value>
        /// The workflow instance state.
        /// </value>
        /// <seealso cref="ActivityExecutionContext.ExecutionState"/>
        public IDictionary ExecutionState
        {
            get
            {
                // Null until a run has set an execution context; after a run it still returns the
                // items of the last context, because the field is not cleared.
                return this.executionContext == null ? null : this.executionContext.Items;
            }
        }

        internal WorkflowRedirectMode RedirectMode
        {
            get { return this.executionInternalService.RedirectMode; }
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// Gets the synronization object for the current workflow instance.
        /// </summary>
        /// <value>
        /// The synronization object for the current workflow instance.
        /// </value>
        internal object SyncRoot
        {
            get
            {
                // CompareExchange stores the new object only if the field is still null, so
                // threads racing on first use all end up locking the same object.
                if (this.syncRoot == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref this.syncRoot, new object(), null);
                }

                return this.syncRoot;
            }
        }

        internal bool IsExecuting
        {
            get { return this.isExecuting; }
        }

        internal DateTime NextRedirect
        {
            // A time requested during the current run takes precedence over the persisted value
            // until Execute writes it to metadata.
            get { return this.nextRedirect.HasValue ? this.nextRedirect.Value : this.metadata.NextRedirect; }
            set
            {
                // Keeps the earliest requested time within a run: with 10:00 pending, setting
                // 09:30 replaces it, while setting 11:00 is ignored.
                if (this.nextRedirect.HasValue)
                {
                    if (this.nextRedirect.Value > value)
                    {
                        this.nextRedirect = value;
                    }
                }
                else
                {
                    this.nextRedirect = value;
                }
            }
        }

        internal string DiagnosticsTraceId
        {
            get
            {
                // An unsaved instance (Id -1) has no stable number, so the id is built from the
                // first eight and last eight hex digits of the workflow Guid plus a local
                // timestamp; a saved instance with Id 42 yields "wfe42". The value is cached, so
                // it stays the same even if the instance is later saved.
                if (this.diagnosticsTraceId == null)
                {
                    long id = Id;

                    if (id == -1L)
                    {
                        var guid = this.WorkflowId.ToString("N");
                        this.diagnosticsTraceId = guid.Substring(0, 8) + "_" + guid.Substring(24) + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff");
                    }
                    else
                    {
                        this.diagnosticsTraceId = "wfe" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }

                return this.diagnosticsTraceId;
            }
        }

        private object syncRoot;
        private bool isExecuting;
        private Workflow workflow;
        private ActivityInstanceCollection activityInstances;
        private WorkflowInstance sourceWorkflowInstance;
        private ActivityInstance sourceActivityInstance;
        private WorkflowInstance masterWorkflowInstance;
        private WorkflowVariableDictionary variables;
        private IUserInfo ownedBy;
        private IUserInfo createdBy;
        private IUserInfo updatedBy;
        private IUserInfo createdByOriginal;
        private IUserInfo updatedByOriginal;
        private DateTime? nextRedirect;
        private string diagnosticsTraceId;

        #endregion

        #region Public events

        /// <summary>
        /// Occurs when the workflow execution of the workflow instance begins.
        /// </summary>
        public event EventHandler Executing;


        /// <summary>
        /// Occurs when the workflow execution of the workflow instance completes.
        /// </summary>
        public event EventHandler<WorkflowInstanceExecutedEventArgs> Executed;

        /// <summary>
        /// Occurs before redirecting the workflow instance to another activity instance.
        /// </summary>
        public event EventHandler<WorkflowInstanceRedirectingEventArgs> Redirecting;

        /// <summary>
        /// Occurs after redirecting succesfully the workflow instance to another activity instance.
        /// </summary>
        public event EventHandler Redirected;


        /// <summary>
        /// Occurs when the workflow execution of the workflow instance is in the process of completing and completing-logic can be handle.
        /// </summary>
        public event EventHandler Completing;

        /// <summary>
        /// Occurs when the workflow execution of the workflow instance has completed and completing-logic can be handle.
        /// </summary>
        public event EventHandler Completed;

        #endregion

        #region Public methods

        /// <summary>
        /// Executes a specific activity instance of the current workflow instance.
        /// </summary>
        /// <param name="ctx">The activity execution context.</param>
        /// <param name="doRedirect">Indicate to redirect to another activity instance.</param>
        public void ExecuteActivity(ActivityExecutionContext ctx, bool doRedirect)
        {
            // Like the other public operations here, this only forwards to the engine's
            // IWorkflowExecutionService, which decides how the request is carried out.
            this.Engine.GetServiceWithCheck<IWorkflowExecutionService>().ExecuteActivity(ctx, doRedirect);
        }

        /// <summary>
        /// Redirect to the next activity instances in the workflow instance logic flow.
        /// </summary>
        public void Redirect()
        {
            this.Engine.GetServiceWithCheck<IWorkflowExecutionService>().RedirectWorkflowInstance(this);
        }

        /// <summary>
        /// Deletes the current workflow instance and all of its associated data.
        /// </summary>
        /// <returns>
        /// A result object which indicates whether the delete operation was completed succesfully or failed with or without reason.
        /// </returns>
        public WorkflowInstanceDeleteResult Delete()
        {
            return this.Engine.GetServiceWithCheck<IWorkflowExecutionService>().DeleteWorkflowInstance(this);
        }

        /// <summary>
        /// Abort the workflow execution of the current instance and mark it with Aborted status.
        /// </summary>
        /// <returns>A result object which indicates whether the abort operation was completed succesfully.</returns>
        public WorkflowInstanceAbortResult Abort()
        {
            return this.Engine.GetServiceWithCheck<IWorkflowExecutionService>().AbortWorkflowInstance(this);
        }

        /// <summary>
        /// Rollback to the last executed activity instance and mark as Redirected. 
        /// </summary>
        /// <returns>A result object which indicates whether the rollback operation was completed successfully or failed with or without reason.</returns>
        public WorkflowInstanceRollbackResult Rollback()
        {
            return this.Engine.GetServiceWithCheck<IWorkflowExecutionService>().RollbackWorkflowInstance(this);
        }

        /// <summary>
        /// Rollback to the last executed activity instance and mark as Redirected. 
        /// </summary>
        /// <param name="parameters">The rollback parameters, who allow to rollback with a forced mode.</param>
        /// <returns>A result object which indicates whether the rollback operation was completed successfully or failed with or without reason.</returns>
        public WorkflowInstanceRollbackResult Rollback(WorkflowInstanceRollbackParameters parameters)
        {
            return this.Engine.GetServiceWithCheck<IWorkflowExecutionService>().RollbackWorkflowInstance(this, parameters);
        }

        public WorkflowInstanceRollbackResult RollbackToActivityInstance(WorkflowInstanceRollbackParameters parameters)
        {
            return this.Engine.GetServiceWithCheck<IWorkflowExecutionService>().RollbackToActivityInstance(this, parameters);
        }

        public WorkflowInstanceRollbackResult RollbackToActivityInstance(long activityInstanceId)
        {
            return this.Engine.GetServiceWithCheck<IWorkflowExecutionService>().RollbackToActivityInstance(this, activityInstanceId);
        }

        /// <summary>
        /// Gets the activity instance with the specified identifier.
        /// </summary>
        /// <param name="activityInstanceId">The activity instance identifier to retrieve.</param>
        /// <returns>The activity instance with the specified identifier.</returns>
        public ActivityInstance GetActivityInstance(long activityInstanceId)
        {
            return this.ActivityInstances.GetItem(activityInstanceId);
        }

        /// <summary>
        /// Converts the workflow instance value to its equivalent string representation.
        /// </summary>
        /// <returns>The workflow instance value to its equivalent string representation.</returns>
        public override string ToString()
        {
            return this.workflow.Name + " (" + this.Id + ")";
        }

        /// <summary>
        /// Gets the current user <see cref="ActivityPermissionAccess">permission access</see> for the workflow instance.
        /// </summary>
        /// <returns>
        /// The current user <see cref="ActivityPermissionAccess">permission access</see> object for the workflow instance.
        /// </returns>
        /// <seealso cref="SelleZo.Sequence.Security.WorkflowPermission"/>
        public ActivityPermissionAccess GetPermissionAccess()
        {
            // Builds a fresh authorization context on every call instead of using the per-user
            // cache that AuthorizationContext uses.
            return WorkflowAuthorizationContext.Create(this).PermissionAccess;
        }

        /// <summary>
        /// Gets the specified user <see cref="ActivityPermissionAccess">permission access</see> for the workflow instance.
        /// </summary>
        /// <param name="userId">The user <see cref="IUserInfo.UserId">identifier</see> to get permission access for.</param>
        /// <returns>
        /// The specified user <see cref="ActivityPermissionAccess">permission access</see> object for the workflow instance.
        /// </returns>
        /// <seealso cref="SelleZo.Sequence.Security.WorkflowPermission"/>
        public ActivityPermissionAccess GetPermissionAccess(int userId)
        {
            return WorkflowAuthorizationContext.Create(this, userId).PermissionAccess;
        }

        #endregion

        #region Internal Static methods

        internal static void Redirect(long workflowInstanceId, IWorkflowEngine engine)
        {
            // Loads the instance through the synchronization context and then calls the public
            // Redirect, so the request takes the same service route as an external caller.
            Open(workflowInstanceId, engine).Redirect();
        }

        internal static WorkflowInstance Start(Workflow workflow, WorkflowStartParameters startParameters, IWorkflowEngine engine)
        {
            Guard.ArgumentNotNull("workflow", workflow);
            Guard.ArgumentNotNull("engine", engine);

            // startParameters must not be null: only workflow and engine are guarded, and its
            // members are read straight away.
            WorkflowInstance sourceWorkflowInstance = startParameters.SourceWorkflowInstance;
            ActivityInstance sourceActivityInstance = startParameters.SourceActivityInstance;
            Dictionary<string, object> namedVariableValues = startParameters.NamedVariableValues;
            WorkflowInstance masterWorkflowInstance = startParameters.MasterWorkflowInstance;

            bool hasSourceActivityInstance = sourceActivityInstance != null;

            int userId;
            int originalUserId;

            var currentUser = engine.GetCurrentUserWithCheck();

            // When an activity starts this instance as a sub-workflow, the creator comes from
            // ResolveSubWorkflowInstanceCreator; otherwise the current user and original user
            // become the creator.
            if (hasSourceActivityInstance)
            {
                ResolveSubWorkflowInstanceCreator(sourceActivityInstance, currentUser, out userId, out originalUserId);
            }
            else
            {
                userId = currentUser.UserId;
                originalUserId = currentUser.OriginalUserId;
            }

            // The start permission is checked for the resolved creator, which for a sub-workflow
            // can differ from the current user.
            CheckStartWorkflowAccessPermission(engine, workflow, userId);

            if (masterWorkflowInstance != null)
            {
                ValidateAssosiatedMasterWorkflowInstance(masterWorkflowInstance);
            }

            // Engine time is read here for NextRedirect and read again for CreatedAt, so the two
            // values can differ slightly.
            DateTime engineTime = engine.GetEngineTime();

            var workflowInstanceMetadata = new WorkflowInstanceMetadata();
            workflowInstanceMetadata.OwnedById = userId;
            workflowInstanceMetadata.CreatedById = userId;
            workflowInstanceMetadata.CreatedByOriginalId = originalUserId;
            workflowInstanceMetadata.CreatedAt = engine.GetEngineTime();
            workflowInstanceMetadata.WorkflowId = workflow.Id;
            workflowInstanceMetadata.WorkflowOldId = workflow.OldId;
            workflowInstanceMetadata.Status = WorkflowInstanceStatus.Created;
            workflowInstanceMetadata.NextRedirect = engineTime;

            // An explicit master takes priority: when one is given, no source ids are recorded
            // even if a source activity or a source instance was supplied. Otherwise the master is
            // inherited from the source, so a chain of sub-workflows all point to the same
            // top-level master.
            if (masterWorkflowInstance != null)
            {
                workflowInstanceMetadata.MasterWorkflowInstanceId = masterWorkflowInstance.Id;
            }
            else
            {
                if (hasSourceActivityInstance)
                {
                    workflowInstanceMetadata.SourceActivityInstanceId = sourceActivityInstance.Id;
                    workflowInstanceMetadata.SourceWorkflowInstanceId = sourceActivityInstance.WorkflowInstanceId;
                    workflowInstanceMetadata.MasterWorkflowInstanceId = sourceActivityInstance.WorkflowInstance.MasterWorkflowInstanceId;
                }
                else if (sourceWorkflowInstance != null)
                {
                    workflowInstanceMetadata.SourceWorkflowInstanceId = sourceWorkflowInstance.Id;
                    workflowInstanceMetadata.MasterWorkflowInstanceId = sourceWorkflowInstance.MasterWorkflowInstanceId;
                }
            }

            var executionInternalService = engine.GetServiceWithCheck<IWorkflowExecutionInternalService>();
            // The store is created from the finished metadata before anything runs; the source and
            // master objects from the parameters are preset so later property reads need no
            // lookup.
            var workflowInstance = new WorkflowInstance(executionInternalService.CreateStore(workflow, workflowInstanceMetadata), engine, executionInternalService);
            workflowInstance.sourceActivityInstance = sourceActivityInstance;
            workflowInstance.sourceWorkflowInstance = sourceWorkflowInstance;
            workflowInstance.masterWorkflowInstance = masterWorkflowInstance;

            // The new object is registered with the engine's synchronization context before its
            // first run starts.
            WorkflowInstanceSynchronizationContext.AddWorkflowInstance(workflowInstance, engine);

            // The start is the first action of the instance's activity log, credited to its creator.
            workflowInstance.LogAction("WorkflowInstanceStarted", userId, originalUserId, workflowInstanceMetadata.CreatedAt, workflow.Name);

            workflowInstance.Start(namedVariableValues);

            return workflowInstance;
        }

        private void Start(Dictionary<string, object> namedVariableValues)
        {
            // Only an instance still in Created status can start, so a second call throws.
            if (this.Status != WorkflowInstanceStatus.Created)
            {
                throw ThrowUtil.WorkflowInstanceAlreadyStarted(this);
            }

            Activity firstActivity = this.Workflow.StartActivity;

            if (firstActivity == null)
            {
                throw ThrowUtil.WorkflowInstanceStartEventActivityNotFound(this.Workflow);
            }

            // Input values are written before any activity runs; a value that fails to assign is
            // traced and skipped, and the start goes on.
            if (namedVariableValues != null)
            {
                this.ProcessInputVariableValues(namedVariableValues);
            }

            // The collection is marked as loaded before the first activity runs, because the
            // instance was just created and has no stored activity instances to read.
            this.ActivityInstances.MarkAsLoaded();

            // Status is still Created here, so ExecuteActivityInternal opens a new execution
            // context, runs the start activity and follows redirects from it within this call.
            this.ExecuteActivityInternal(ActivityExecutionContext.Create(firstActivity, this, null, null), true);
        }

        internal static WorkflowInstance Open(long workflowInstanceId, IWorkflowEngine engine)
        {
            Guard.ArgumentNotNull("engine", engine);

            return WorkflowInstanceSynchronizationContext.GetWorkflowInstance(workflowInstanceId, engine);
        }

        internal static WorkflowInstance Open(ActivityInstance activityInstance, long workflowInstanceId)
        {
            Guard.ArgumentNotNull("activityInstance", activityInstance);

            WorkflowInstance result = Open(workflowInstanceId, activityInstance.WorkflowInstance.Engine);

            // The loaded instance is cached as the source only if it was started by this very
            // activity instance; any other id throws.
            if (result.SourceActivityInstanceId.HasValue && result.SourceActivityInstanceId.Value == activityInstance.Id)
            {
                result.sourceActivityInstance = activityInstance;
                return result;
            }

            throw ThrowUtil.WorkflowInstanceDoesNotBelongToActivityInstance(workflowInstanceId, activityInstance.Id);
        }

        internal static WorkflowInstance Open(WorkflowInstanceMetadata workflowInstanceMetadata, IWorkflowEngine engine)
        {
            return WorkflowInstanceSynchronizationContext.GetWorkflowInstance(workflowInstanceMetadata, engine);
        }

        /// <summary>
        /// Builds a new object straight from the metadata, without the synchronization context; the
        /// workflow definition it names must still exist.
        /// </summary>
        internal static WorkflowInstance OpenDirect(WorkflowInstanceMetadata workflowInstanceMetadata, IWorkflowEngine engine)
        {
            Guard.ArgumentNotNull("workflowInstanceMetadata", workflowInstanceMetadata);
            Guard.ArgumentNotNull("engine", engine);

            var workflow = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflowInstanceMetadata.WorkflowId);

            if (workflow == null)
            {
                throw ThrowUtil.WorkflowDoesNotExist(workflowInstanceMetadata.WorkflowId);
            }

            var executionInternalService = engine.GetServiceWithCheck<IWorkflowExecutionInternalService>();
            var store = executionInternalService.OpenStore(workflow, workflowInstanceMetadata);
            return new WorkflowInstance(store, engine, executionInternalService);
        }

        internal static WorkflowInstanceDeleteResult Delete(long workflowInstanceId, IWorkflowEngine engine)
        {
            return Open(workflowInstanceId, engine).Delete();
        }

        internal WorkflowInstanceDeleteResult DeleteInternal()
        {
            // Permission and store-capability checks come before the state check, and any failure
            // throws before the status changes.
            this.ValidateDelete();
            this.ValidateState();

            var previousStatus = this.metadata.Status;

            // Status is set to Deleting for the duration of the work. The finally block restores
            // the previous status if Delete throws, returns null or is cancelled by a handler, and
            // only a non-cancelled result moves it to Deleted.
            this.SetDeleting();

            if (DiagnosticUtility.Runtime.ShouldTraceInformation)
            {
                DiagnosticUtility.Runtime.StartWorkflowDeleteOperation(this);
            }

            WorkflowInstanceDeleteResult result = null;
            try
            {
                // A context with no target activity instance and no rollback parameters means the
                // whole instance is deleted rather than rolled back.
                WorkflowInstanceDeleteContext deleteContext = new WorkflowInstanceDeleteContext(this, null);
                result = this.Delete(deleteContext);
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Error, ex);
                }

                this.metadata.Status = previousStatus;
                throw;
            }
            finally
            {
                if (result != null)
                {
                    if (result.Cancelled)
                    {
                        this.metadata.Status = previousStatus;
                    }
                    else
                    {
                        SetDeleted();
                    }
                }
                else
                {
                    this.metadata.Status = previousStatus;
                }

                if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                {
                    DiagnosticUtility.Runtime.StopWorkflowDeleteOperation(result);
                }
            }

            return result;
        }

        internal static WorkflowInstanceAbortResult Abort(long workflowInstanceId, IWorkflowEngine engine)
        {
            return Open(workflowInstanceId, engine).Abort();
        }

        internal WorkflowInstanceAbortResult AbortInternal()
        {
            // The current user is read up front so it can be stamped as the updater once the abort
            // succeeds.
            AuthenticatedUser currentUser = this.engine.GetCurrentUserWithCheck();

            this.ValidateAbort();
            this.ValidateState();

            // The previous update fields and status are captured so the catch block can put them
            // back if any step of the abort fails.
            int? prevUpdatedById = this.metadata.UpdatedById;
            int? prevUpdatedByOriginalId = this.metadata.UpdatedByOriginalId;
            DateTime? prevUpdatedAt = this.metadata.UpdatedAt;
            WorkflowInstanceStatus prevStatus = this.metadata.Status;

            this.metadata.Status = WorkflowInstanceStatus.Aborting;

            if (DiagnosticUtility.Runtime.ShouldTraceInformation)
            {
                DiagnosticUtility.Runtime.StartWorkflowAbortOperation(this);
            }

            WorkflowInstanceAbortResult result = null;

            var executionSettings = ConfigUtil.GetWorkflowExecution();

            var executionOptions = new WorkflowExecutionOptions();
            executionOptions.Configuration = executionSettings;
            executionOptions.RequiresTransaction = true;
            // Abort always requires a transaction, with its own timeout from configuration, unlike
            // normal runs where this comes from settings.
            executionOptions.TransactionTimeout = TimeSpan.FromSeconds(executionSettings.AbortInstanceSecondsTimeout);

            using (WorkflowExecutionContext executionContext = new WorkflowExecutionContext(this, executionOptions))
            {
                try
                {
                    // The context is stored on the instance only after preparation succeeds, so
                    // ExecutionState exposes it during the abort.
                    executionContext.PrepareForExecution();

                    this.executionContext = executionContext;

                    // Open message instances are closed before the status changes and the store
                    // records the abort.
                    this.CloseMessageInstances();

                    DateTime engineTime = this.engine.GetEngineTime();

                    this.metadata.UpdatedById = currentUser.UserId;
                    this.metadata.UpdatedByOriginalId = currentUser.OriginalUserId;
                    this.metadata.UpdatedAt = engineTime;
                    // Status and update fields change in memory first; Store.Abort then persists
                    // the abort, and Complete marks the context complete.
                    this.metadata.Status = WorkflowInstanceStatus.Aborted;

                    this.Store.Abort();

                    executionContext.Complete();

                    result = new WorkflowInstanceAbortResult();
                }
                catch (Exception ex)
                {
                    if (DiagnosticUtility.Runtime.ShouldTraceError)
                    {
                        DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Error, ex);
                    }

                    this.metadata.UpdatedById = prevUpdatedById;
                    this.metadata.UpdatedByOriginalId = prevUpdatedByOriginalId;
                    this.metadata.UpdatedAt = prevUpdatedAt;
                    this.metadata.Status = prevStatus;

                    throw;
                }
                finally
                {
                    // Activity instances are dropped whether or not the abort succeeded, so the
                    // next access reloads them from the store.
                    this.activityInstances = null;

                    if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                    {
                        DiagnosticUtility.Runtime.StopWorkflowAbortOperation(result);
                    }
                }

                // Listeners hear of the abort only when it succeeded, and before the execution
                // context is disposed.
                if (result != null)
                {
                    this.OnAborted();
                }

            }

            return result;
        }

        internal WorkflowInstanceRollbackResult RollbackInternal(WorkflowInstanceRollbackParameters parameters)
        {
            // When this instance was started by an activity instance, a delete context stored in
            // that activity's items is reused, and in that case permission and state validation
            // are skipped.
            WorkflowInstanceDeleteContext deleteContext = null;

            if (sourceActivityInstance != null)
            {
                deleteContext = sourceActivityInstance.Items["__DeleteContext"] as WorkflowInstanceDeleteContext;
            }

            if (deleteContext == null)
            {
                this.ValidateRollback();
                this.ValidateState();
            }

            if (DiagnosticUtility.Runtime.ShouldTraceInformation)
            {
                DiagnosticUtility.Runtime.StartWorkflowRollbackOperation(this);
            }

            WorkflowInstanceRollbackResult result = null;
            try
            {
                if (deleteContext == null)
                {
                    deleteContext = new WorkflowInstanceDeleteContext(this, parameters);
                }

                // Rollback reuses the delete path: a context carrying rollback parameters makes
                // Delete roll instances back, while null parameters give a plain delete of the
                // whole instance.
                var deleteResult = this.Delete(deleteContext);

                // A cancelled delete turns into a cancelled rollback result with the same reason,
                // key and force flag; exceptions are traced and rethrown unchanged.
                result = new WorkflowInstanceRollbackResult(deleteResult.Cancelled,
                                                            deleteResult.CancelReason,
                                                            deleteResult.CancelReasonKey,
                                                            deleteResult.SupportsForceRollback);

            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Error, ex);
                }

                throw;
            }
            finally
            {
                if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                {
                    DiagnosticUtility.Runtime.StopWorkflowRollbackOperation(result);
                }
            }

            return result;
        }

        internal static WorkflowInstanceRollbackResult RollbackToActivityInstance(WorkflowInstanceRollbackParameters parameters, IWorkflowEngine engine)
        {
            // Finds the owning workflow instance from the activity instance id, then calls that
            // instance's public method so the request goes through the execution service.
            var activityInstance = ActivityInstance.Open(parameters.ActivityInstanceId, engine);

            return activityInstance.WorkflowInstance.RollbackToActivityInstance(parameters);
        }

        internal WorkflowInstanceRollbackResult RollbackToActivityInstanceInternal(long activityInstanceId)
        {
            // Wraps a bare id in parameters whose ForceRollback and BranchOnly stay false.
            var parameters = new WorkflowInstanceRollbackParameters();
            parameters.ActivityInstanceId = activityInstanceId;

            return this.RollbackToActivityInstanceInternal(parameters);
        }

        internal WorkflowInstanceRollbackResult RollbackToActivityInstanceInternal(WorkflowInstanceRollbackParameters parameters)
        {
            var currentUser = engine.GetCurrentUserWithCheck();

            this.ValidateRollback();
            this.ValidateState();

            var activityInstanceId = parameters.ActivityInstanceId;

            ActivityInstance activityInstance = null;

            try
            {
                // An unknown id fails here, before the instance is marked executing, so no status
                // needs restoring.
                activityInstance = this.ActivityInstances.GetItem(activityInstanceId);
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Error, ex);
                }

                throw;
            }

            // SetExecuting raises Executing and resets the per-run counter; the finally block
            // below always saves the instance as Idle and clears isExecuting, even after a
            // failure.
            this.SetExecuting();

            if (DiagnosticUtility.Runtime.ShouldTraceInformation)
            {
                DiagnosticUtility.Runtime.StartWorkflowRollbackOperation(activityInstance);
            }

            // Fresh change sets for this rollback: Delete adds to the deleted set and narrows the
            // others. They are cleared if the rollback throws, so Executed then reports no
            // changes.
            this.modifiedVariables = new HashSet<WorkflowVariable>();
            this.createdActivityInstances = new HashSet<ActivityInstance>();
            this.executedActivityInstances = new HashSet<ActivityInstance>();
            this.deletedActivityInstances = new HashSet<ActivityInstance>();

            WorkflowInstanceRollbackResult result = null;

            try
            {
                // Targeting an activity instance removes only the instances after it; the target
                // and earlier instances stay.
                WorkflowInstanceDeleteContext deleteContext = new WorkflowInstanceDeleteContext(activityInstance, parameters);
                var deleteResult = this.Delete(deleteContext);

                result = new WorkflowInstanceRollbackResult(deleteResult.Cancelled,
                                                            deleteResult.CancelReason,
                                                            deleteResult.CancelReasonKey,
                                                            deleteResult.SupportsForceRollback);
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Error, ex);
                }

                this.createdActivityInstances.Clear();
                this.executedActivityInstances.Clear();
                this.deletedActivityInstances.Clear();
                this.modifiedVariables.Clear();

                throw;
            }
            finally
            {
                try
                {
                    // Stamps the updater, sets NextRedirect to the current engine time and saves
                    // the instance as Idle whatever the rollback result was.
                    DateTime engineTime = this.engine.GetEngineTime();

                    this.metadata.UpdatedById = currentUser.UserId;
                    this.metadata.UpdatedByOriginalId = currentUser.OriginalUserId;
                    this.metadata.UpdatedAt = engineTime;
                    this.metadata.NextRedirect = engineTime;
                    this.metadata.Status = WorkflowInstanceStatus.Idle;

                    this.Store.Save();

                    // intersect is false, so the event reports the sets as collected, without
                    // checking them against the instances that remain.
                    this.OnExecuted(new WorkflowInstanceExecutedEventArgs(this, this.modifiedVariables, this.createdActivityInstances, this.executedActivityInstances, this.deletedActivityInstances, false));

                    this.OnIdled();
                }
                finally
                {
                    if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                    {
                        DiagnosticUtility.Runtime.StopWorkflowRollbackOperation(result);
                    }

                    this.SetExecuted();
                }
            }

            return result;
        }
        

        internal static IEnumerable<WorkflowInstance> SelectInternal(WorkflowInstanceSelectArguments selectArguments, IWorkflowEngine engine)
        {
            Guard.ArgumentNotNull("selectArguments", selectArguments);
            Guard.ArgumentNotNull("engine", engine);

            // The query runs for the current user; WorkflowInstance objects are opened one at a
            // time as the returned sequence is enumerated.
            var enumerator = new WorkflowInstanceEnumerator(engine.GetServiceWithCheck<IWorkflowExecutionInternalService>().QueryWorkflowInstances(selectArguments, engine.GetCurrentUserWithCheck().UserId), engine);
            return new WorkflowInstanceSelectResult(enumerator);
        }

        internal void AcquireLockInternal(TimeSpan lockDuration)
        {
            // A lock the store cannot acquire for the given duration becomes an exception rather
            // than a false return.
            if (!this.Store.AcquireLock(lockDuration))
            {
                throw ThrowUtil.WorkflowInstanceFailedToAcquireLock(this.Id);
            }
        }

        internal void ExecuteInternal(Action action, bool doRedirect, bool throwOnError)
        {
            Guard.ArgumentNotNull("action", action);

            // Inside an active run the action executes inline, as part of that run; otherwise a
            // new execution context is opened with no activity to run.
            lock (SyncRoot)
            {
                this.ValidateState();

                if (this.Status == WorkflowInstanceStatus.Executing)
                {
                    action();
                }
                else
                {
                    this.ExecuteWithContext(null, action, doRedirect, throwOnError);
                }
            }
        }

        internal void ExecuteActivityInternal(ActivityExecutionContext ctx, bool doRedirect)
        {
            Guard.ArgumentNotNull("ctx", ctx);

            lock (SyncRoot)
            {
                this.ValidateState();

                // Inside an active run, a request that wants redirect is refused, while a plain
                // activity execution is chained into the current run without redirect.
                if (this.Status == WorkflowInstanceStatus.Executing)
                {
                    if (doRedirect)
                    {
                        throw ThrowUtil.WorkflowInstanceAlreadyExecuting(this);
                    }
                    else
                    {
                        this.Execute(new ExecuteActivityExecutionStep(this, ctx, false));
                    }
                }
                else
                {
                    ExecuteWithContext(ctx, null, doRedirect, false);
                }
            }
        }

        internal void RedirectInternal()
        {
            lock (SyncRoot)
            {
                this.ValidateState();

                if (this.Status == WorkflowInstanceStatus.Executing)
                {
                    throw ThrowUtil.WorkflowInstanceAlreadyExecuting(this);
                }

                // No activity and no action: the run only redirects whatever
                // CalculateInstancesToRedirect selects.
                this.ExecuteWithContext(null, null, true, false);
            }
        }

        internal void ChangeOwnerInternal(IUserInfo newOwner)
        {
            Guard.ArgumentNotNull("newOwner", newOwner);

            // The previous owner id is captured before it is overwritten so both ids go into the
            // action log entry.
            int processOwnerId = this.metadata.OwnedById;

            this.metadata.OwnedById = newOwner.UserId;

            AuthenticatedUser authUser = Engine.GetCurrentUser();

            this.Store.LogAction("ChangeProcessOwner", authUser.UserId, authUser.OriginalUserId, Engine.GetEngineTime(), processOwnerId, newOwner.UserId);
        }

        internal void SetDisplayFieldInternal(object displayField)
        {
            // Strings are stored unchanged; other values are converted with the workflow's default
            // culture, so 1.5 becomes "1,5" under a culture that uses a decimal comma; null clears
            // the field.
            if (displayField != null)
            {
                if (displayField is string)
                {
                    this.metadata.DisplayField = (string)displayField;
                }
                else
                {
                    this.metadata.DisplayField = Convert.ToString(displayField, this.Workflow.DefaultCulture);
                }
            }
            else
            {
                this.metadata.DisplayField = null;
            }
        }

        internal void SaveVariablesInternal()
        {
            // During a run the modified variable keys are also added to the run's change set for
            // the Executed event; outside a run they are only saved.
            if (this.isExecuting)
            {
                this.modifiedVariables.UnionWith(this.variables.Modified.Keys.ToArray());
            }

            this.Store.SaveVariables(this.variables.Modified);
        }

        internal void SetStageInternal(WorkflowStageItem stageItem)
        {
            this.metadata.Stage = stageItem == null ? null : stageItem.Name;
        }

        internal WorkflowAuthorizationContext GetWorkflowAuthorizationContextInternal(int userId)
        {
            // The first request for a user id builds the context through the factory; later
            // requests for that id return the same object.
            if (this.permissionsCache.ContainsKey(userId))
            {
                return this.permissionsCache[userId];
            }
            else
            {
                var context = WorkflowAuthorizationContextFactory.Create(this, userId);
                this.permissionsCache[userId] = context;
                return context;
            }
        }

        internal void EnsureMessageSupport()
        {
            // Fails when the store's message persistence mode does not support messages, before
            // any message work begins.
            if (!this.store.SupportsMessages)
            {
                throw ThrowUtil.MessageDoesNotSupportTargetWorkflowInstanceStore(this.store.MessagePersistenceMode);
            }
        }

        #endregion

        private void ExecuteWithContext(ActivityExecutionContext ctx, Action action, bool doRedirect, bool throwOnError)
        {
            // Transaction use and timeout for normal runs come from configuration, while delete,
            // rollback and abort always require a transaction.
            var executionSettings = ConfigUtil.GetWorkflowExecution();

            var executionOptions = new WorkflowExecutionOptions();
            executionOptions.Configuration = executionSettings;
            executionOptions.RequiresTransaction = executionSettings.InstanceExecutionRequiresTransaction;
            executionOptions.TransactionTimeout = TimeSpan.FromSeconds(executionSettings.ExecuteInstanceSecondsTimeout);

            // Complete is reached only when Execute returns; with throwOnError false, errors are
            // swallowed inside Execute, so the context is completed even after a failed run.
            using (var executionContext = new WorkflowExecutionContext(this, executionOptions))
            {
                executionContext.PrepareForExecution();

                this.executionContext = executionContext;

                this.Execute(ctx, action, doRedirect, throwOnError);

                executionContext.Complete();
            }
        }

        private void Execute(ActivityExecutionContext ctx, Action action, bool doRedirect, bool throwOnError)
        {
            // Marks the instance Executing and raises Executing before any work, so listeners see
            // every run start.
            this.SetExecuting();

            this.modifiedVariables = new HashSet<WorkflowVariable>();
            this.createdActivityInstances = new HashSet<ActivityInstance>();
            this.executedActivityInstances = new HashSet<ActivityInstance>();
            this.deletedActivityInstances = new HashSet<ActivityInstance>();

            // The pending redirect time is cleared so that only requests made during this run can
            // update NextRedirect.
            this.nextRedirect = null;

            try
            {
                if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                {
                    DiagnosticUtility.Runtime.StartWorkflowExecutionOperation(this);
                }

                if (ctx != null)
                {
                    // Without redirect, the activity's source instances are left open; the finally
                    // block switches the flag back.
                    if (!doRedirect)
                    {
                        ctx.SkipCloseSourceInstances = true;
                    }

                    // Each step chain runs to its end before the next part of the run, the action
                    // or the redirects, starts.
                    this.Execute(new ExecuteActivityExecutionStep(this, ctx, false));
                }

                if (action != null)
                {
                    action();
                }

                if (doRedirect)
                {
                    // The list is computed once, before the loop, so instances created by these
                    // steps are not added to it. Event-issued instances are executed again; the
                    // others are redirected along their links.
                    foreach (var instanceToRedirect in this.CalculateInstancesToRedirect())
                    {
                        if (instanceToRedirect.Status == ActivityInstanceStatus.EventIssued)
                        {
                            this.Execute(new ExecuteActivityExecutionStep(this, ActivityExecutionContext.Create(instanceToRedirect, null), true));
                        }
                        else
                        {
                            this.Execute(new RedirectActivityExecutionStep(this, instanceToRedirect));
                        }
                    }
                }

                // A run in which an end event completed the instance closes its message instances.
                if (this.Status == WorkflowInstanceStatus.Completed)
                {
                    this.CloseMessageInstances();
                }

                // Variables are saved only if the Variables property was read at some point during
                // the life of this object.
                if (this.variables != null)
                {
                    this.variables.Save();
                }
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceCritical)
                {
                    DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Critical, ex);
                }

                // With throwOnError false the error is only traced, and the finally block still
                // saves the instance and raises the events.
                if (throwOnError)
                {
                    throw;
                }
            }
            finally
            {
                if (ctx != null && ctx.SkipCloseSourceInstances)
                {
                    ctx.SkipCloseSourceInstances = false;
                }

                try
                {
                    DateTime engineTime = this.engine.GetEngineTime();

                    // The updater stamp changes only when activity instances changed or an action
                    // ran, so a redirect that did nothing keeps the previous updater and time.
                    if (this.createdActivityInstances.Count > 0 || this.executedActivityInstances.Count > 0 || this.deletedActivityInstances.Count > 0 || action != null)
                    {
                        AuthenticatedUser authUser = this.engine.GetCurrentUserWithCheck();

                        this.metadata.UpdatedById = authUser.UserId;
                        this.metadata.UpdatedByOriginalId = authUser.OriginalUserId;
                        this.metadata.UpdatedAt = engineTime;
                    }

                    // Only a NextRedirect requested during this run overwrites the stored value.
                    if (this.nextRedirect.HasValue)
                    {
                        this.metadata.NextRedirect = this.nextRedirect.Value;
                    }

                    if (doRedirect)
                    {
                        this.metadata.RedirectedAt = engineTime;
                    }

                    // A completed instance keeps its Completed status and gets CompletedAt; every
                    // other outcome, a failed run included, is saved as Idle. Completing fires
                    // before the save and Completed after it.
                    if (this.Status == WorkflowInstanceStatus.Completed)
                    {
                        this.OnCompleting();
                        this.metadata.CompletedAt = engineTime;
                    }
                    else
                    {
                        this.metadata.Status = WorkflowInstanceStatus.Idle;
                    }

                    this.Store.Save();

                    if (doRedirect)
                    {
                        this.OnRedirected();
                    }

                    if (this.Status == WorkflowInstanceStatus.Completed)
                    {
                        this.OnCompleted();
                    }
                    else
                    {
                        this.OnIdled();
                    }
                }
                catch (Exception ex)
                {
                    // Errors while saving or raising events are traced and swallowed, so an
                    // exception from the run that is being rethrown is not replaced by one from
                    // here.
                    if (DiagnosticUtility.Runtime.ShouldTraceCritical)
                    {
                        DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Critical, ex);
                    }
                }
                finally
                {
                    if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                    {
                        DiagnosticUtility.Runtime.StopWorkflowExecutionOperation();
                    }

                    // isExecuting is cleared and Executed is raised in every case, with intersect
                    // true so the event leaves out instances that no longer exist.
                    this.SetExecuted();
                    this.OnExecuted(new WorkflowInstanceExecutedEventArgs(this, modifiedVariables, createdActivityInstances, executedActivityInstances, deletedActivityInstances, true));
                }
            }
        }

        private void Execute(IActivityExecutionStep step)
        {
            // Each step returns the next one to run (itself, a child step or its parent) until one
            // returns null, so long activity chains run without growing the call stack per
            // activity.
            for (; step != null; step = step.Execute()) ;
        }

        private void SetExecuting()
        {
            // Resetting the counter here makes instanceExecutionLimit a limit per run rather than
            // per object.
            this.instanceExecutionCounter = 0;
            this.metadata.Status = WorkflowInstanceStatus.Executing;
            this.isExecuting = true;
            this.OnExecuting();
        }

        private void SetExecuted()
        {
            this.isExecuting = false;
        }

        private void SetCompleted()
        {
            this.metadata.Status = WorkflowInstanceStatus.Completed;
        }

        private void SetDeleting()
        {
            this.metadata.Status = WorkflowInstanceStatus.Deleting;
        }

        private void SetDeleted()
        {
            this.metadata.Status = WorkflowInstanceStatus.Deleted;
            this.activityInstances = null;
        }

        /// <summary>
        /// Listener and service errors are traced and swallowed so they cannot break the run; the
        /// other On methods below follow the same rule.
        /// </summary>
        private void OnExecuting()
        {
            try
            {
                if (this.Executing != null)
                {
                    this.Executing(this, EventArgs.Empty);
                }

                this.executionInternalService.OnWorkflowInstanceExecuting(this);
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceErrorData(ex);
                }
            }
        }

        private void OnExecuted(WorkflowInstanceExecutedEventArgs e)
        {
            try
            {
                if (this.Executed != null)
                {
                    this.Executed(this, e);
                }
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceErrorData(ex);
                }
            }
        }

        private void OnRedirecting(WorkflowInstanceRedirectingEventArgs e)
        {
            try
            {
                if (this.Redirecting != null)
                {
                    this.Redirecting(this, e);
                }
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceErrorData(ex);
                }
            }
        }

        private void OnRedirected()
        {
            try
            {
                if (this.Redirected != null)
                {
                    this.Redirected(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceErrorData(ex);
                }
            }
        }

        private void OnIdled()
        {
            try
            {
                this.executionInternalService.OnWorkflowInstanceIdled(this);
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceErrorData(ex);
                }
            }
        }

        private void OnCompleting()
        {
            try
            {
                if (this.Completing != null)
                {
                    this.Completing(this, EventArgs.Empty);
                }

                this.executionInternalService.OnWorkflowInstanceCompleting(this);
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceErrorData(ex);
                }
            }
        }

        private void OnCompleted()
        {
            try
            {
                if (this.Completed != null)
                {
                    this.Completed(this, EventArgs.Empty);
                }

                this.executionInternalService.OnWorkflowInstanceCompleted(this);
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceErrorData(ex);
                }
            }
        }

        private void OnAborted()
        {
            try
            {
                this.executionInternalService.OnWorkflowInstanceAborted(this);
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceErrorData(ex);
                }
            }
        }

        internal event EventHandler<ActivityExecutedEventArgs> ActivityExecuted;

        private void OnActivityExecuting(ActivityExecutionContext context)
        {
            // The post-increment compares the count before this activity: with a limit of 3, the
            // first three activities pass (counter 0, 1, 2) and the fourth throws, ending a run
            // that keeps executing activities.
            if (this.instanceExecutionCounter++ == this.instanceExecutionLimit)
            {
                throw ThrowUtil.WorkflowInstanceExecutionOverflow();
            }
        }

        private void OnActivityExecuted(ActivityExecutionContext context)
        {
            try
            {
                if (this.ActivityExecuted != null)
                {
                    this.ActivityExecuted(this, new ActivityExecutedEventArgs(context));
                }
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceErrorData(ex);
                }
            }
        }

        private WorkflowInstanceDeleteResult Delete(WorkflowInstanceDeleteContext deleteContext)
        {
            // The verifier checks permissions, lets each affected activity veto and fills
            // InstancesToDelete; a cancelled result returns before any transaction is opened.
            WorkflowInstanceDeleteResult result = WorkflowInstanceDeleteVerifier.Verify(deleteContext);

            if (result.Cancelled)
            {
                return result;
            }

            var executionOptions = new WorkflowExecutionOptions();
            var executionSettings = ConfigUtil.GetWorkflowExecution();

            executionOptions.Configuration = executionSettings;
            executionOptions.RequiresTransaction = true;

            // Rollback and delete have separate transaction timeouts, chosen by whether the
            // context carries rollback parameters.
            int deleteTimeoutInSeconds = deleteContext.WithRollback ? executionSettings.RollbackInstanceSecondsTimeout : executionSettings.DeleteInstanceSecondsTimeout;

            executionOptions.TransactionTimeout = TimeSpan.FromSeconds(deleteTimeoutInSeconds);

            using (WorkflowExecutionContext executionContext = new WorkflowExecutionContext(this, executionOptions))
            {
                executionContext.PrepareForExecution();

                this.executionContext = executionContext;

                // Instances arrive newest first from the verifier. During a rollback each one is
                // also recorded as deleted, but only when this object has change sets from a run.
                foreach (var instance in deleteContext.InstancesToDelete)
                {
                    if (deleteContext.WithRollback)
                    {
                        instance.Rollback();

                        if (this.deletedActivityInstances != null)
                        {
                            this.deletedActivityInstances.Add(instance);
                        }
                    }
                    else
                    {
                        instance.Delete();
                    }
                }

                var lastInstance = deleteContext.ToInstance;

                // When rolling back to a target that was redirected or completed, the target
                // itself is rolled back too, and the run's change sets are narrowed to what that
                // rollback reports.
                if (deleteContext.WithRollback && lastInstance != null)
                {
                    if (lastInstance.Status == ActivityInstanceStatus.Redirected || lastInstance.Status == ActivityInstanceStatus.Completed)
                    {
                        var lastInstanceExecutionContext = ActivityExecutionContext.Create(lastInstance, null);

                        lastInstanceExecutionContext.RollbackInternal();

                        this.createdActivityInstances.IntersectWith(lastInstanceExecutionContext.CreatedInstances);
                        this.executedActivityInstances.IntersectWith(lastInstanceExecutionContext.ExecutedInstances);
                        this.deletedActivityInstances.IntersectWith(lastInstanceExecutionContext.DeletedInstances);
                    }
                }

                // Without a target activity instance the whole instance goes: with rollback the
                // store is rolled back first, and then it is deleted either way.
                if (lastInstance == null)
                {
                    if (deleteContext.WithRollback)
                    {
                        this.Store.Rollback();
                    }

                    this.Store.Delete();
                }

                executionContext.Complete();
            }

            return result;
        }

        private void ValidateState()
        {
            // Completed, aborted and deleted are final states: every operation that calls this
            // throws on them.
            if (this.Status == WorkflowInstanceStatus.Completed)
            {
                throw ThrowUtil.OperationOnCompletedWorkflowInstance(this);
            }

            if (this.Status == WorkflowInstanceStatus.Aborted)
            {
                throw ThrowUtil.OperationOnAbortedWorkflowInstance(this);
            }

            if (this.Status == WorkflowInstanceStatus.Deleted)
            {
                throw ThrowUtil.OperationOnDeletedWorkflowInstance(this);
            }
        }

        /// <summary>
        /// Each pair is assigned through the variables dictionary, and a failing key is traced
        /// without stopping the others.
        /// </summary>
        private void ProcessInputVariableValues(Dictionary<string, object> namedVariableValues)
        {
            IDictionary<string, object> dictionary = this.Variables;

            foreach (var pair in namedVariableValues)
            {
                try
                {
                    // could be either output variable or input assignment
                    dictionary[pair.Key] = pair.Value;
                }
                catch (Exception ex)
                {
                    if (DiagnosticUtility.Runtime.ShouldTraceError)
                    {
                        DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Error, ex);
                    }
                }
            }
        }

        private void EnsureWorkflowVariables()
        {
            if (this.variables == null)
            {
                this.variables = new WorkflowVariableDictionary(this);
            }
        }

        private void EnsureWorkflowStatistics()
        {
            if (this.statistics == null)
            {
                // Looked up by the workflow definition, so the values describe the workflow rather
                // than this single instance.
                var workflowStatisticsService = this.engine.GetServiceWithCheck<IWorkflowStatisticsService>();
                this.statistics = workflowStatisticsService.GetWorkflowStatistics(this.Workflow);
            }
        }

        private IEnumerable<ActivityInstance> CalculateInstancesToRedirect()
        {
            var instancesToRedirect = new List<ActivityInstance>();

            // Only succeeded instances qualify, and of those the ones that are event-issued,
            // executed, or still carry a redirect flag other than Disabled from an earlier
            // redirect.
            foreach (var instance in this.ActivityInstances.UnsafeGetItems())
            {
                if (instance.Result == ActivityInstanceResult.Succeeded)
                {
                    if (instance.Status == ActivityInstanceStatus.EventIssued || instance.Status == ActivityInstanceStatus.Executed || instance.RedirectFlag != WorkflowRedirectMode.Disabled)
                    {
                        instancesToRedirect.Add(instance);
                    }
                }
            }

            return instancesToRedirect;
        }

        private void CloseMessageInstances()
        {
            // Stores without message support have nothing to close.
            if (!this.store.SupportsMessages)
            {
                return;
            }

            foreach (var instance in this.ActivityInstances)
            {
                if (instance.IsMessageOwner)
                {
                    // Only message-owning activity instances close their messages, and messages
                    // already closed are skipped.
                    foreach (var message in instance.MessagesInstances)
                    {
                        if (!message.IsClosed)
                        {
                            message.Close();
                        }
                    }
                }
            }
        }

        private static void CheckStartWorkflowAccessPermission(IWorkflowEngine engine, Workflow workflow, int userId)
        {
            if (!WorkflowAuthorizationContext.CanStart(engine, workflow, userId))
            {
                throw ThrowUtil.StartWorkflowUnauthorizedAccess(workflow, userId);
            }
        }

        private void ValidateRollback()
        {
            // Rollback, delete and abort validation each check the current user's permission first
            // and then whether the store supports the operation.
            if (!this.AuthorizationContext.CanRollback)
            {
                throw ThrowUtil.RollbackWorkflowInstanceUnauthorizedAccess(this.workflow, this.engine.GetCurrentUser());
            }

            if (!this.Store.SupportsRollback)
            {
                throw ThrowUtil.RollbackWorkflowInstanceNotSupportedByStore(this.workflow);
            }
        }

        private void ValidateDelete()
        {
            if (!this.AuthorizationContext.CanDelete)
            {
                throw ThrowUtil.DeleteWorkflowInstanceUnauthorizedAccess(this.workflow, this.engine.GetCurrentUser());
            }

            if (!this.Store.SupportsDelete)
            {
                throw ThrowUtil.DeleteWorkflowInstanceNotSupportedByStore(this.workflow);
            }
        }

        private void ValidateAbort()
        {
            if (!this.AuthorizationContext.CanAbort)
            {
                throw ThrowUtil.AbortWorkflowInstanceUnauthorizedAccess(this.workflow, this.engine.GetCurrentUser());
            }

            if (!this.Store.SupportsAbort)
            {
                throw ThrowUtil.AbortWorkflowInstanceNotSupportedByStore(this.workflow);
            }
        }

        private static void ValidateAssosiatedMasterWorkflowInstance(WorkflowInstance masterWorkflowInstance)
        {
            // A master must be saved (Id other than -1), be its own master, and not be aborted,
            // completed or deleted; otherwise Start throws before any store is created.
            if (masterWorkflowInstance.Id == -1L)
            {
                throw ThrowUtil.CannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsNotPersisted(masterWorkflowInstance);
            }

            if (masterWorkflowInstance.Id != masterWorkflowInstance.MasterWorkflowInstanceId)
            {
                throw ThrowUtil.CannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsNotMasterWorkflowInstance(masterWorkflowInstance);
            }

            if (masterWorkflowInstance.Status == WorkflowInstanceStatus.Aborted)
            {
                throw ThrowUtil.CannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsAborted(masterWorkflowInstance);
            }

            if (masterWorkflowInstance.Status == WorkflowInstanceStatus.Completed)
            {
                throw ThrowUtil.CannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsCompleted(masterWorkflowInstance);
            }

            if (masterWorkflowInstance.Status == WorkflowInstanceStatus.Deleted)
            {
                throw ThrowUtil.CannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsDeleted(masterWorkflowInstance);
            }
        }

        /// <summary>
        /// Sets both out ids either from the current user, when the token type check below matches,
        /// or through ActivityInstance.ResolveCreator from the parent instance and source activity
        /// instance.
        /// </summary>
        private static void ResolveSubWorkflowInstanceCreator(ActivityInstance sourceActivityInstance, AuthenticatedUser user, out int userId, out int originalUserId)
        {
            // User authenticated by a user identifier token?
            if (user.TokenInfo.AuthenticationType == "http://authentication.example/sequence/2008/03/authentication/types/userId")
            {
                userId = user.UserId;
                originalUserId = user.OriginalUserId;
            }
            else
            {
                ActivityInstance.ResolveCreator(sourceActivityInstance.WorkflowInstance, sourceActivityInstance, out userId, out originalUserId);
            }
        }

        /// <summary>
        /// Unwinds a failed step chain: every step from the failing one back to the root gets
        /// Complete, and errors from Complete are traced and dropped so the caller can rethrow the
        /// original exception.
        /// </summary>
        static class ActivityExecutionStepErrorHandler
        {
            internal static void HandleError(Exception ex, IActivityExecutionStep step)
            {
                while (step != null)
                {
                    try
                    {
                        step.Complete();
                    }
                    catch (Exception innerEx)
                    {
                        try
                        {
                            // Just trace the swallowed error.
                            if (DiagnosticUtility.Runtime.ShouldTraceError)
                            {
                                DiagnosticUtility.Runtime.TraceErrorData(innerEx);
                            }
                        }
                        catch
                        {
                            // Ignore if we get error during tracing as we want to rethow original exception.
                        }
                    }
                    finally
                    {
                        // Moving to the parent in finally keeps the walk going even when Complete
                        // throws.
                        step = step.PreviousStep;
                    }
                }
            }
        }

        /// <summary>
        /// State machine that redirects one activity instance along its links. Init checks that the
        /// activity is enabled, Redirect runs the pre-redirect logic and picks the matching links,
        /// MoveNext starts one target per call, and Complete records the redirect flag.
        /// PostComplete marks the step finished so Complete does not run twice.
        /// </summary>
        class RedirectActivityExecutionStep : IActivityExecutionStep
        {
            private const int InitStepState = 0;
            private const int RedirectStepState = 1;
            private const int MoveNextStepState = 2;
            private const int CompleteStepState = 3;
            private const int PostCompleteState = 4;

            private int state;
            private WorkflowInstance workflowInstance;
            private ActivityInstance instance;
            private Workflow workflow;
            private IActivityExecutionStep previousStep;
            private Activity activity;
            private IEnumerator<Link> redirectTo;
            private ActivityExecutionContext context;

            public RedirectActivityExecutionStep(WorkflowInstance workflowInstance, ActivityInstance instance)
            {
                this.workflowInstance = workflowInstance;
                this.instance = instance;
                this.workflow = workflowInstance.Workflow;
                this.activity = instance.Activity;
            }

            public RedirectActivityExecutionStep(WorkflowInstance workflowInstance, ActivityInstance instance, IActivityExecutionStep previousStep) : this(workflowInstance, instance)
            {
                this.previousStep = previousStep;
            }

            public IActivityExecutionStep PreviousStep
            {
                get { return this.previousStep; }
            }

            public IActivityExecutionStep Execute()
            {
                try
                {
                    switch (this.state)
                    {
                        case RedirectActivityExecutionStep.InitStepState:
                            return this.ExecuteInitStep();

                        case RedirectActivityExecutionStep.RedirectStepState:
                            return this.ExecuteRedirectStep();

                        case RedirectActivityExecutionStep.MoveNextStepState:
                            return this.ExecuteMoveNextStep();

                        case RedirectActivityExecutionStep.CompleteStepState:
                            return this.ExecuteCompleteStep();
                    }
                }
                catch (Exception ex)
                {
                    ActivityExecutionStepErrorHandler.HandleError(ex, this);
                    throw;
                }

                // PostComplete has no case, so a finished step just hands control back to its
                // parent.
                return this.previousStep;
            }

            public void Complete()
            {
                // Used during error unwinding: a step that never left Init has nothing to finish,
                // and one already past Complete is skipped.
                if (this.state > RedirectActivityExecutionStep.InitStepState && this.state < RedirectActivityExecutionStep.PostCompleteState)
                {
                    this.ExecuteCompleteStep();
                }
            }

            private IActivityExecutionStep ExecuteInitStep()
            {
                if (!this.activity.Enabled)
                {
                    if (DiagnosticUtility.Runtime.ShouldTraceWarning)
                    {
                        DiagnosticUtility.Runtime.ActivityExecutionCanceledActivityIsNotEnabled(this.activity);
                    }

                    // A disabled activity is skipped apart from a warning trace, and control
                    // returns to the parent.
                    return this.previousStep;
                }
                else
                {
                    this.state = RedirectActivityExecutionStep.RedirectStepState;
                    return this;
                }
            }

            private IActivityExecutionStep ExecuteRedirectStep()
            {
                this.context = ActivityExecutionContext.Create(this.activity, this.workflowInstance, this.instance, null);

                if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                {
                    DiagnosticUtility.Runtime.StartActivityRedirectOperation(this.instance);
                }

                // execute logic before redirect
                this.context.RedirectInternal();

                var redirectMode = this.workflowInstance.RedirectMode;
                // A link is followed when its mode shares a bit with the instance's redirect mode,
                // in ascending Order: with mode bits 1 and 3 the AND is 1, so the link matches;
                // with 2 and 1 it is 0, so it does not.
                this.redirectTo = this.context.Links.Where(l => (l.RedirectMode & redirectMode) != 0).OrderBy(l => l.Order).GetEnumerator();

                this.state = RedirectActivityExecutionStep.MoveNextStepState;
                return this;
            }

            private IActivityExecutionStep ExecuteMoveNextStep()
            {
                if (this.redirectTo.MoveNext())
                {
                    Link link = this.redirectTo.Current;

                    var eventArgs = new WorkflowInstanceRedirectingEventArgs(link);
                    // Listeners may cancel a single link; a cancelled link, or one whose target
                    // activity is missing, is skipped and the next call moves on.
                    this.workflowInstance.OnRedirecting(eventArgs);

                    if (!eventArgs.Cancel)
                    {
                        Activity targetActivity = this.workflow.GetActivity(link.TargetActivityId);
                        if (targetActivity != null)
                        {
                            // The child step points back to this step, so control returns here
                            // after the target's whole subtree has run.
                            return new ExecuteActivityExecutionStep(this.workflowInstance, ActivityExecutionContext.Create(targetActivity, this.workflowInstance, null, this.instance), true, this);
                        }
                    }
                }
                else
                {
                    this.state = RedirectActivityExecutionStep.CompleteStepState;
                }

                return this;
            }

            private IActivityExecutionStep ExecuteCompleteStep()
            {
                // The state moves to PostComplete first, so a later Complete call during unwinding
                // does nothing.
                this.state = RedirectActivityExecutionStep.PostCompleteState;

                if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                {
                    DiagnosticUtility.Runtime.StopActivityRedirectOperation(this.instance);
                }

                var redirectModeFlag = WorkflowRedirectMode.Disabled;
                // For activities other than end events, the flag collects the modes of links whose
                // target has no instance created from this instance yet, so a link already
                // followed adds nothing. An end event gets Disabled and completes the workflow
                // instance.
                bool isEndEvent = this.activity is EndEventActivity;

                if (!isEndEvent)
                {
                    foreach (Link link in this.context.Links)
                    {
                        if (link.RedirectMode != WorkflowRedirectMode.Disabled)
                        {
                            Activity targetActivity = this.workflow.GetActivity(link.TargetActivityId);

                            if (targetActivity != null)
                            {
                                bool missingRequiredSourceInstance = false;

                                // Targets that accept several sources check their whole source
                                // list, while single-source targets check only their one source.
                                var targetInstances = this.workflowInstance.ActivityInstances.UnsafeGetItemsByActivity(targetActivity);

                                for (int i = 0; i < targetInstances.Count; i++)
                                {
                                    var targetInstance = targetInstances[i];

                                    if (targetActivity.SupportsMultipleSourceInstances)
                                    {
                                        if (targetInstance.GetSourceActivityInstances().Contains(this.instance))
                                        {
                                            missingRequiredSourceInstance = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (targetInstance.SourceActivityInstance == this.instance)
                                        {
                                            missingRequiredSourceInstance = true;
                                            break;
                                        }
                                    }
                                }

                                if (!missingRequiredSourceInstance)
                                {
                                    redirectModeFlag |= link.RedirectMode;
                                }
                            }
                        }
                    }
                }

                // The saved flag lets CalculateInstancesToRedirect pick this instance up again on
                // a later redirect while the flag is not Disabled.
                this.instance.SetRedirectFlag(redirectModeFlag);
                this.instance.Save();

                if (isEndEvent)
                {
                    this.workflowInstance.SetCompleted();
                }

                return this.previousStep;
            }
        }

        /// <summary>
        /// State machine that executes one activity. Init checks that the activity is enabled, and
        /// Execute runs it and gathers the instances it touched. MoveNext saves each executed
        /// instance and chains compensation or a redirect for it. Complete rethrows any error
        /// captured during execution.
        /// </summary>
        class ExecuteActivityExecutionStep : IActivityExecutionStep
        {
            private const int InitStepState = 0;
            private const int ExecuteStepState = 1;
            private const int MoveNextStepState = 2;
            private const int CompleteStepState = 3;
            private const int PostCompleteState = 4;

            private int state;
            private WorkflowInstance workflowInstance;
            private ActivityExecutionContext context;
            private bool doRedirect;
            private IActivityExecutionStep previousStep;
            private Exception error;
            private IEnumerator<ActivityInstance> executedInstances;

            public ExecuteActivityExecutionStep(WorkflowInstance workflowInstance, ActivityExecutionContext context, bool doRedirect)
            {
                this.workflowInstance = workflowInstance;
                this.context = context;
                this.doRedirect = doRedirect;
            }

            public ExecuteActivityExecutionStep(WorkflowInstance workflowInstance, ActivityExecutionContext context, bool doRedirect, IActivityExecutionStep previousStep) : this(workflowInstance, context, doRedirect)
            {
                this.previousStep = previousStep;
            }

            public IActivityExecutionStep PreviousStep
            {
                get { return this.previousStep; }
            }

            public IActivityExecutionStep Execute()
            {
                try
                {
                    switch (this.state)
                    {
                        case ExecuteActivityExecutionStep.InitStepState:
                            return this.ExecuteInitState();

                        case ExecuteActivityExecutionStep.ExecuteStepState:
                            return this.ExecuteExecuteState();

                        case ExecuteActivityExecutionStep.MoveNextStepState:
                            return this.ExecuteMoveNextStep();

                        case ExecuteActivityExecutionStep.CompleteStepState:
                            return this.ExecuteCompleteStep();

                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    ActivityExecutionStepErrorHandler.HandleError(ex, this);
                    throw;
                }

                return this.previousStep;
            }

            public void Complete()
            {
                if (this.state > ExecuteActivityExecutionStep.InitStepState && this.state < ExecuteActivityExecutionStep.PostCompleteState)
                {
                    this.ExecuteCompleteStep();
                }
            }

            private IActivityExecutionStep ExecuteInitState()
            {
                if (!this.context.Activity.Enabled)
                {
                    if (DiagnosticUtility.Runtime.ShouldTraceWarning)
                    {
                        DiagnosticUtility.Runtime.ActivityExecutionCanceledActivityIsNotEnabled(this.context.Activity);
                    }

                    return this.previousStep;
                }
                else
                {
                    this.state = ExecuteActivityExecutionStep.ExecuteStepState;
                    return this;
                }
            }

            private IActivityExecutionStep ExecuteExecuteState()
            {
                // Counted before running, so activities that fail still count toward the run
                // limit.
                this.workflowInstance.OnActivityExecuting(this.context);

                try
                {
                    this.context.ExecuteInternal();
                }
                catch (Exception ex)
                {
                    // The error is held until Complete, so the instances already executed are
                    // still saved and followed up first.
                    this.error = ex;
                }
                finally
                {
                    // Executed instances are merged into the run's change sets and walked one by
                    // one in MoveNext; when there are none, the step goes straight to Complete.
                    if (this.context.ExecutedInstances.Any())
                    {
                        this.workflowInstance.OnActivityExecuted(this.context);

                        this.workflowInstance.createdActivityInstances.UnionWith(this.context.CreatedInstances);
                        this.workflowInstance.executedActivityInstances.UnionWith(this.context.ExecutedInstances);
                        this.workflowInstance.deletedActivityInstances.UnionWith(this.context.DeletedInstances);

                        this.executedInstances = this.context.ExecutedInstances.GetEnumerator();
                        this.state = ExecuteActivityExecutionStep.MoveNextStepState;
                    }
                    else
                    {
                        this.state = ExecuteActivityExecutionStep.CompleteStepState;
                    }
                }

                return this;
            }

            private IActivityExecutionStep ExecuteMoveNextStep()
            {
                if (this.executedInstances.MoveNext())
                {
                    ActivityInstance instance = this.executedInstances.Current;

                    instance.Save();

                    // A faulted instance with a compensating activity chains that activity with
                    // the faulted instance as its source; a faulted instance without compensation
                    // just moves on, and other instances are redirected only when doRedirect is
                    // set.
                    if (instance.Result == ActivityInstanceResult.Faulted)
                    {
                        var compensatableActivity = instance.Activity as ICompensatableActivity;

                        if (compensatableActivity != null && compensatableActivity.HasCompensatingActivity)
                        {
                            var compensatingActivity = workflowInstance.Workflow.GetActivity(compensatableActivity.CompensatingActivity);
                            return new ExecuteActivityExecutionStep(this.workflowInstance, ActivityExecutionContext.Create(compensatingActivity, this.workflowInstance, null, instance), this.doRedirect, this);
                        }
                    }
                    else if (this.doRedirect)
                    {
                        return new RedirectActivityExecutionStep(this.workflowInstance, instance, this);
                    }
                }
                else
                {
                    this.state = ExecuteActivityExecutionStep.CompleteStepState;
                }

                return this;
            }

            private IActivityExecutionStep ExecuteCompleteStep()
            {
                // The state moves to PostComplete before the rethrow, so unwinding does not
                // rethrow the same error a second time.
                this.state = ExecuteActivityExecutionStep.PostCompleteState;

                if (error != null)
                {
                    // ExceptionDispatchInfo rethrows the held error with its original stack trace.
                    ExceptionDispatchInfo.Capture(error).Throw();
                }

                return this.previousStep;
            }
        }

        /// <summary>
        /// Steps form a chain through PreviousStep; Execute returns the next step to run, and null
        /// ends the loop.
        /// </summary>
        interface IActivityExecutionStep
        {
            IActivityExecutionStep PreviousStep { get; }
            IActivityExecutionStep Execute();
            void Complete();
        }
    }
}
