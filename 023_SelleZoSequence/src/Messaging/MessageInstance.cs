/*
 * Wraps a stored message record and exposes its fields as read-only properties. Related users, the
 * activity and workflow instances and the attachments are loaded on first access through services
 * obtained from the workflow engine, and each result is kept in a field. The static Open methods
 * are the factory: they first try to reuse a message already cached on a resolved workflow's
 * activity, then build a plain message or a TaskInstance according to the message type. Permission
 * queries are delegated to a WorkflowAuthorizationContext built from the owning activity's
 * workflow.
 */
namespace SelleZo.Sequence.Messaging
{
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections.Generic;

    public class MessageInstance
    {
        /// <summary>
        /// Assigned only in the constructor and backs almost every property below.
        /// </summary>
        MessageInstanceMetadata metadata;
        /// <summary>
        /// This and the following reference fields are lazy caches where null means not loaded yet,
        /// so a lookup that returns null is repeated on the next access.
        /// </summary>
        IUserInfo to;
        IUserInfo from;
        ActivityInstance activityInstance;
        WorkflowInstance workflowInstance;
        IUserInfo createdBy;
        MessageAttachmentInstanceCollection attachments;

        readonly IWorkflowEngine engine;

        internal MessageInstance(MessageInstanceMetadata metadata, IWorkflowEngine engine) : this(metadata, engine, null)
        {
        }

        /// <summary>
        /// The activity instance is optional. When it is given, SetActivityInstance throws unless
        /// its Id matches the activity id stored in the metadata.
        /// </summary>
        internal MessageInstance(MessageInstanceMetadata metadata, IWorkflowEngine engine, ActivityInstance activityInstance)
        { 
            Guard.ArgumentNotNull("metadata", metadata);
            Guard.ArgumentNotNull("engine", engine);

            this.metadata = metadata;
            this.engine = engine;

            if(activityInstance != null)
            {
                SetActivityInstance(activityInstance);
            }
        }

        public long Id
        {
            get { return metadata.Id; }
        }

        internal MessageInstanceMetadata Metadata
        { 
            get { return metadata; }
        }

        #region Participants

        public int ToId
        {
            get { return metadata.ToId; }
        }

        public IUserInfo To
        {
            get
            {
                if(to == null)
                {
                    // Resolves the recipient from ToId through the engine's IObsService and keeps
                    // it for later reads.
                    to = Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(ToId);
                }

                return to;
            }
        }

        public int FromId
        {
            get { return metadata.FromId; }
        }

        public IUserInfo From
        {
            get
            {
                if(from == null)
                {
                    // Same lazy lookup as To, keyed by FromId.
                    from = Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(FromId);
                }

                return from;
            }
        }
        #endregion

        #region Activity & Workflow
        public long? ActivityInstanceId
        {
            get { return metadata.ActivityInstanceId; }
        }

        public ActivityInstance ActivityInstance
        {
            get
            {
                // A message whose metadata has no activity id returns null here on every access,
                // without calling the execution service.
                if(activityInstance == null)
                {
                    if(metadata.ActivityInstanceId.HasValue)
                    {
                        // Fetched by the stored id; the result is then linked back to this
                        // message.
                        activityInstance = Engine.GetServiceWithCheck<IWorkflowExecutionService>().GetActivityInstance(metadata.ActivityInstanceId.Value);

                        // To avoid a second round trip to the database.
                        activityInstance.MessagesInstances.Add(this);
                    }
                }

                return activityInstance;
            }
        }

        public long? WorkflowInstanceId
        {
            get { return metadata.WorkflowInstanceId; }
        }

        public WorkflowInstance WorkflowInstance
        {
            get
            {
                if (workflowInstance == null)
                {
                    // The check is on the workflow id alone, so a message with an activity id but
                    // no workflow id still yields null.
                    if (metadata.WorkflowInstanceId.HasValue)
                    {
                        // Prefers the activity's own workflow, reusing or triggering the activity
                        // lookup above, and falls back to fetching the workflow by id only when
                        // there is no activity.
                        workflowInstance = (ActivityInstance != null)
                                           ? ActivityInstance.WorkflowInstance
                                           : Engine.GetServiceWithCheck<IWorkflowExecutionService>().GetWorkflowInstance(metadata.WorkflowInstanceId.Value);

                    }
                }
            
                return workflowInstance;
            }
        }
        #endregion

        #region Content

        public string Subject
        {
            get { return metadata.Subject; }
        }

        public string Body
        {
            get { return metadata.Body; }
        }

        public string Email
        {
            get { return metadata.Email; }
        }

        public MessageType MessageType
        {
            get { return metadata.MessageType; }
        }

        public MessageImportance Importance
        {
            get { return metadata.Importance; }
        }
        
        public MessageMode MessageMode
        {
            get { return metadata.MessageMode; }
        }

        public bool IsRead
        {
            get { return metadata.IsRead; }
        }
        #endregion
        #region Misc
        public virtual string FormLink
        {
            get { return metadata.FormLink; }
        }

        public virtual string Hyperlink
        {
            get { return metadata.Hyperlink; }
        }
        #endregion
        #region Creation
        public DateTime CreatedAt
        {
            get { return metadata.CreatedAt; }
        }

        public int CreatedById
        {
            get { return metadata.CreatedById; }
        }

        public IUserInfo CreatedBy
        {
            get 
            { 
                if(createdBy == null)
                {
                    // Resolves the creator from CreatedById through the IObsService, like To and
                    // From.
                    createdBy = Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(CreatedById);
                }

                return createdBy; 
            }
        }
        #endregion

        public int OrganizationId
        {
            get { return metadata.OrganizationId; }
        }

        public SendStatus SendStatus
        {
            get { return metadata.SendStatus; }
        }

        public int SendRetries
        {
            get { return metadata.SendRetries; }
        }

        public Guid MessageBehaviorType
        {
            get { return Metadata.MessageBehaviorType; }
        }

        public Dictionary<string, object> Headers
        {
            get { return Metadata.Headers; }
        }

        public MessageFormat Format
        {
            get { return Metadata.Format; }
        }

        public bool HasAttachments
        {
            get{ return Metadata.HasAttachments; }
        }

        public MessageAttachmentInstanceCollection Attachments
        {
            get 
            {
                // Callers get null, not an empty collection, when the metadata reports no
                // attachments.
                if(!HasAttachments) { return null; }

                if(attachments == null)
                {
                    // Created once, bound to this message and the engine, and reused afterwards.
                    attachments = new MessageAttachmentInstanceCollection(this, Engine);
                }

                return attachments;
            }
        }

        public Guid CustomType
        {
            get { return Metadata.CustomType; }
        }

        public bool IsClosed
        {
            // A message counts as closed as soon as it has a completion time.
            get { return metadata.CompletedAt.HasValue; }
        }

        public MessageSource Source
        {
            get { return metadata.Source; }
        }

        public string MessageTemplateName
        {
            get { return metadata.MessageTemplateName; }
        }

        protected internal IWorkflowEngine Engine
        {
            get { return engine; }
        }

        internal Guid AttachmentGroupId
        {
            get { return metadata.AttachmentGroupId; }
        }

        internal int CreatedByOriginalId
        {
            get { return metadata.CreatedByOriginalId; }
        }

        /// <summary>
        /// Closes the current messsage instance.
        /// </summary>
        public void Close()
        {
            // Skips the service call for a message already completed according to the loaded
            // metadata.
            if(!IsClosed)
            {
                Engine.GetServiceWithCheck<IMessagingService>().CloseMessageInstance(Id);
            }
        }

        public ActivityPermissionAccess GetPermissionAccess()
        {
            // With no owning activity the default value is returned, because access is derived
            // from the activity's workflow.
            var access = default(ActivityPermissionAccess);
            if(ActivityInstance != null)
            {
                // Builds the authorization context from the workflow with the one-argument Create
                // and asks it for this message's access.
                access = WorkflowAuthorizationContext.Create(ActivityInstance.WorkflowInstance)
                                                     .GetMessagePermissionAccess(this);
            }
           
            return access;
        }

        /// <summary>
        /// Gets the <see cref="ActivityPermissionAccess"/> that user, identified by <paramref name="userId"/>,
        /// has over this message.
        /// </summary>
        /// <param name="userId">User id.</param>
        /// <returns>An <see cref="ActivityPermissionAccess"/> instance.</returns>
        public ActivityPermissionAccess GetPermissionAccess(int userId)
        {
            // Same flow as the parameterless overload, but the context is created for the given
            // userId.
            var access = default(ActivityPermissionAccess);
            if (ActivityInstance != null)
            {
                access = WorkflowAuthorizationContext.Create(ActivityInstance.WorkflowInstance, userId)
                                                     .GetMessagePermissionAccess(this);
            }

            return access;
        }

        internal void SetActivityInstance(ActivityInstance activityInstance)
        {
            // A null activity raises an argument error before any id comparison.
            Guard.ArgumentNotNull("activityInstance", activityInstance);

            // Example: metadata activity id 42 and an activity with Id 42 are linked; an Id of 43,
            // or metadata with no activity id, throws.
            if(metadata.ActivityInstanceId.HasValue && 
                metadata.ActivityInstanceId.Value == activityInstance.Id)
            {
                this.activityInstance = activityInstance;
            }
            else
            {
                throw ThrowUtil.MessageInstanceDoesNotBelongToActivityInstance(this, activityInstance);
            }
        }

        internal static MessageInstance Open(MessageInstanceMetadata metadata, IWorkflowEngine engine)
        {
            // Passing null lets Open try the cache before building a new instance.
            return Open(metadata, engine, null);
        }

        internal static MessageInstance Open(MessageInstanceMetadata metadata, IWorkflowEngine engine, ActivityInstance activityInstance)
        {
            MessageInstance messageInstance = null;

            // First look for it in the cache.
            if (activityInstance == null && metadata.ActivityInstanceId.HasValue && metadata.WorkflowInstanceId.HasValue)
            {
                // A null result means the workflow is not resolved in the synchronization context,
                // so building falls through to a new instance.
                var workflowInstance = WorkflowInstanceSynchronizationContext.GetResolvedWorkflowInstance(metadata.WorkflowInstanceId.Value, engine);
                if (workflowInstance != null)
                {
                    // A cached activity found here is kept in the local variable and passed to the
                    // new instance even when the message itself is not cached.
                    activityInstance = workflowInstance.ActivityInstances.GetCachedItem(metadata.ActivityInstanceId.Value);
                    if (activityInstance != null)
                    {
                        // Cached messages are matched by both message id and organization id.
                        messageInstance = activityInstance.MessagesInstances.GetCachedItem(metadata.Id, metadata.OrganizationId);
                        if (messageInstance != null) { return messageInstance; }
                    }
                }
            }

            // Only Notification and Task build an instance; any other message type makes Open
            // return null.
            switch (metadata.MessageType)
            {
                case MessageType.Notification: messageInstance = new MessageInstance(metadata, engine, activityInstance); break;
                // Task messages get the TaskInstance subclass, which receives the same metadata,
                // engine and activity.
                case MessageType.Task: messageInstance = new TaskInstance(metadata, engine, activityInstance); break;
            }

            return messageInstance;
        }
    }
}
