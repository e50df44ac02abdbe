/*
 * Wraps a task message around its metadata: most properties read straight from Metadata, while the
 * queue behavior, the updating users and the activity data table are resolved on first use and
 * cached. Save and Complete stamp the current user and engine time, then persist through the
 * messaging service. Complete also sets the completion time and logs the completion the first time
 * only. Fetch and Return move a queue task between the unfetched and fetched states of its
 * activity instance. They act only while the owning workflow is neither completed nor aborted.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.SettingsObjects;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Conditions;
using SelleZo.Sequence.Messaging.Serialization;

namespace SelleZo.Sequence.Messaging
{
    public sealed class TaskInstance : MessageInstance
    {
        /// <summary>
        /// Created on the first IsQueue read from the type named by the message behavior type, then
        /// reused.
        /// </summary>
        private ITaskBehavior taskBehavior;
        private IUserInfo updatedBy;
        private IUserInfo updatedByOriginalUser;
        private ActivityDataTable data;
        internal TaskInstance(MessageInstanceMetadata metadata, IWorkflowEngine engine)
            : base(metadata, engine)
        {
        }

        internal TaskInstance(MessageInstanceMetadata metadata, IWorkflowEngine engine, ActivityInstance activityInstance)
            : base(metadata, engine, activityInstance)
        {
        }


        [Obsolete]
        public byte QueueType => Metadata.QueueType;

        public bool IsQueue
        {
            get
            {
                if (taskBehavior == null)
                {
                    MessageBehaviorType type = SelleZo.Sequence.Messaging.MessageBehaviorType.GetMessageBehaviorType(Engine, this.MessageBehaviorType);
                    taskBehavior = TypeSystem.CreateInstance<ITaskBehavior>(System.Type.GetType(type.Type));
                }
                // The null check keeps IsQueue false instead of throwing when no behavior instance
                // was created.
                return taskBehavior != null && taskBehavior.IsQueue;
            }
        }

        public DateTime? DueDate => Metadata.DueDate;

        [Obsolete]
        public bool HasReminder => Metadata.HasReminder;

        [Obsolete]
        public DateTime? RemindDate => DueDate.HasValue ? DueDate.Value.AddSeconds(Metadata.RemindBefore) : (DateTime?)null;


        public DataKey DataKeyValue
        {
            get => Metadata.KeyValue;
            set
            {
                // Rejects null and requires an attached activity context before the key is
                // changed.
                Guard.ArgumentNotNull("value", value);
                EnsureContext();
                Metadata.KeyValue = value;
            }
        }

        public bool IsCompleted => Metadata.CompletedAt != null;


        public DateTime? CompletedAt => Metadata.CompletedAt;

        public DateTime? UpdatedAt => Metadata.UpdatedAt;


        public int? UpdatedById => Metadata.UpdatedById;

        public IUserInfo UpdatedBy
        {
            get
            {
                // The user is looked up only when an ID is recorded. After that the cached object
                // is returned without checking the ID again.
                if (updatedBy == null)
                    if (UpdatedById != null)
                        updatedBy = Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(UpdatedById.Value);
                return updatedBy;
            }
        }

        public int? UpdatedByOriginalId => Metadata.UpdatedByOriginalId;

        public IUserInfo UpdatedByOriginalUser
        {
            get
            {
                if (updatedByOriginalUser == null)
                    if (UpdatedByOriginalId != null)
                        updatedByOriginalUser = Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(UpdatedByOriginalId.Value);
                return updatedByOriginalUser;
            }
        }
        internal ActivityDataTable Data
        {
            get
            {
                // Stays null when there is no data key. Otherwise it is built once and filled
                // using the key's values as a dictionary.
                if (data == null && DataKeyValue != null)
                {
                    this.data = GetActivityDataTable(this);
                    this.data.LoadDataTable(DataKeyValue.ToDictionary());
                }
                return data;
            }
        }

        public void Complete() => Save(true);

        public void Save() => Save(false);

        #region Activity execution only
        /// <summary>
        /// Outside a running workflow this does nothing. Inside one, a task that is not a queue
        /// task, or one already fetched, throws.
        /// </summary>
        public void Fetch()
        {
            if (ActivityInstance != null
                && ActivityInstance.WorkflowInstance.Status != WorkflowInstanceStatus.Completed
                && ActivityInstance.WorkflowInstance.Status != WorkflowInstanceStatus.Aborted)
            {
                // A FetchedById of null or 0 both mean the task is not held by anyone.
                if (IsQueue && (ActivityInstance.FetchedById == null || ActivityInstance.FetchedById == 0))
                {
                    IMessagingInternalService service = Engine.GetServiceWithCheck<IMessagingInternalService>();
                    service.FetchTaskInstance(this);
                    ActivityInstance.OnMessageFetched(this);
                    try
                    {
                        // This runs after the fetch is stored and the activity is notified. Its
                        // errors are only traced, so a failing handler does not undo the fetch.
                        service.OnTaskFetched(this);
                    }
                    catch (Exception ex)
                    {
                        if (DiagnosticUtility.Runtime.ShouldTraceError)
                        {
                            DiagnosticUtility.Runtime.TraceErrorData(ex);
                        }
                    }
                }
                else
                {
                    throw ThrowUtil.TaskCannotBeFetched();
                }
            }
        }

        /// <summary>
        /// Mirrors Fetch: it requires a queue task that is currently fetched, and otherwise throws
        /// while the workflow is running.
        /// </summary>
        public void Return()
        {
            if (ActivityInstance != null
                && ActivityInstance.WorkflowInstance.Status != WorkflowInstanceStatus.Completed
                && ActivityInstance.WorkflowInstance.Status != WorkflowInstanceStatus.Aborted)
            {
                if (IsQueue && (ActivityInstance.FetchedById != null && ActivityInstance.FetchedById != 0))
                {
                    IMessagingInternalService service = Engine.GetServiceWithCheck<IMessagingInternalService>();
                    service.ReturnTaskInstance(ActivityInstance, this);
                    ActivityInstance.OnMessageReturned(this);
                    try
                    {
                        // As in Fetch, handler errors are traced and swallowed after the return
                        // has been stored.
                        service.OnTaskReturned(this);
                    }
                    catch (Exception ex)
                    {
                        if (DiagnosticUtility.Runtime.ShouldTraceError)
                        {
                            DiagnosticUtility.Runtime.TraceErrorData(ex);
                        }
                    }
                }
                else
                {
                    throw ThrowUtil.TaskCannotBeReturned();
                }
            }
        }
        #endregion Activity execution only

        /// <summary>
        /// The updater stamps are written on every call, whether or not the task completes.
        /// </summary>
        private void Save(bool setCompleted)
        {
            AuthenticatedUser user = Engine.GetCurrentUser();
            Metadata.UpdatedById = user.UserId;
            Metadata.UpdatedByOriginalId = user.OriginalUserId;
            Metadata.UpdatedAt = Engine.GetEngineTime();
            // Completing an already completed task keeps its original CompletedAt and writes no
            // log entry, so only the first completion is recorded.
            bool completing = setCompleted && !IsCompleted;
            if (completing)
            {
                Metadata.CompletedAt = Engine.GetEngineTime();
            }
            var service = Engine.GetServiceWithCheck<IMessagingInternalService>();
            // The log entry below is written only after the metadata update returns, so an
            // exception there means no completion is logged.
            service.UpdateTaskInstance(Metadata);

            // The completion goes to the instance's activity log, credited to the user completing it.
            if (completing && ActivityInstance != null)
            {
                ActivityInstance.LogAction("TaskCompleted", user.UserId, user.OriginalUserId, Metadata.CompletedAt.Value, ActivityInstance.ActivityId);
            }
        }

        private void EnsureContext()
        {
            if (ActivityInstance == null || ActivityInstance.Context == null)
            {
                // Both the activity instance and its execution context must exist before
                // DataKeyValue can be changed.
                throw ThrowUtil.ActivityExecutionContextNotAttached(ActivityInstance);
            }
        }

        private static ActivityDataTable GetActivityDataTable(TaskInstance taskInstance)
        {
            // The activity must be an OperationalActivity whose data source is a database table
            // definition. Otherwise these casts throw InvalidCastException.
            OperationalActivity operational = (OperationalActivity)taskInstance.ActivityInstance.Activity;
            return new ActivityDataTable(taskInstance.ActivityInstance, (DbTableDataSourceDefinition)operational.DataSource);
        }
    }
}
