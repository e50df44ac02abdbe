namespace SelleZo.Sequence.Messaging
{
    using System;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Represents a reminder related to a particular task instance.
    /// </summary>
    /// <remarks>
    /// Use the instance of this class to    
    /// easily define reminder or obtain status of the existing one - 
    /// e.g. when was the reminder e-mail sent.
    /// </remarks>
    public sealed class TaskReminderInstance
    {
        /// <summary>
        /// The cached metadata.
        /// </summary>
        private TaskReminderInstanceMetadata data;

        /// <summary>
        /// The engine.
        /// </summary>
        private IWorkflowEngine engine;

        /// <summary>
        /// The is modified state.
        /// </summary>
        private bool isModified;

        /// <summary>
        /// The task with which current reminder is associated.
        /// </summary>
        private readonly TaskInstance relatedTaskInstance;

        /// <summary>
        /// The message instance.
        /// </summary>
        private MessageInstance messageInstance;        

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskReminderInstance"/> class.
        /// </summary>
        /// <param name="data">The instance data.</param>
        /// <param name="relatedTaskInstance">The related task instance.</param>
        private TaskReminderInstance(TaskReminderInstanceMetadata data, TaskInstance relatedTaskInstance)
        {
            // The metadata object is kept by reference, so every property setter writes straight
            // into it and Save persists the same object.
            this.data = data;
            this.relatedTaskInstance = relatedTaskInstance;
            // The engine is taken from the task so that services are resolved against the task's
            // own engine rather than the global runtime.
            this.engine = relatedTaskInstance.Engine;
        }
        
        /// <summary>
        /// Gets or sets the date on which the reminder should be sent.
        /// </summary>
        /// <value>The reminder due date.</value>
        /// <exception cref="System.InvalidOperationException">
        ///         <list type="bullet">
        ///             <item>
        ///				    Thrown when this instance is <see cref="IsReadOnly">Read-Only</see>
        ///             </item>
        ///             <item>
        ///				    Thrown when <see cref="Status"/> equals to <see cref="TaskReminderStatus.Deleted"/>.
        ///             </item>
        ///         </list>
        /// </exception>
        public DateTime DueDate
        {
            get
            {
                return data.DueDate;
            }
            set
            {
                ValidateState();
                data.DueDate = value;
                SetModified();
            }
        }
        
        /// <summary>
        /// Gets or sets the reminder modes (delivery channels).
        /// </summary>
        /// <value>The reminder modes.</value>
        /// <exception cref="System.InvalidOperationException">
        ///         <list type="bullet">
        ///             <item>
        ///				    Thrown when this instance is <see cref="IsReadOnly">Read-Only</see>
        ///             </item>
        ///             <item>
        ///				    Thrown when <see cref="Status"/> equals to <see cref="TaskReminderStatus.Deleted"/>.
        ///             </item>
        ///         </list>
        /// </exception>
        public TaskReminderMode Mode
        {
            get
            {
                return data.Mode;
            }
            set
            {
                ValidateState();
                data.Mode = value;
                SetModified();
            }
        }
        
        /// <summary>
        /// Gets the id of the task with which the current reminder is associated.
        /// </summary>
        public long RelatedTaskInstanceId
        {
            get { return relatedTaskInstance.Id; }
        }

        /// <summary>
        /// Gets the reference to the task with which the current reminder is associated.
        /// </summary>
        public TaskInstance RelatedTaskInstance
        {
            get { return relatedTaskInstance; }
        }

        /// <summary>
        /// Gets the id of the message instance of this reminder.
        /// </summary>
        public long? MessageInstanceId
        {
            get { return data.MessageInstanceId; }
            private set { data.MessageInstanceId = value; }
        }

        /// <summary>
        /// Gets the reference to the message instance of this reminder.
        /// </summary>
        public MessageInstance MessageInstance
        {
            get
            {
                // The message instance is loaded lazily and cached; Save clears both the id and
                // the cache so a stale message is never returned.
                if (this.MessageInstanceId.HasValue && messageInstance == null)
                {
                    this.messageInstance = engine.GetServiceWithCheck<IMessagingService>().GetMessageInstance(this.MessageInstanceId.Value);
                }

                return this.messageInstance;
            }
        }
        
        /// <summary>
        /// Gets the status of the reminder message.
        /// </summary>
        public TaskReminderStatus Status
        {
            get
            {
                return data.Status;
            }
            private set
            {
                data.Status = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current <see cref="TaskReminderInstance"/> is immutable.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // This task is read-only if the related task instance represents a completed task.
                return this.relatedTaskInstance.IsCompleted;                
            }
        }

        /// <summary>
        /// Initializes the reminder instance using the previously defined reminder or default values.
        /// </summary>        
        public void InitializeWithDefaults()
        {
            ValidateState();

            // The user's previous reminder supplies the default delivery mode; InboxAndEmail is
            // used only when the user has never defined one.
            var lastDefinedRiminder = this.engine.GetServiceWithCheck<IMessagingInternalService>().GetLastDefinedTaskReminderInstanceOfUser(this.data.UserId);
            if (lastDefinedRiminder != null)
            {
                // Assigning through the property runs ValidateState and SetModified, so
                // initializing defaults marks the reminder as modified and Save will persist it.
                this.Mode = lastDefinedRiminder.Mode;
            }
            else
            {
                this.Mode = TaskReminderMode.InboxAndEmail;
            }

            var engineTime = this.engine.GetEngineTime();
            var taskDueDate = this.relatedTaskInstance.DueDate;
            // A task without a due date counts as DateTime.MinValue here and falls through to the
            // fallback branch, as does a due date already in the past.
            if (taskDueDate.GetValueOrDefault() > engineTime)
            {
                this.DueDate = this.relatedTaskInstance.DueDate.Value;
            }
            else
            {
                // The fallback is noon of the next day in engine time, e.g. an engine time of
                // 14:30 on the 5th gives 12:00 on the 6th.
                this.DueDate = engineTime.AddDays(1).Date.AddHours(12);
            }
        }

        /// <summary>
        /// Saves all changes made to the current <see cref="TaskReminderInstance"/>.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        ///         <list type="bullet">
        ///             <item>
        ///				    Thrown when this instance is <see cref="IsReadOnly">Read-Only</see>
        ///             </item>
        ///             <item>
        ///				    Thrown when <see cref="Status"/> equals to <see cref="TaskReminderStatus.Deleted"/>.
        ///             </item>
        ///         </list>
        /// </exception>
        public void Save()
        {
            ValidateState();

            // Saving without any property change is a no-op, and the status is not reset to
            // Pending in that case.
            if (isModified)
            {
                var messagingService = this.engine.GetServiceWithCheck<IMessagingInternalService>();

                // Every save puts the reminder back to Pending, so an edited reminder is queued
                // again even if it was already sent.
                this.Status = TaskReminderStatus.Pending;
                // Value is read without a check, so this throws if the task metadata has no
                // workflow or activity instance id.
                messagingService.CreateOrUpdateTaskReminderInstance(this.data, this.relatedTaskInstance.Metadata.WorkflowInstanceId.Value, this.relatedTaskInstance.Metadata.ActivityInstanceId.Value);

                // Invalidate cache
                this.MessageInstanceId = null;
                this.messageInstance = null;

                isModified = false;
            }
        }

        /// <summary>
        /// Deletes the current <see cref="TaskReminderInstance"/>.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        ///				    Thrown when this instance is <see cref="IsReadOnly">Read-Only</see>.
        /// </exception>
        public void Delete()
        {
            ValidateState();

            // A reminder still in Created status was never saved, so there is no stored row to
            // delete and only the local status changes.
            if (this.Status != TaskReminderStatus.Created)
            {
                this.engine.GetServiceWithCheck<IMessagingInternalService>().DeleteTaskReminderInstance(this.RelatedTaskInstanceId, this.relatedTaskInstance.ActivityInstanceId.Value, this.data.UserId);
            }

            // After this, ValidateState rejects every further change or save on this instance.
            Status = TaskReminderStatus.Deleted;
        }

        /// <summary>
        /// Gets an instance of the <see cref="TaskReminderInstance"/> class associated to the current user for the given <paramref name="messageInstanceId"/>.
        /// </summary>
        public static TaskReminderInstance GetInstance(long messageInstanceId)
        {
            // OriginalUserId is used, so the lookup stays tied to the original user rather than
            // any user being acted for.
            return GetInstance(messageInstanceId, WorkflowRuntime.Engine.GetCurrentUserWithCheck().OriginalUserId);
        }

        /// <summary>
        /// Gets an instance of the <see cref="TaskReminderInstance"/> class associated to the given user for the given <paramref name="messageInstanceId"/>.
        /// </summary>
        internal static TaskReminderInstance GetInstance(long messageInstanceId, int userId)
        {
            IWorkflowEngine engine = WorkflowRuntime.Engine;

            var data = engine.GetServiceWithCheck<IMessagingInternalService>().GetTaskReminderInstanceByMessageInstance(messageInstanceId, userId);
            if (data != null)
            {
                // The related task is loaded through the message service by its id because only
                // the reminder metadata is known at this point.
                var relatedTaskInstance = engine.GetServiceWithCheck<IMessagingService>().GetMessageInstance<TaskInstance>(data.RelatedTaskInstanceId);
                return new TaskReminderInstance(data, relatedTaskInstance);
            }
            return null;
        }

        /// <summary>
        /// Gets an instance of the <see cref="TaskReminderInstance"/> class associated to the current user for the given <paramref name="taskInstance"/>.
        /// </summary>
        /// <param name="taskInstance">
        /// The task instance for which the <see cref="TaskReminderInstance"/> associated to the current user should be returned.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <paramref name="taskInstance"/> is <see langword="null" />.
        /// </exception>
        /// <returns>Instance of the <see cref="TaskReminderInstance"/> class or <see langword="null" /> if none was found.</returns>
        internal static TaskReminderInstance GetInstance(TaskInstance taskInstance)
        {
            Guard.ArgumentNotNull(nameof(taskInstance), taskInstance);

            var engine = taskInstance.Engine;
            int currentUserId = engine.GetCurrentUserWithCheck().OriginalUserId;

            return GetInstance(taskInstance, currentUserId);
        }

        internal static TaskReminderInstance GetInstance(TaskInstance taskInstance, int userId)
        {
            Guard.ArgumentNotNull(nameof(taskInstance), taskInstance);

            var data = taskInstance.Engine.GetServiceWithCheck<IMessagingInternalService>().GetTaskReminderInstance(taskInstance.Id, userId);

            if (data != null)
            {
                return new TaskReminderInstance(data, taskInstance);
            }

            return null;
        }

        /// <summary>
        /// Gets an instance of the <see cref="TaskReminderInstance"/> class associated to the current user for the given <paramref name="taskInstance"/>. 
        /// If no instance available one is created.
        /// </summary>
        /// <param name="taskInstance">
        /// The task instance for which the <see cref="TaskReminderInstance"/> associated to the current user should be returned.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <paramref name="taskInstance"/> is <see langword="null" />.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Thrown when <paramref name="taskInstance"/> is <see cref="TaskInstance.IsCompleted">completed</see>.
        /// </exception>
        /// <returns>Instance of the <see cref="TaskReminderInstance"/> class.</returns>
        internal static TaskReminderInstance CreateInstance(TaskInstance taskInstance)
        {
            Guard.ArgumentNotNull(nameof(taskInstance), taskInstance);

            var engine = taskInstance.Engine;
            int currentUserId = engine.GetCurrentUserWithCheck().OriginalUserId;

            return CreateInstance(taskInstance, currentUserId);
        }

        internal static TaskReminderInstance CreateInstance(TaskInstance taskInstance, int userId)
        {
            Guard.ArgumentNotNull(nameof(taskInstance), taskInstance);

            // Completed tasks are rejected here because the resulting instance would be read-only
            // and could never be saved.
            if (taskInstance.IsCompleted)
            {
                throw ThrowUtil.TaskReminderCannotBeCreatedForCompletedTask();
            }

            var engine = taskInstance.Engine;

            var reminderData = new TaskReminderInstanceMetadata
            {
                Status = TaskReminderStatus.Created,
                RelatedTaskInstanceId = taskInstance.Id,
                UserId = userId,
                CreatedAt = engine.GetEngineTime(),
            };
            // UpdatedAt starts equal to CreatedAt so a new record never has an unset update time.
            reminderData.UpdatedAt = reminderData.CreatedAt;

            return new TaskReminderInstance(reminderData, taskInstance);
        }

        /// <summary>
        /// Validates whether the state of current instance is neither <see cref="IsReadOnly">Read-Only</see>
        /// nor <see cref="TaskReminderStatus.Deleted"/>).
        /// Throws <see cref="System.InvalidOperationException"/> if validation fails.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        ///         <list type="bullet">
        ///             <item>
        ///				    Thrown when this instance is <see cref="IsReadOnly">Read-Only</see>
        ///             </item>
        ///             <item>
        ///				    Thrown when <see cref="Status"/> equals to <see cref="TaskReminderStatus.Deleted"/>.
        ///             </item>
        ///         </list>
        /// </exception>
        private void ValidateState()
        {
            // Deleted counts as read-only, so a deleted instance cannot be revived by setting
            // properties.
            if (IsReadOnly || this.Status == TaskReminderStatus.Deleted)
            {
                throw ThrowUtil.OperationOnReadOnlyItem();
            }
        }

        /// <summary>
        /// Sets the modified flag.
        /// </summary>
        private void SetModified()
        {
            // Only the first change in a save cycle stamps UpdatedAt; later changes before Save
            // keep that time.
            if (!isModified)
            {
                isModified = true;
                this.data.UpdatedAt = this.engine.GetEngineTime();
            }
        }
    }
}
