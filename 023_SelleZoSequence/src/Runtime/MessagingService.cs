/*
 * Turns message and task definitions into stored message instances and keeps their state
 * afterwards. CreateInstances evaluates the subject, body, hyperlink, importance, headers and
 * attachments once against the workflow and activity instances, then writes one metadata record
 * per recipient through the data provider. Every write reads its timestamp from the engine clock,
 * and each instance it creates is also added to the activity instance's in-memory
 * MessagesInstances list. Recall removes instances from that same list, and
 * CreateRecipientBreadCrumbs rebuilds the breadcrumbs from it, so the list must stay in step with
 * the store. The public fetch and return calls are delegated to the TaskInstance itself. The
 * explicit internal members carry out the store updates and raise TaskFetched and TaskReturned.
 */
namespace SelleZo.Sequence.Runtime
{
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Providers;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;

    /// <summary>
    /// The messaging service that the engine hands out for <see cref="IMessagingService"/> and
    /// <see cref="IMessagingInternalService"/>: it turns the messages and tasks that activities
    /// send into message instances, one for each recipient, and keeps their read, open, fetch and
    /// return state, their recipient breadcrumbs and the task reminders, all through the
    /// <see cref="IMessagingDataProvider"/> of the engine's persistence section.
    /// </summary>
    public class MessagingService : WorkflowEngineService, IMessagingService, IMessagingInternalService
    {
        /// <summary>
        /// Raised by OnTaskFetched, with the fetched task instance in the event arguments, to every
        /// handler subscribed on this service.
        /// </summary>
        public event EventHandler<TaskFetchReturnEventArgs> TaskFetched;
        public event EventHandler<TaskFetchReturnEventArgs> TaskReturned;

        /// <summary>
        /// Looked up from the engine on every access rather than cached. Methods that make several
        /// store calls copy it into a local once.
        /// </summary>
        IMessagingDataProvider Provider
        {
            get { return this.Engine.GetDataProviderWithCheck<IMessagingDataProvider>(); }
        }

        #region Reading and state

        public MessageInstance GetMessageInstance(long messageInstanceId)
        {
            // A store with no row for the id gives null here rather than an exception.
            // MessageInstance.Open builds the object the caller sees from the stored metadata.
            MessageInstanceMetadata metadata = this.Provider.GetMessageInstance(messageInstanceId);
            return metadata == null ? null : MessageInstance.Open(metadata, this.Engine);
        }

        public T GetMessageInstance<T>(long messageInstanceId) where T : MessageInstance
        {
            // The "as" cast makes a missing id and an instance of another type look the same: both
            // return null. GetTaskInstanceWithCheck depends on this.
            return GetMessageInstance(messageInstanceId) as T;
        }

        /// <summary>
        /// Stores a message instance built elsewhere; the store gives it its id.
        /// </summary>
        public void Send(MessageInstance messageInstance)
        {
            Guard.ArgumentNotNull("messageInstance", messageInstance);
            // Only the metadata row is written here. Attachments, activity links and due dates are
            // whatever the caller already put on the instance.
            this.Provider.CreateMessageInstance(messageInstance.Metadata);
        }

        public void MarkAsRead(long messageInstanceId)
        {
            this.Provider.UpdateReadStatus(messageInstanceId, true);
        }

        public void MarkAsUnread(long messageInstanceId)
        {
            this.Provider.UpdateReadStatus(messageInstanceId, false);
        }

        public void CloseMessageInstance(long messageInstanceId)
        {
            // The close time comes from the engine clock, not from the machine clock.
            this.Provider.CloseMessageInstance(messageInstanceId, this.Engine.GetEngineTime());
        }

        public void OpenMessageInstance(long messageInstanceId)
        {
            this.Provider.OpenMessageInstance(messageInstanceId);
        }

        IEnumerable<MessageInstanceMetadata> IMessagingInternalService.GetMessageInstances(long activityInstanceId)
        {
            return this.Provider.GetMessageInstances(activityInstanceId);
        }

        IEnumerable<MessageAttachmentInstanceMetadata> IMessagingInternalService.GetMessageAttachmentInstances(MessageInstance messageInstance)
        {
            return this.Provider.GetMessageAttachmentInstances(messageInstance);
        }

        void IMessagingInternalService.LoadMessageAttachmentInstanceContent(MessageAttachmentInstanceMetadata data)
        {
            this.Provider.LoadMessageAttachmentInstanceContent(data);
        }

        #endregion

        #region Sending

        public MessageInstance AddMessageInstance(WorkflowInstance workflowInstance, ActivityInstance activityInstance, RecipientCreationResult recipient, Message message)
        {
            // CreateInstances returns one instance per recipient, so a one-element array always
            // gives exactly one, and First cannot fail.
            return AddMessageInstances(workflowInstance, activityInstance, new[] { recipient }, message).First();
        }

        public ICollection<MessageInstance> AddMessageInstances(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IEnumerable<RecipientCreationResult> recipients, Message message)
        {
            Guard.ArgumentNotNull("recipients", recipients);
            Guard.ArgumentNotNull("message", message);

            // CalculateSenderId is implemented explicitly, so it can only be reached through the
            // interface cast.
            int fromId = ((IMessagingInternalService)this).CalculateSenderId(workflowInstance, activityInstance, message);
            return CreateInstances(workflowInstance, activityInstance, recipients, fromId, message);
        }

        MessageInstance IMessagingInternalService.AddMessageInstance(RecipientCreationResult recipient, int fromId, Message message)
        {
            // With no workflow or activity instance, expressions are evaluated against nulls and
            // the instance is linked to no activity. A task's due date is then counted from the
            // current engine time.
            return CreateInstances(null, null, new[] { recipient }, fromId, message).First();
        }

        void IMessagingInternalService.AddMessageInstances(IEnumerable<RecipientCreationResult> recipients, int fromId, Message message)
        {
            CreateInstances(null, null, recipients, fromId, message);
        }

        /// <summary>
        /// The message content is worked out once for the send; each recipient gets its own
        /// message instance, and all of them share one group of attachments.
        /// </summary>
        ICollection<MessageInstance> CreateInstances(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IEnumerable<RecipientCreationResult> recipients, int fromId, Message message)
        {
            // Checked again because the internal entry points reach this method without going
            // through AddMessageInstances and its guard.
            Guard.ArgumentNotNull("message", message);
            IMessagingDataProvider provider = this.Provider;
            // One timestamp serves the whole send, so every recipient's CreatedAt is identical and
            // every due date is counted from the same instant.
            DateTime now = this.Engine.GetEngineTime();
            AuthenticatedUser currentUser = this.Engine.GetCurrentUser();

            // Evaluated once for all recipients, so every instance of a send carries the same
            // text. An absent or empty expression yields null.
            string subject = Evaluate<string>(message.Subject, workflowInstance, activityInstance);
            string body = Evaluate<string>(message.Body, workflowInstance, activityInstance);
            string hyperlink = Evaluate<string>(message.Hyperlink, workflowInstance, activityInstance);
            MessageImportance importance = message.Importance;
            // The condition can only raise the importance to High. When it is false, the message's
            // own importance stays as it is.
            if (message.ImportantCondition != null && Evaluate<bool>(message.ImportantCondition.HighCondition, workflowInstance, activityInstance))
                importance = MessageImportance.High;

            // Headers stay null when they are disabled, which is distinct from an enabled but
            // empty dictionary. Assigning through the indexer means a repeated header name keeps
            // its last value.
            Dictionary<string, object> headers = null;
            if (message.EnableHeaders)
            {
                headers = new Dictionary<string, object>();
                foreach (MessageHeader header in message.Headers)
                    headers[header.Name] = Evaluate<object>(header.Value, workflowInstance, activityInstance);
            }

            // Attachments are built before the recipient loop, so their expressions run once per
            // send rather than once per recipient.
            List<IMessageAttachmentInfo> attachments = new List<IMessageAttachmentInfo>();
            if (message.EnableAttachments)
            {
                foreach (MessageAttachment attachment in message.Attachments)
                    attachments.AddRange(attachment.CreateAttachments(workflowInstance, activityInstance) ?? Enumerable.Empty<IMessageAttachmentInfo>());
                if (message.CompressAttachments)
                    attachments = new List<IMessageAttachmentInfo> { Compress(message.CompressedFileName, attachments) };
            }
            // The group id is generated only when there is something to store. Otherwise
            // Guid.Empty goes on every instance next to HasAttachments false.
            Guid attachmentGroupId = attachments.Count > 0 ? Guid.NewGuid() : Guid.Empty;

            // A Task message produces MessageType.Task and gets a due date and reminder settings.
            // Any other message becomes a Notification.
            Task task = message as Task;
            var result = new List<MessageInstance>();
            bool attachmentsStored = false;

            foreach (RecipientCreationResult recipient in recipients)
            {
                // The same headers dictionary object is shared by every recipient's metadata.
                // Culture is the UI culture of the calling thread.
                var data = new MessageInstanceMetadata
                {
                    ToId = recipient.UserId,
                    Email = recipient.Email,
                    OrganizationId = recipient.OrganizationId,
                    MessageBehaviorType = recipient.MessageBehaviorType,
                    AutoFetch = recipient.AutoFetch,
                    WorkflowInstanceId = workflowInstance != null ? workflowInstance.Id : (long?)null,
                    ActivityInstanceId = activityInstance != null ? activityInstance.Id : (long?)null,
                    MessageType = task != null ? MessageType.Task : MessageType.Notification,
                    Importance = importance,
                    CreatedAt = now,
                    Subject = subject,
                    Body = body,
                    Hyperlink = hyperlink,
                    MessageMode = message.Mode,
                    FromId = fromId,
                    Format = message.Format,
                    CustomType = message.CustomType,
                    Headers = headers,
                    HasAttachments = attachments.Count > 0,
                    AttachmentGroupId = attachmentGroupId,
                    Culture = Thread.CurrentThread.CurrentUICulture,
                    MessageTemplateName = message.MessageTemplate,
                };

                // A recipient that carries its own creator ids and source keeps them. Otherwise
                // the current user is the creator, or the sender id when nobody is signed in, and
                // the source is the message's.
                if (recipient.UseCreationProperties)
                {
                    data.CreatedById = recipient.CreatedById;
                    data.CreatedByOriginalId = recipient.CreatedByOriginalId;
                    data.Source = recipient.Source;
                }
                else
                {
                    data.CreatedById = currentUser != null ? currentUser.UserId : fromId;
                    data.CreatedByOriginalId = currentUser != null ? currentUser.OriginalUserId : fromId;
                    data.Source = message.Source;
                }

                if (task != null)
                {
                    // Example: with FromActivityInstanceCreationDate, an activity instance created
                    // at 09:00 and a send at 11:00, the due date counts from 09:00. Without an
                    // activity instance it counts from 11:00.
                    DateTime from = task.DueDateCalculationOptions == TaskDueDateCalculationOptions.FromActivityInstanceCreationDate && activityInstance != null
                        ? activityInstance.CreatedAt
                        : now;
                    data.DueDate = CalculateDueDate(task, from, workflowInstance, activityInstance, recipient);
                    data.HasReminder = task.HasReminder;
                    data.RemindBefore = task.RemindBefore;
                }

                // The store assigns data.Id here, and the attachment rows below need that id, so
                // this write must come first.
                provider.CreateMessageInstance(data);

                // Attachment rows are written once and point at the first recipient's instance.
                // The other instances carry only the same AttachmentGroupId and HasAttachments.
                if (!attachmentsStored)
                {
                    foreach (IMessageAttachmentInfo attachment in attachments)
                    {
                        provider.CreateMessageAttachmentInstance(new MessageAttachmentInstanceMetadata
                        {
                            Id = Guid.NewGuid(),
                            MessageInstanceId = data.Id,
                            ActivityInstanceId = data.ActivityInstanceId,
                            AttachmentGroupId = attachmentGroupId,
                            FileName = attachment.FileName,
                            ContentType = attachment.ContentType,
                            ContentLength = attachment.ContentLength,
                            Content = attachment.Content,
                        });
                    }
                    attachmentsStored = true;
                }

                // Adding the instance to the activity's list lets breadcrumbs and recalls find it
                // later. Without an activity instance it is only returned.
                MessageInstance messageInstance = MessageInstance.Open(data, this.Engine, activityInstance);
                if (activityInstance != null)
                    activityInstance.MessagesInstances.Add(messageInstance);
                result.Add(messageInstance);
            }

            return result;
        }

        /// <summary>
        /// The due date is the task's due date expression read as a count of its time unit after
        /// <paramref name="from"/>, or the date the expression gives. Counted in working time, the
        /// hours and minutes are those of the recipient's business calendar and the days and weeks
        /// its working days; months and years, and a recipient without a calendar, are counted
        /// on the plain dates.
        /// </summary>
        DateTime? CalculateDueDate(Task task, DateTime from, WorkflowInstance workflowInstance, ActivityInstance activityInstance, RecipientCreationResult recipient)
        {
            // The due-date expression is invoked directly. A missing expression, a null result or
            // DBNull all mean the task has no due date.
            object value = task.DueDate == null ? null : task.DueDate.Invoke(workflowInstance, activityInstance);
            if (value == null || value is DBNull)
                return null;
            if (value is DateTime)
                return (DateTime)value;

            // Numbers and numeric strings are read with the invariant culture. Example: "2.5"
            // becomes 2.5 whatever the thread culture is.
            double count = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            // The calendar is looked up only when the task counts working time. A null calendar
            // sends every unit to the plain-date switch below.
            SelleZo.Sequence.Globalization.BusinessCalendar calendar = task.UseWorkingTime ? GetCalendar(recipient) : null;
            if (calendar != null)
            {
                switch (task.DueDateTimeUnit)
                {
                    // Days and weeks are truncated. Example: 2.7 days becomes 2 working days, and
                    // 2 weeks in a calendar with 5 working days becomes 10 working days. Hours and
                    // minutes keep their fractions.
                    case TimeUnit.Day: return calendar.AddWorkingDays(from, (int)count);
                    case TimeUnit.Week: return calendar.AddWorkingDays(from, (int)count * calendar.WorkingDaysInWeek);
                    case TimeUnit.Hour: return calendar.AddWorkingTime(from, TimeSpan.FromHours(count));
                    case TimeUnit.Minute: return calendar.AddWorkingTime(from, TimeSpan.FromMinutes(count));
                }
            }

            // Months and years always end up here, as does every unit when there is no calendar.
            switch (task.DueDateTimeUnit)
            {
                // Plain days keep their fractions. Example: 1.5 days adds 36 hours.
                case TimeUnit.Day: return from.AddDays(count);
                case TimeUnit.Week: return from.AddDays(count * 7);
                // Months and years are truncated. Example: 1.5 months adds one month.
                case TimeUnit.Month: return from.AddMonths((int)count);
                case TimeUnit.Year: return from.AddYears((int)count);
                case TimeUnit.Hour: return from.AddHours(count);
                case TimeUnit.Minute: return from.AddMinutes(count);
                // Any other time unit gives no due date.
                default: return null;
            }
        }

        /// <summary>
        /// The business calendar of the person a task's due date is counted for: the one the
        /// recipient comes with, else the user's own; null when there is none.
        /// </summary>
        SelleZo.Sequence.Globalization.BusinessCalendar GetCalendar(RecipientCreationResult recipient)
        {
            Guid calendarId = recipient.CalendarId;
            // A user id of 0 is never looked up. Such a recipient has a calendar only when it
            // brings one itself.
            if (calendarId == Guid.Empty && recipient.UserId != 0)
            {
                User user = this.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(recipient.UserId);
                if (user != null)
                    calendarId = user.CalendarId;
            }
            return calendarId == Guid.Empty ? null : SelleZo.Sequence.Globalization.BusinessCalendar.GetCalendar(calendarId, this.Engine);
        }

        static T Evaluate<T>(Expressions.SqExpression expression, WorkflowInstance workflowInstance, ActivityInstance activityInstance)
        {
            // An expression whose text is empty counts as absent. The result is default(T): null
            // for strings, false for the importance condition, and 0 for a custom sender.
            if (expression == null || expression.ToString().Length == 0)
                return default(T);
            return expression.Invoke<T>(workflowInstance, activityInstance);
        }

        /// <summary>
        /// The attachments as one zip file named after the message's compressed file name (with
        /// ".zip"), as the e-mail activity sends them: each attachment is a part named by its file
        /// name, spaces as underscores.
        /// </summary>
        static IMessageAttachmentInfo Compress(string compressedFileName, IEnumerable<IMessageAttachmentInfo> attachments)
        {
            using (var zip = new MemoryStream())
            {
                using (Package package = Package.Open(zip, FileMode.Create))
                {
                    foreach (IMessageAttachmentInfo attachment in attachments)
                    {
                        // Example: "my file.pdf" becomes the part "/my_file.pdf". Two attachments
                        // whose names match after the replacement make CreatePart throw.
                        Uri partUri = PackUriHelper.CreatePartUri(new Uri(attachment.FileName.Replace(" ", "_"), UriKind.Relative));
                        using (Stream part = package.CreatePart(partUri, "application/octet-stream", CompressionOption.Normal).GetStream())
                            part.Write(attachment.Content, 0, attachment.Content.Length);
                    }
                }

                // The zip bytes are read only after the package has been disposed, so everything
                // the package writes on closing is included.
                byte[] content = zip.ToArray();
                return new ExpressionMessageAttachment.MessageAttachmentInfo
                {
                    FileName = compressedFileName + ".zip",
                    ContentType = "application/zip",
                    ContentLength = content.Length,
                    Content = content
                };
            }
        }

        /// <summary>
        /// The sender the message names: the creator of the activity instance or of the workflow
        /// instance, the workflow's owner, or the user a custom expression gives; by default the
        /// current user, else the activity instance's creator.
        /// </summary>
        int IMessagingInternalService.CalculateSenderId(WorkflowInstance workflowInstance, ActivityInstance activityInstance, Message message)
        {
            // Each named mode falls through to the default path below when the instance it needs
            // is missing.
            switch (message.SenderMode)
            {
                case MessageSenderMode.ActivityInstanceCreator:
                    if (activityInstance != null)
                        return activityInstance.CreatedById;
                    break;
                case MessageSenderMode.WorkflowInstanceCreator:
                    if (workflowInstance != null)
                        return workflowInstance.CreatedById;
                    break;
                case MessageSenderMode.WorkflowInstanceOwner:
                    if (workflowInstance != null)
                        return workflowInstance.OwnedById;
                    break;
                case MessageSenderMode.Custom:
                    // The custom expression's value is returned as it is, even when it is 0.
                    return Evaluate<int>(message.Sender, workflowInstance, activityInstance);
            }

            // Fallback order: the current user, then the activity instance's creator, then 0 when
            // neither exists.
            AuthenticatedUser user = this.Engine.GetCurrentUser();
            if (user != null)
                return user.UserId;
            return activityInstance != null ? activityInstance.CreatedById : 0;
        }

        #endregion

        #region Recipients

        /// <summary>
        /// The store picks the least loaded of the candidates; the candidates for that user are
        /// returned, or none when the store picks nobody.
        /// </summary>
        public IEnumerable<RecipientCreationResult> CalculateLoadBalancingRecipients(IEnumerable<RecipientCreationResult> recipients)
        {
            Guard.ArgumentNotNull("recipients", recipients);
            // The candidates are listed once because they are read twice: once to build the XML
            // and once to filter the result.
            var candidates = recipients.ToList();
            if (candidates.Count == 0)
                return candidates;

            // Example: candidates for users 5, 5 and 9 give <recipients><recipient
            // id="5"/><recipient id="9"/></recipients>, since each id is sent only once.
            var ids = new XDocument(new XElement("recipients",
                candidates.Select(r => r.UserId).Distinct().Select(id => new XElement("recipient", new XAttribute("id", id)))));
            int? chosen = this.Provider.CalculateLoadBalancingRecipient(ids);

            // Every candidate for the chosen user is kept, including duplicates with different
            // e-mail or organization values. A null choice gives an empty list.
            return candidates.Where(r => chosen.HasValue && r.UserId == chosen.Value).ToList();
        }

        IEnumerable<RecipientCreationResult> IMessagingInternalService.CreateDepartmentRecipient(int departmentId, EscalationLevel escalationLevel, int organizationRoleId, bool loadBalancing)
        {
            // The escalation level goes to the store as a byte.
            return this.Provider.CreateDepartmentRecipient(departmentId, (byte)escalationLevel, organizationRoleId, loadBalancing);
        }

        IEnumerable<RecipientCreationResult> IMessagingInternalService.CreateObsRoleRecipient(ObsRoleRecipient recipient)
        {
            return this.Provider.CreateObsRoleRecipient(recipient);
        }

        IEnumerable<RecipientCreationResult> IMessagingInternalService.GetRecipientsFromRecipientBreadCrumbs(long activityInstanceId)
        {
            return this.Provider.GetRecipientsFromRecipientBreadCrumbs(activityInstanceId);
        }

        /// <summary>
        /// Replaces the breadcrumbs of the activity instance with one for each of its message
        /// instances, so that its recipients can be rebuilt later.
        /// </summary>
        void IMessagingInternalService.CreateRecipientBreadCrumbs(ActivityInstance activityInstance)
        {
            Guard.ArgumentNotNull("activityInstance", activityInstance);
            IMessagingDataProvider provider = this.Provider;

            // Clearing first means that calling this again replaces the breadcrumbs rather than
            // adding a second set.
            provider.ClearRecipientBreadCrumbs(activityInstance.Id);
            foreach (MessageInstance messageInstance in activityInstance.MessagesInstances)
            {
                // Each breadcrumb keeps the recipient's addressing and creator fields, the same
                // fields a RecipientCreationResult carries.
                provider.AddRecipientBreadCrumb(activityInstance.WorkflowInstance.Id, activityInstance.Id, messageInstance.ToId,
                    messageInstance.OrganizationId, messageInstance.Email, messageInstance.MessageBehaviorType,
                    messageInstance.CreatedById, messageInstance.CreatedByOriginalId, messageInstance.Source);
            }
        }

        /// <summary>
        /// Recalls the activity instance's messages to the recipients of the set; the callback
        /// gets the recalled instances.
        /// </summary>
        void IMessagingInternalService.RecallMessageInstances(ActivityInstance activityInstance, RecipientSet recipientToRecall, RecallMessageCallBack callBack, object state)
        {
            // The recall is finished in the store and in the activity's list before the callback
            // runs.
            var recalled = Recall(activityInstance, recipientToRecall);
            if (callBack != null)
                callBack(recalled, state);
        }

        /// <summary>
        /// Recalls the messages of the recipients of the set, hands them to the callback, then
        /// sends the given message to its own recipients.
        /// </summary>
        void IMessagingInternalService.ReassignMessageInstances(ActivityInstance activityInstance, Message message, RecipientSet recipientToRecall, ReassignMessageCallBack callBack, object state)
        {
            Guard.ArgumentNotNull("message", message);
            // Recalling first lets the callback see the recalled instances before
            // CreateMessageInstances adds the new ones to the activity's list.
            var recalled = Recall(activityInstance, recipientToRecall);
            if (callBack != null)
                callBack(recalled, state);

            message.CreateMessageInstances(activityInstance);
        }

        ReadOnlyCollection<MessageInstance> Recall(ActivityInstance activityInstance, RecipientSet recipientToRecall)
        {
            Guard.ArgumentNotNull("activityInstance", activityInstance);
            Guard.ArgumentNotNull("recipientToRecall", recipientToRecall);

            WorkflowInstance workflowInstance = activityInstance.WorkflowInstance;
            // The recipient set is resolved again at recall time against the current workflow and
            // activity instances. Only the resulting user ids are used.
            var userIds = new HashSet<int>(recipientToRecall.Recipients
                .SelectMany(r => r.CreateRecipients(workflowInstance, activityInstance, this.Engine))
                .Select(r => r.UserId));

            // Only instances in the activity's in-memory list are matched, and only by ToId.
            var toRecall = activityInstance.MessagesInstances.Where(m => userIds.Contains(m.ToId)).ToList();

            IMessagingDataProvider provider = this.Provider;
            AuthenticatedUser user = this.Engine.GetCurrentUser();
            // The recaller recorded in the store is the current user, or the activity instance's
            // creator when nobody is signed in.
            int recallerId = user != null ? user.UserId : activityInstance.CreatedById;
            DateTime now = this.Engine.GetEngineTime();

            foreach (MessageInstance messageInstance in toRecall)
            {
                // Instances sent to an organization are recalled by organization, without a
                // recaller or time. All others record the recaller, subject, body and engine time.
                if (messageInstance.OrganizationId != 0)
                    provider.RecallMessageInstanceOrganization(messageInstance.Id, messageInstance.OrganizationId);
                else
                    provider.RecallMessageInstance(messageInstance.Id, recallerId, messageInstance.Subject, messageInstance.Body, now);
            }

            // The in-memory list changes only after every store call has returned. A store failure
            // part-way leaves the list as it was.
            activityInstance.MessagesInstances.RemoveRange(toRecall);
            return new ReadOnlyCollection<MessageInstance>(toRecall);
        }

        #endregion

        #region Tasks

        void IMessagingInternalService.UpdateTaskInstance(MessageInstanceMetadata metadata)
        {
            this.Provider.UpdateTaskInstance(metadata);
        }

        public void FetchTaskInstance(long taskInstanceId)
        {
            FetchTaskInstance(GetTaskInstanceWithCheck(taskInstanceId));
        }

        /// <summary>
        /// The task hands itself out: the store records the fetch and the task's activity
        /// instance and this service's listeners are told.
        /// </summary>
        public void FetchTaskInstance(TaskInstance taskInstance)
        {
            Guard.ArgumentNotNull("taskInstance", taskInstance);
            taskInstance.Fetch();
        }

        public void ReturnTaskInstance(long taskInstanceId)
        {
            ReturnTaskInstance(GetTaskInstanceWithCheck(taskInstanceId));
        }

        public void ReturnTaskInstance(TaskInstance taskInstance)
        {
            Guard.ArgumentNotNull("taskInstance", taskInstance);
            taskInstance.Return();
        }

        TaskInstance GetTaskInstanceWithCheck(long taskInstanceId)
        {
            TaskInstance taskInstance = GetMessageInstance<TaskInstance>(taskInstanceId);
            // The same exception covers an id with no row and an id whose instance is not a task.
            if (taskInstance == null)
                throw new ArgumentException("No task instance has the id " + taskInstanceId + ".", "taskInstanceId");
            return taskInstance;
        }

        void IMessagingInternalService.FetchTaskInstance(TaskInstance taskInstance)
        {
            // The call reads .Value on the task's activity instance id, so it throws for a task
            // created without an activity instance.
            this.Provider.FetchTaskInstance(taskInstance.ActivityInstanceId.Value, taskInstance.Id);
        }

        /// <summary>
        /// The returned task goes back to the queue and the other instances that the fetch took
        /// out of it are put back.
        /// </summary>
        void IMessagingInternalService.ReturnTaskInstance(ActivityInstance activityInstance, TaskInstance taskInstance)
        {
            IMessagingDataProvider provider = this.Provider;
            // The task is returned to the queue first; then the instances its fetch took out are
            // restored.
            provider.ReturnTaskInstance(activityInstance.Id, taskInstance.Id);
            provider.UpdateReturnedTaskInstances(taskInstance.Id);
        }

        void IMessagingInternalService.OnTaskFetched(TaskInstance taskInstance)
        {
            // The handler is copied into a local so that an unsubscribe between the null check and
            // the call cannot leave a null delegate.
            EventHandler<TaskFetchReturnEventArgs> handler = this.TaskFetched;
            if (handler != null)
                handler(this, new TaskFetchReturnEventArgs(taskInstance));
        }

        void IMessagingInternalService.OnTaskReturned(TaskInstance taskInstance)
        {
            EventHandler<TaskFetchReturnEventArgs> handler = this.TaskReturned;
            if (handler != null)
                handler(this, new TaskFetchReturnEventArgs(taskInstance));
        }

        #endregion

        #region Task reminders

        TaskReminderInstanceMetadata IMessagingInternalService.GetTaskReminderInstanceByMessageInstance(long messageInstanceId, int userId)
        {
            return this.Provider.GetTaskReminderInstanceByMessageInstance(messageInstanceId, userId);
        }

        TaskReminderInstanceMetadata IMessagingInternalService.GetTaskReminderInstance(long taskInstanceId, int userId)
        {
            return this.Provider.GetTaskReminderInstance(taskInstanceId, userId);
        }

        TaskReminderInstanceMetadata IMessagingInternalService.GetLastDefinedTaskReminderInstanceOfUser(int userId)
        {
            return this.Provider.GetLastDefinedTaskReminderInstanceOfUser(userId);
        }

        /// <summary>
        /// A new reminder is created now; an existing one keeps its creation time. The reminder's
        /// breadcrumb for the activity instance is replaced with the saved state.
        /// </summary>
        void IMessagingInternalService.CreateOrUpdateTaskReminderInstance(TaskReminderInstanceMetadata taskReminderInstance, long workflowInstanceId, long activityInstanceId)
        {
            Guard.ArgumentNotNull("taskReminderInstance", taskReminderInstance);
            IMessagingDataProvider provider = this.Provider;
            DateTime now = this.Engine.GetEngineTime();

            // The existing reminder is looked up by task instance and user only to carry its
            // CreatedAt forward. The same update call then saves both new and existing reminders.
            TaskReminderInstanceMetadata existing = provider.GetTaskReminderInstance(taskReminderInstance.RelatedTaskInstanceId, taskReminderInstance.UserId);
            taskReminderInstance.CreatedAt = existing != null ? existing.CreatedAt : now;
            taskReminderInstance.UpdatedAt = now;
            provider.UpdateTaskReminderInstance(taskReminderInstance);

            // Deleting before adding leaves exactly one breadcrumb per activity instance and user.
            provider.DeleteTaskReminderInstanceBreadCrumbs(activityInstanceId, taskReminderInstance.UserId);
            provider.AddTaskReminderInstanceBreadCrumbs(workflowInstanceId, activityInstanceId, taskReminderInstance);
        }

        void IMessagingInternalService.UpdateTaskReminderInstance(TaskReminderInstanceMetadata taskReminderInstance)
        {
            Guard.ArgumentNotNull("taskReminderInstance", taskReminderInstance);
            // Only UpdatedAt is set here. CreatedAt is saved as the caller left it.
            taskReminderInstance.UpdatedAt = this.Engine.GetEngineTime();
            this.Provider.UpdateTaskReminderInstance(taskReminderInstance);
        }

        void IMessagingInternalService.DeleteTaskReminderInstance(long taskInstanceId, long activityInstanceId, int userId)
        {
            IMessagingDataProvider provider = this.Provider;
            // The reminder and its breadcrumbs for that activity instance and user are removed
            // together.
            provider.DeleteTaskReminderInstance(taskInstanceId, userId);
            provider.DeleteTaskReminderInstanceBreadCrumbs(activityInstanceId, userId);
        }

        IEnumerable<TaskReminderInstanceMetadata> IMessagingInternalService.GetTaskReminderInstancesFromBreadCrumbs(long activityInstanceId)
        {
            // The current engine time is passed to the store together with the activity instance
            // id.
            return this.Provider.GetTaskReminderInstancesFromBreadCrumbs(activityInstanceId, this.Engine.GetEngineTime());
        }

        IEnumerable<TaskReminderInstanceMetadata> IMessagingInternalService.GetTaskReminderInstancesForBreadCrumbs(long activityInstanceId)
        {
            return this.Provider.GetTaskReminderInstancesForBreadCrumbs(activityInstanceId, this.Engine.GetEngineTime());
        }

        #endregion
    }
}
