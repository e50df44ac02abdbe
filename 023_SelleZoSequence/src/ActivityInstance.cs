/*
 * Wraps the stored metadata record of one activity run inside a workflow instance. It exposes the
 * record's fields and lazily loads related users, the source instance, the bound data table and
 * the message collection. Most setters need an attached ActivityExecutionContext and a non-deleted
 * status, and they move a private state object among Empty, StateModified, Modified and Deleted.
 * That state tells Save whether to write nothing, only the state fields, or the full record to the
 * workflow instance's store. Static factories create new records or open existing ones through the
 * workflow instance's collection. CompleteSource walks back through source instances, marking and
 * saving each one in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// One object per stored activity-instance record; changes stay in memory until Save hands them
    /// to the store.
    /// </summary>
    public class ActivityInstance
    {

        /// <summary>
        /// Stored record behind almost every property; setters write here first and then move the
        /// state object so Save knows what to persist.
        /// </summary>
        private readonly ActivityInstanceMetadata metadata;
        /// <summary>
        /// Change-tracking state, replaced wholesale on each transition; begins as
        /// EmptyActivityInstanceState, so a freshly opened instance has nothing to save.
        /// </summary>
        private IActivityInstanceState state;
        /// <summary>
        /// Not readonly: the Activity getter reloads it from the workflow definition by ActivityId
        /// when it is null.
        /// </summary>
        private Activity activity;
        private readonly WorkflowInstance workflowInstance;
        private IUserInfo createdBy;
        private IUserInfo updatedBy;
        private ActivityInstance sourceActivityInstance;
        private MessageInstanceCollection messagesInstances;
        private IUserInfo fetchedBy;
        private IUserInfo createdByOriginalUser;
        private IUserInfo updatedByOriginalUser;
        /// <summary>
        /// Scratch storage created on demand; ClearState disposes any IDisposable values and drops
        /// the whole dictionary.
        /// </summary>
        private IDictionary items;
        /// <summary>
        /// Context attached by AttachContext and cleared by DetachContext; EnsureContext throws
        /// while it is null.
        /// </summary>
        private ActivityExecutionContext context;
        /// <summary>
        /// Cached data table; reset to null when the key changes, when state is cleared and on
        /// deletion, so the next Data read reloads it.
        /// </summary>
        private ActivityDataTable data;
        /// <summary>
        /// Nullable so that null means "not yet computed"; IsDataOwner fills it on first use.
        /// </summary>
        private bool? isDataOwner;
        private object outputData;
        /// <summary>
        /// Last error passed to SetResult, kept only in memory and never written to metadata.
        /// </summary>
        private Exception tempError;


        #region Constructors

        /// <summary>
        /// Private so that instances come only from the factory methods below; all three arguments
        /// must be non-null.
        /// </summary>
        private ActivityInstance(Activity activity,
                                 ActivityInstanceMetadata metadata,
                                 WorkflowInstance workflowInstance)
        {
            Guard.ArgumentNotNull("activity", activity);
            Guard.ArgumentNotNull("metadata", metadata);
            Guard.ArgumentNotNull("workflowInstance", workflowInstance);

            this.activity = activity;
            this.metadata = metadata;
            this.workflowInstance = workflowInstance;
            this.state = new EmptyActivityInstanceState(this);
        }

        #endregion

        #region Public properties

        public long Id
        {
            get { return metadata.Id; }
        }

        public Guid ActivityId
        {
            get { return activity.Id; }
        }

        /// <summary>
        /// Lazy getter: if the activity field is null, it fetches the activity from the workflow
        /// definition by ActivityId and keeps the result.
        /// </summary>
        public Activity Activity
        {
            get
            {
                if (activity == null)
                {
                    activity = WorkflowInstance.Workflow.GetActivity(ActivityId);
                }
                return activity;
            }
        }

        public long WorkflowInstanceId
        {
            get { return workflowInstance.Id; }
        }

        public WorkflowInstance WorkflowInstance
        {
            get { return workflowInstance; }
        }

        public ActivityInstanceStatus Status
        {
            get { return metadata.Status; }
        }

        public ActivityInstanceResult Result
        {
            get { return metadata.Result; }
        }

        public DateTime CreatedAt
        {
            get { return metadata.CreatedAt; }
        }

        public Int32 CreatedById
        {
            get { return metadata.CreatedById; }
        }

        /// <summary>
        /// The user is looked up once through IObsService by CreatedById and then served from
        /// createdBy on later reads.
        /// </summary>
        public IUserInfo CreatedBy
        {
            get
            {
                if (createdBy == null)
                {
                    createdBy = workflowInstance.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(CreatedById);
                }
                return createdBy;
            }
        }

        public DateTime? UpdatedAt
        {
            get { return metadata.UpdatedAt; }
        }

        public Int32? UpdatedById
        {
            get { return metadata.UpdatedById; }
        }

        /// <summary>
        /// Returns null while UpdatedById has no value; the lookup runs only once an id exists, and
        /// the user is then cached.
        /// </summary>
        public IUserInfo UpdatedBy
        {
            get
            {
                if (updatedBy == null)
                {
                    if (UpdatedById.HasValue)
                    {
                        updatedBy = workflowInstance.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(UpdatedById.Value);
                    }
                }
                return updatedBy;
            }
        }

        public DateTime? CompletedAt
        {
            get { return metadata.CompletedAt; }
        }

        /// <summary>
        /// Passes the stored nullable id through unchanged; null means the instance has no source.
        /// </summary>
        public Int64? SourceActivityInstanceId
        {
            get
            {
                return metadata.SourceActivityInstanceId.HasValue
                           ? metadata.SourceActivityInstanceId.Value
                           : (Int64?)null;
            }
        }

        /// <summary>
        /// Loaded through WorkflowInstance.GetActivityInstance the first time a source id exists,
        /// then cached until NotifySourceActivityInstanceRemoved clears it.
        /// </summary>
        public ActivityInstance SourceActivityInstance
        {
            get
            {
                if (metadata.SourceActivityInstanceId.HasValue && sourceActivityInstance == null)
                {
                    sourceActivityInstance =
                        this.WorkflowInstance.GetActivityInstance(metadata.SourceActivityInstanceId.Value);
                }
                return sourceActivityInstance;
            }
        }

        /// <summary>
        /// Setting a key requires an attached context, a non-deleted instance and a data-owning
        /// activity. It drops the cached table so the next Data read loads rows for the new key.
        /// </summary>
        public DataKey DataKeyValue
        {
            get { return metadata.KeyValue; }
            set
            {
                EnsureContext();
                EnsureStatus();
                EnsureDataOwner();
                metadata.KeyValue = value;
                data = null;
                this.state.SetModified();
            }
        }

        /// <summary>
        /// Requires an attached context and a non-deleted instance, and marks the instance
        /// Modified, which stamps the updater and time.
        /// </summary>
        public byte SubStatus
        {
            get { return metadata.SubStatus; }
            set
            {
                Guard.ArgumentNotNull("value", value);
                EnsureContext();
                EnsureStatus();
                metadata.SubStatus = value;
                this.state.SetModified();
            }
        }

        /// <summary>
        /// Null is rejected before the context and status checks run; a successful set marks the
        /// instance Modified.
        /// </summary>
        public object Value
        {
            get { return metadata.Value; }
            set
            {
                Guard.ArgumentNotNull("value", value);
                EnsureContext();
                EnsureStatus();
                metadata.Value = value;
                this.state.SetModified();
            }
        }

        /// <summary>
        /// The status and message-owner checks run only on the first access; after that the cached
        /// collection is returned without checking again.
        /// </summary>
        public MessageInstanceCollection MessagesInstances
        {
            get
            {
                if (messagesInstances == null)
                {
                    EnsureStatus();
                    EnsureMessageOwner();
                    messagesInstances = new MessageInstanceCollection(this);
                }
                return messagesInstances;
            }
        }

        public Int32? FetchedById
        {
            get { return metadata.FetchedById; }
        }

        /// <summary>
        /// Returns null when no fetcher id is stored; Return clears both the id and this cache.
        /// </summary>
        public IUserInfo FetchedBy
        {
            get
            {
                if (!FetchedById.HasValue)
                {
                    return null;
                }
                if (fetchedBy == null)
                {
                    fetchedBy = workflowInstance.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(FetchedById.Value);
                }
                return fetchedBy;
            }
        }

        public Int32 CreatedByOriginalId
        {
            get { return metadata.CreatedByOriginalId; }
        }

        public IUserInfo CreatedByOriginalUser
        {
            get
            {
                if (createdByOriginalUser == null)
                {
                    createdByOriginalUser = workflowInstance.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(CreatedByOriginalId);
                }
                return createdByOriginalUser;
            }
        }

        public int? UpdatedByOriginalId
        {
            get { return metadata.UpdatedByOriginalId; }
        }

        public IUserInfo UpdatedByOriginalUser
        {
            get
            {
                if (updatedByOriginalUser == null)
                {
                    if (UpdatedByOriginalId.HasValue)
                    {
                        updatedByOriginalUser = workflowInstance.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(UpdatedByOriginalId.Value);
                    }
                }
                return updatedByOriginalUser;
            }
        }

        /// <summary>
        /// Anything stored here lasts only until the next modification: ClearState disposes the
        /// values and discards the dictionary.
        /// </summary>
        public IDictionary Items
        {
            get
            {
                if (items == null)
                {
                    items = new Hashtable();
                }
                return items;
            }
        }

        #endregion

        #region Internal properties

        internal ActivityExecutionContext Context
        {
            get { return context; }
        }

        /// <summary>
        /// Unlike SourceActivityInstance, this goes through ActivityInstances.UnsafeGetItem and
        /// caches nothing. ResolveCreator uses it to walk the source chain.
        /// </summary>
        internal ActivityInstance UnsafeSourceActivityInstance
        {
            get
            {
                return SourceActivityInstanceId.HasValue
                           ? WorkflowInstance.ActivityInstances.UnsafeGetItem(SourceActivityInstanceId.Value)
                           : null;
            }
        }

        /// <summary>
        /// Loads the table only when this instance owns data, no table is cached and a key is set.
        /// In every other case it returns the current field, for example null when DataKeyValue is
        /// null.
        /// </summary>
        internal ActivityDataTable Data
        {
            get
            {
                EnsureStatus();
                if (IsDataOwner && data == null && DataKeyValue != null)
                {
                    // The casts hold because IsDataOwner has already confirmed a DataBoundActivity
                    // whose source is a DbTableDataSourceDefinition.
                    data = new ActivityDataTable(this, (DbTableDataSourceDefinition)((DataBoundActivity)Activity).DataSource);
                    data.LoadDataTable(DataKeyValue.ToDictionary());
                }
                return data;
            }
        }

        /// <summary>
        /// True only for a DataBoundActivity whose DataSource is a DbTableDataSourceDefinition;
        /// worked out once and cached in isDataOwner.
        /// </summary>
        internal Boolean IsDataOwner
        {
            get
            {
                if (isDataOwner == null)
                {
                    DataBoundActivity activity = Activity as DataBoundActivity;
                    isDataOwner = (activity != null && activity.DataSource is DbTableDataSourceDefinition);
                }
                return isDataOwner.Value;
            }
        }

        internal Boolean IsMessageOwner
        {
            get { return Activity.MetadataFields.IsMessageActivity; }
        }

        internal Boolean IsTaskOwner
        {
            get { return Activity.MetadataFields.IsTaskActivity; }
        }

        internal WorkflowRedirectMode RedirectFlag
        {
            get { return metadata.RedirectFlag; }
        }

        /// <summary>
        /// Null whenever no execution context is attached.
        /// </summary>
        internal Object InputData
        {
            get
            {
                return context != null ? context.InputData : null;
            }
        }

        internal Object OutputData
        {
            get { return outputData; }
            set { outputData = value; }
        }

        internal Exception TempError
        {
            get { return tempError; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Does nothing when the status is unchanged, so the context check is skipped. Created to
        /// Pending is recorded as a state-only change, which does not stamp the updater. Any other
        /// change, such as Pending to Executed, goes through Modified and stamps UpdatedById and
        /// UpdatedAt.
        /// </summary>
        public void SetStatus(ActivityInstanceStatus status)
        {
            if (status != metadata.Status)
            {
                EnsureContext();
                EnsureStatus();
                ActivityInstanceStatus previousStatus = metadata.Status;
                metadata.Status = status;
                if (previousStatus == ActivityInstanceStatus.Created && status == ActivityInstanceStatus.Pending)
                {
                    this.state.SetStateModified();
                }
                else
                {
                    this.state.SetModified();
                }
            }
        }

        /// <summary>
        /// Always clears the cached data and items, even with no context attached. The state moves
        /// to Modified only when a context is present.
        /// </summary>
        public void SetModified()
        {
            ClearState();
            if (context != null)
            {
                this.state.SetModified();
            }
        }

        // Security
        public ActivityPermissionAccess GetPermissionAccess()
        {
            // Builds a new authorization context on each call; the overload below passes an
            // explicit user id instead.
            return WorkflowAuthorizationContext.Create(this.workflowInstance).GetActivityPermissionAccess(this);
        }

        public ActivityPermissionAccess GetPermissionAccess(int userId)
        {
            return WorkflowAuthorizationContext.Create(this.workflowInstance, userId).GetActivityPermissionAccess(this);
        }

        public ActivityView GetView()
        {
            // Same as GetView(0).
            return GetView(0);
        }

        public IEnumerable<ActivityInstance> GetSourceActivityInstances()
        {
            // The activity definition decides which instances count as sources of this one.
            return this.activity.GetSourceInstances(this);
        }

        public override string ToString()
        {
            return String.Format("{0} ({1})", activity.Name, Id);
        }

        #endregion

        #region Internal methods

        internal IEnumerable<ActivityInstance> UnsafeGetSourceActivityInstances()
        {
            // Runs the lookup inside an impersonation scope for the current authenticated user;
            // the scope is disposed when the method returns.
            using (SecurityManager.Impersonate(SecurityManager.CurrentAuthenticatedUser, true))
            {
                return GetSourceActivityInstances();
            }
        }

        internal ActivityView GetView(Int32 index)
        {
            // Asks the activity for a view, binds it to this instance and stores the given index
            // on it.
            ActivityView view = this.Activity.GetView();
            view.SetOwner(this);
            view.Index = index;
            return view;
        }

        /// <summary>
        /// Only one context may be attached at a time: a second attach throws until DetachContext
        /// runs. Deleted instances refuse any attach.
        /// </summary>
        internal void AttachContext(ActivityExecutionContext context)
        {
            Guard.ArgumentNotNull("context", context);
            EnsureStatus();
            if (this.context != null)
            {
                throw ThrowUtil.ActivityExecutionContextAlreadyAttached(this);
            }
            this.context = context;
        }

        internal void DetachContext()
        {
            // No checks here; after detaching, setters that call EnsureContext throw until a new
            // context is attached.
            this.context = null;
        }

        /// <summary>
        /// tempError is overwritten on every call. The stored result changes only when it differs,
        /// and that change needs an attached context and marks the instance Modified.
        /// </summary>
        internal void SetResult(ActivityInstanceResult result, Exception error)
        {
            tempError = error;
            if (result != metadata.Result)
            {
                EnsureContext();
                EnsureStatus();
                metadata.Result = result;
                this.state.SetModified();
            }
        }

        /// <summary>
        /// Needs no attached context; records a state-only change, so the updater is not stamped
        /// unless another change upgrades the state to Modified.
        /// </summary>
        internal void SetRedirectFlag(WorkflowRedirectMode redirectFlag)
        {
            if (metadata.RedirectFlag != redirectFlag)
            {
                EnsureStatus();
                metadata.RedirectFlag = redirectFlag;
                this.state.SetStateModified();
            }
        }

        internal void Save()
        {
            // An Empty state means nothing is pending, so no store call is made.
            if (!this.state.HasChanges) return;

            try
            {
                // Tiempo de ejecución del Workflow
                if (Status == ActivityInstanceStatus.Completed)
                {
                    if (metadata.CompletedAt == null)
                    {
                        metadata.CompletedAt =
                            workflowInstance.Engine.GetEngineTime();
                    }
                }
                else
                {
                    if (metadata.CompletedAt != null)
                    {
                        metadata.CompletedAt = null;
                    }
                }

                // Writes through the store using the current state's rule and resets the state to
                // Empty. In Deleted state this throws, and the exception is traced as critical
                // below and rethrown.
                this.state.Save();
            }
            catch (Exception ex)
            {
                #region Tracing

                if (DiagnosticUtility.Runtime.ShouldTraceCritical)
                {
                    DiagnosticUtility.Runtime.TraceData(TraceEventType.Critical, ex);
                }

                #endregion

                throw;
            }
        }

        internal void Delete()
        {
            // A deleted instance cannot be deleted again.
            EnsureStatus();
            
            #region Tracing

            if(DiagnosticUtility.Runtime.ShouldTraceInformation)
            {
                DiagnosticUtility.Runtime.StartActivityInstanceDeleteOperation(this);
            }
            
            #endregion

            try
            {
                // The activity handles the deletion itself; when tracing is on, start and stop
                // trace operations surround it, and a failure is traced as an error before being
                // rethrown.
                this.activity.DeleteInstanceInternal(this);
                #region Tracing

                if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                {
                    DiagnosticUtility.Runtime.ActivityInstanceDeleted(this);
                }
                
                #endregion
            }
            catch (Exception ex)
            {
                #region Tracing
                
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.ActivityInstanceDeleteFailed(this,ex);
                }
                #endregion
                throw ex;
            }
            finally
            {
                #region Tracing

                if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                {
                    DiagnosticUtility.Runtime.StopActivityInstanceDeleteOperation();
                }

                #endregion
            }
        }

        /// <summary>
        /// The store delete runs first, so if it throws, the collection and local status stay
        /// unchanged. After it succeeds, the instance leaves the collection and becomes Deleted. It
        /// also drops its cached data and messages.
        /// </summary>
        internal void DoDelete()
        {
            try
            {
                workflowInstance.Store.DeleteActivityInstance(Id);
            
                // Se quita de la colección
                workflowInstance.ActivityInstances.Remove(this);

                // Se actualiza el estado local
                metadata.Status = ActivityInstanceStatus.Deleted;
                // From here on, SetModified, SetStateModified and Save throw.
                this.state.SetDeleted();
                data = null;
                messagesInstances = null;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Activity-specific rollback comes first, then Delete; if either step throws, the error is
        /// traced and rethrown.
        /// </summary>
        internal void Rollback()
        {
            try
            {
                this.activity.RollbackInstanceInternal(this);
                Delete();
            }
            catch (Exception ex)
            {
                #region Tracing

                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceData(TraceEventType.Error, ex);
                }
                
                #endregion
                throw ex;
            }
        }

        /// <summary>
        /// Sends the metadata to the store's rollback and only then sets the local status to
        /// RolledBack. The state object is not touched, so no save is pending afterwards.
        /// </summary>
        internal void DoRollback()
        {
            try
            {
                workflowInstance.Store.RollbackActivityInstance(metadata);
                metadata.Status = ActivityInstanceStatus.RolledBack;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Allowed only on task activities with an attached context. It records the current user as
        /// the fetcher and marks the instance Modified through SetModified, which also clears
        /// cached data and items.
        /// </summary>
        internal void Fetch()
        {
            EnsureContext();
            EnsureStatus();
            EnsureTaskOwner();
            var user = workflowInstance.Engine.GetCurrentUserWithCheck();
            metadata.FetchedById = user.UserId;
            SetModified();
        }

        /// <summary>
        /// Clears both the stored fetcher id and the cached fetcher user, then marks the instance
        /// Modified.
        /// </summary>
        internal void Return()
        {
            EnsureContext();
            EnsureStatus();
            EnsureTaskOwner();
            metadata.FetchedById = null;
            fetchedBy = null;
            SetModified();
        }

        /// <summary>
        /// Sets the fetcher to the message recipient without any context check or state change. The
        /// first access to MessagesInstances still checks status and message ownership.
        /// </summary>
        internal void OnMessageFetched(MessageInstance messageInstance)
        {
            metadata.FetchedById = messageInstance.ToId;
            this.MessagesInstances.OnFetched(messageInstance);
        }

        internal void OnMessageReturned(MessageInstance messageInstance)
        {
            metadata.FetchedById = null;
            this.MessagesInstances.OnReturn(messageInstance);
        }

        /// <summary>
        /// The next read of SourceActivityInstance reloads the source while a source id is still
        /// stored.
        /// </summary>
        internal void NotifySourceActivityInstanceRemoved()
        {
            this.sourceActivityInstance = null;
        }

        #endregion

        #region Factory methods

        internal static ActivityInstance Create(Activity activity, WorkflowInstance workflowInstance)
        {
            // Passing null is valid only for start-event activities, because the overload below
            // requires a source for every other activity.
            return Create(activity, workflowInstance, null);
        }

        /// <summary>
        /// Steps in order: validate arguments, check that the activity supports the store's
        /// persistence mode, build metadata in Created status with the resolved creator and engine
        /// time, add it to the store, then open it as new so the cache lookup is skipped.
        /// </summary>
        internal static ActivityInstance Create(Activity activity, WorkflowInstance workflowInstance, ActivityInstance sourceActivityInstance)
        {
            Guard.ArgumentNotNull("activity", activity);
            Guard.ArgumentNotNull("workflowInstance", workflowInstance);
            if (!activity.MetadataFields.IsStartEventActivity)
            {
                Guard.ArgumentNotNull("sourceActivityInstance", sourceActivityInstance);
            }

            #region Tracing

            if (DiagnosticUtility.Runtime.ShouldTraceInformation)
            {
                DiagnosticUtility.Runtime.ActivityInstanceCreating(activity);
            }

            #endregion

            WorkflowExecutionPersistenceMode mode = workflowInstance.Store.DataPersistenceMode;
            // For example, a Default-mode store with an activity that lacks
            // SupportsDefaultPersistence throws here, before any metadata is built or stored.
            if ((mode == WorkflowExecutionPersistenceMode.Default && (!activity.MetadataFields.SupportsDefaultPersistence)) ||
                (mode == WorkflowExecutionPersistenceMode.InMemory && (!activity.MetadataFields.SupportsInMemoryPersistence)))
            {
                throw ThrowUtil.ActivityDoesNotSupportTargetWorkflowInstanceStore(activity.GetType(), mode);
            }

            ActivityInstanceMetadata instanceMetadata = new ActivityInstanceMetadata();
            instanceMetadata.ActivityId = activity.Id;
            instanceMetadata.ActivityOldId = activity.OldId;
            instanceMetadata.WorkflowInstanceId = workflowInstance.Id;
            instanceMetadata.Status = ActivityInstanceStatus.Created;
            Int32 userId;
            Int32 originalUserId;
            // Picks the creator from the nearest blocking source, or from the workflow instance if
            // there is none; see ResolveCreator.
            ResolveCreator(workflowInstance, sourceActivityInstance, out userId, out originalUserId);
            instanceMetadata.CreatedById = userId;
            instanceMetadata.CreatedByOriginalId = originalUserId;
            instanceMetadata.CreatedAt = workflowInstance.Engine.GetEngineTime();
            if (sourceActivityInstance != null)
            {
                instanceMetadata.SourceActivityInstanceId = sourceActivityInstance.Id;
            }

            // The metadata goes to the store before the object is built and registered in the
            // workflow instance's collection.
            workflowInstance.Store.AddActivityInstance(instanceMetadata);

            ActivityInstance instance = Open(activity, instanceMetadata, workflowInstance, true);

            #region Tracing
            if (DiagnosticUtility.Runtime.ShouldTraceInformation)
            {
                DiagnosticUtility.Runtime.ActivityInstanceCreated(instance);
            }
            #endregion

            return instance;
        }

        internal static ActivityInstance Open(ActivityInstanceMetadata metadata, WorkflowInstance workflowInstance)
        {
            Guard.ArgumentNotNull("metadata", metadata);
            Guard.ArgumentNotNull("workflowInstance", workflowInstance);
            // Resolves the activity from the workflow definition by the stored ActivityId and
            // returns the cached instance if one exists.
            return Open(workflowInstance.Workflow.GetActivity(metadata.ActivityId), metadata, workflowInstance, false);
        }

        /// <summary>
        /// Unlike Open, this throws ActivityDoesNotExist for an unknown activity and builds a new
        /// object without checking or registering in the collection.
        /// </summary>
        internal static ActivityInstance OpenInternal(ActivityInstanceMetadata metadata, WorkflowInstance workflowInstance)
        {
            Guard.ArgumentNotNull("metadata", metadata);
            Guard.ArgumentNotNull("workflowInstance", workflowInstance);

            Activity activity = workflowInstance.Workflow.GetActivity(metadata.ActivityId);
            if (activity == null)
            {
                throw ThrowUtil.ActivityDoesNotExist(metadata.ActivityId);
            }
            return new ActivityInstance(activity, metadata, workflowInstance);
        }

        internal static ActivityInstance Open(long activityInstanceId, IWorkflowEngine engine)
        {
            ActivityInstanceMetadata metadata;
            WorkflowInstanceMetadata workflowInstanceMetadata;
            // One service call returns both the activity-instance and workflow-instance metadata;
            // a missing activity instance throws, and the workflow instance is opened before the
            // activity instance.
            engine.GetServiceWithCheck<IWorkflowExecutionInternalService>()
                  .GetActivityInstance(activityInstanceId, out metadata, out workflowInstanceMetadata);
            if (metadata == null)
            {
                throw ThrowUtil.ActivityInstanceDoesNotExist(activityInstanceId);
            }
            WorkflowInstance workflowInstance = WorkflowInstance.Open(workflowInstanceMetadata, engine);
            return Open(metadata, workflowInstance);
        }

        internal static IEnumerable<ActivityInstance> Select(ActivityInstanceSelectArguments selectArguments, IWorkflowEngine engine)
        {
            Guard.ArgumentNotNull("selectArguments", selectArguments);
            Guard.ArgumentNotNull("engine", engine);
            IEnumerable<ActivityInstanceMetadata> metadatas;
            IEnumerable<WorkflowInstanceMetadata> workflowInstancesMetadatas;
            // Queries both metadata sets at once and wraps them, with the engine, in an enumerator
            // inside a select result.
            engine
                .GetServiceWithCheck<IWorkflowExecutionInternalService>()
                .QueryActivityInstances(selectArguments, out metadatas, out workflowInstancesMetadatas);
            return new ActivityInstanceSelectResult(new ActivityInstanceEnumerator(metadatas, workflowInstancesMetadatas, engine));
        }

        /// <summary>
        /// With an InMemory store the source chain is skipped and the workflow creator is used.
        /// Otherwise the code walks back from the source to the first blocking activity and takes
        /// that instance's updater pair when both ids are set, or its creator pair when they are
        /// not. Example: new ← B (non-blocking) ← A (blocking, updated by 7, original 9) gives 7
        /// and 9.
        /// </summary>
        internal static void ResolveCreator(WorkflowInstance workflowInstance, ActivityInstance sourceActivityInstance,
            out Int32 userId, out Int32 originalUserId)
        {
            ActivityInstance source = workflowInstance.Store.DataPersistenceMode == WorkflowExecutionPersistenceMode.InMemory ? null : sourceActivityInstance;
            while (source != null)
            {
                IBlockingActivity blockingActivity = source.Activity as IBlockingActivity;
                if (blockingActivity != null && blockingActivity.IsBlocking)
                {
                    break;
                }
                source = source.UnsafeSourceActivityInstance;
            }
            if (source != null)
            {
                // Both updater ids must be present; if only one is set, the creator pair is used
                // instead.
                if (source.UpdatedById.HasValue && source.UpdatedByOriginalId.HasValue)
                {
                    userId = source.UpdatedById.Value;
                    originalUserId = source.UpdatedByOriginalId.Value;
                }
                else
                {
                    userId = source.CreatedById;
                    originalUserId = source.CreatedByOriginalId;
                }
            }
            else
            {
                // Reached when there is no source, the store is InMemory, or no blocking activity
                // appears in the chain.
                userId = workflowInstance.CreatedById;
                originalUserId = workflowInstance.CreatedByOriginalId;
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Does nothing when the instance has no source id. Otherwise it takes the sources reported
        /// by the activity, adds the given sourceInstance if it is missing from the list, and
        /// completes them all. The target status is Redirected for conditional activities and
        /// Completed for all others.
        /// </summary>
        internal static void CompleteSource(ActivityInstance instance, ActivityInstance sourceInstance)
        {
            if (instance.SourceActivityInstanceId.HasValue)
            {
                var sourceInstances = new List<ActivityInstance>(instance.GetSourceActivityInstances());
                if (sourceInstance != null && !sourceInstances.Contains(sourceInstance))
                {
                    sourceInstances.Add(sourceInstance);
                }

                var status = instance.Activity.MetadataFields.IsConditionalActivity
                             ? ActivityInstanceStatus.Redirected
                             : ActivityInstanceStatus.Completed;
                CompleteSource(sourceInstances, status);
            }
        }

        /// <summary>
        /// Called on every transition to Modified or StateModified, so cached data and disposable
        /// items never outlive a pending change.
        /// </summary>
        private void ClearState()
        {
            data = null;
            if (items != null)
            {
                foreach (Object value in items.Values)
                {
                    IDisposable disposable = value as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                items = null;
            }
        }

        /// <summary>
        /// Setters that change the stored record call this first, so changes happen only while a
        /// context is attached.
        /// </summary>
        private void EnsureContext()
        {
            if (context == null)
            {
                throw ThrowUtil.ActivityExecutionContextNotAttached(this);
            }
        }

        /// <summary>
        /// Checks the stored status, which DoDelete sets to Deleted.
        /// </summary>
        private void EnsureStatus()
        {
            if (Status == ActivityInstanceStatus.Deleted)
            {
                throw ThrowUtil.OperationOnDeletedActivityInstance(this);
            }
        }

        /// <summary>
        /// Guards DataKeyValue: only instances whose activity has a database-table data source may
        /// change their key.
        /// </summary>
        private void EnsureDataOwner()
        {
            if (!IsDataOwner)
            {
                throw ThrowUtil.ActivityDataSourceMustBeOfType(this.Activity, typeof(IDbDataTable));
            }
        }

        /// <summary>
        /// Guards the first creation of MessagesInstances.
        /// </summary>
        private void EnsureMessageOwner()
        {
            if (!IsMessageOwner)
            {
                throw ThrowUtil.ActivityMustBeOfType(this.Activity, typeof(IMessageActivity));
            }
        }

        /// <summary>
        /// Guards Fetch and Return, which apply only to task activities.
        /// </summary>
        private void EnsureTaskOwner()
        {
            if (!IsTaskOwner)
            {
                throw ThrowUtil.ActivityMustBeOfType(this.Activity, typeof(ITaskActivity));
            }
        }

        /// <summary>
        /// For an existing record, an instance already cached in the workflow instance's collection
        /// is returned as is. A new object is added to the collection and then read back by Id, so
        /// the caller receives whatever the collection holds for that Id.
        /// </summary>
        private static ActivityInstance Open(Activity activity, ActivityInstanceMetadata metadata, WorkflowInstance workflowInstance, Boolean isNew)
        {
            Guard.ArgumentNotNull("activity", activity);
            Guard.ArgumentNotNull("metadata", metadata);
            Guard.ArgumentNotNull("workflowInstance", workflowInstance);

            if (!isNew)
            {
                ActivityInstance instance = workflowInstance.ActivityInstances.GetCachedItem(metadata.Id);
                if (instance != null) return instance;
            }

            // Se crea la actividad
            ActivityInstance newInstance = new ActivityInstance(activity, metadata, workflowInstance);

            // Se extrae el objecto del caché (opcional)
            workflowInstance.ActivityInstances.Add(newInstance);
            return workflowInstance.ActivityInstances.GetItem(newInstance.Id);
        }


        /// <summary>
        /// Acts only on Executed sources, or on Redirected sources when the target is Completed. It
        /// sets the status directly, saves right away, raises the completed event and recurses into
        /// that source's own sources. Once a source has been set to the target status it no longer
        /// matches, so visiting it again does nothing. Example: two Executed sources in a chain
        /// both become Completed.
        /// </summary>
        private static void CompleteSource(IEnumerable<ActivityInstance> sourceInstances,
                                           ActivityInstanceStatus status)
        {
            foreach (ActivityInstance sourceInstance in sourceInstances)
            {
                if (sourceInstance.Status == ActivityInstanceStatus.Executed ||
                    (sourceInstance.Status == ActivityInstanceStatus.Redirected && status == ActivityInstanceStatus.Completed))
                {
                    sourceInstance.metadata.Status = status;
                    // Does not need an attached context; if the source is already Modified it
                    // stays Modified, and a Deleted source throws here.
                    sourceInstance.state.SetStateModified();
                    sourceInstance.Save();
                    sourceInstance.Activity.OnInstanceCompletedInternal(new ActivityInstanceEventArgs(sourceInstance));
                    CompleteSource(sourceInstance.GetSourceActivityInstances(), status);
                }
            }
        }

        #endregion

        #region ActivityInstanceState (class)

        /// <summary>
        /// HasChanges tells Save whether to write. SetModified asks for a full update,
        /// SetStateModified for a state-only update. Implementations move the owner to a new state
        /// object rather than keeping flags.
        /// </summary>
        private interface IActivityInstanceState
        {
            Boolean HasChanges { get; }
            void SetModified();
            void SetStateModified();
            void SetDeleted();
            void Save();
        }

        /// <summary>
        /// Pending full update. Its constructor stamps UpdatedById, UpdatedByOriginalId and
        /// UpdatedAt from the current user and engine time at the moment of transition, so later
        /// changes before Save do not stamp again.
        /// </summary>
        private class ModifiedActivityInstanceState : IActivityInstanceState
        {
            private readonly ActivityInstance activityInstance;

            internal ModifiedActivityInstanceState(ActivityInstance activityInstance)
            {
                this.activityInstance = activityInstance;
                IWorkflowEngine engine = activityInstance.workflowInstance.Engine;
                AuthenticatedUser user = engine.GetCurrentUserWithCheck();
                ActivityInstanceMetadata instanceMetadata = activityInstance.metadata;
                instanceMetadata.UpdatedById = user.UserId;
                instanceMetadata.UpdatedByOriginalId = user.OriginalUserId;
                instanceMetadata.UpdatedAt = engine.GetEngineTime();
                this.activityInstance.ClearState();
            }

            #region IInstanceState Members

            public Boolean HasChanges
            {
                get { return true; }
            }

            /// <summary>
            /// A full update already covers any further change, so the state stays as it is.
            /// </summary>
            public void SetModified()
            {
                
            }

            /// <summary>
            /// A state-only change is included in the full update, so no downgrade happens.
            /// </summary>
            public void SetStateModified()
            {
                
            }

            public void SetDeleted()
            {
                activityInstance.state = new DeletedActivityInstanceState(activityInstance);
            }

            /// <summary>
            /// Writes the whole record, passing the activity's ForcePersistence flag, then returns
            /// to Empty.
            /// </summary>
            public void Save()
            {
                activityInstance.workflowInstance.Store.UpdateActivityInstance(activityInstance.metadata,
                                                                  activityInstance.activity.ForcePersistence);
                activityInstance.state = new EmptyActivityInstanceState(activityInstance);
            }

            #endregion
        }

        /// <summary>
        /// Pending update of state fields only; it does not stamp the updater.
        /// </summary>
        private class StateModifiedActivityInstanceState : IActivityInstanceState
        {
            private readonly ActivityInstance activityInstance;

            internal StateModifiedActivityInstanceState(ActivityInstance activityInstance)
            {
                this.activityInstance = activityInstance;
                this.activityInstance.ClearState();
            }

            #region IInstanceState Members

            public Boolean HasChanges
            {
                get { return true; }
            }

            /// <summary>
            /// Upgrades to a full update; the Modified constructor then stamps the updater and
            /// time.
            /// </summary>
            public void SetModified()
            {
                activityInstance.state = new ModifiedActivityInstanceState(activityInstance);
            }

            public void SetStateModified()
            {
                
            }

            public void SetDeleted()
            {
                activityInstance.state = new DeletedActivityInstanceState(activityInstance);
            }

            public void Save()
            {
                // Writes only the state fields through UpdateActivityInstanceState, then returns
                // to Empty.
                activityInstance.workflowInstance.Store.UpdateActivityInstanceState(activityInstance.metadata);
                activityInstance.state = new EmptyActivityInstanceState(activityInstance);
            }

            #endregion
        }

        /// <summary>
        /// Final state: HasChanges is true so ActivityInstance.Save reaches Save here, and every
        /// modification or save throws.
        /// </summary>
        private class DeletedActivityInstanceState : IActivityInstanceState
        {
            private readonly ActivityInstance activityInstance;

            public DeletedActivityInstanceState(ActivityInstance activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            #region IInstanceState Members

            public Boolean HasChanges
            {
                get { return true; }
            }

            public void SetModified()
            {
                throw ThrowUtil.OperationOnDeletedActivityInstance(activityInstance);
            }

            public void SetStateModified()
            {
                throw ThrowUtil.OperationOnDeletedActivityInstance(activityInstance);
            }

            /// <summary>
            /// Deleting again has no further effect.
            /// </summary>
            public void SetDeleted()
            {
                
            }

            public void Save()
            {
                throw ThrowUtil.OperationOnDeletedActivityInstance(activityInstance);
            }

            #endregion
        }

        /// <summary>
        /// Nothing pending: ActivityInstance.Save returns early, and the two modification calls
        /// move to Modified or StateModified.
        /// </summary>
        private class EmptyActivityInstanceState : IActivityInstanceState
        {
            private readonly ActivityInstance activityInstance;

            public EmptyActivityInstanceState(ActivityInstance activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            #region IInstanceState Members
            
            public Boolean HasChanges
            {
                get { return false; }
            }

            public void SetModified()
            {
                activityInstance.state = new ModifiedActivityInstanceState(activityInstance);
            }

            public void SetStateModified()
            {
                activityInstance.state = new StateModifiedActivityInstanceState(activityInstance);
            }

            public void SetDeleted()
            {
                activityInstance.state = new DeletedActivityInstanceState(activityInstance);
            }

            public void Save()
            {

            }

            #endregion
        }

        #endregion
    }
}
