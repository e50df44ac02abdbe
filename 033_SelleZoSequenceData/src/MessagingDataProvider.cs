using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Services.Query;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Class MessagingDataProvider is the abstract base class that represents the data access methods for 
    /// <see cref="SelleZo.Sequence.Messaging.MessageInstance">MessageInstances</see>.
    /// Implements the <see cref="SelleZo.Sequence.Providers.IMessagingDataProvider" />
    /// </summary>
    /// <seealso cref="SelleZo.Sequence.Providers.IMessagingDataProvider" />
    internal abstract class MessagingDataProvider : IMessagingDataProvider, IDataProvider
    {
        private DataProvider provider;
        /// <summary>
        /// Gets the <see cref="DataProvider" /> associated with this instance.
        /// </summary>
        /// <value>The <see cref="DataProvider" /> associated with this instance.</value>
        protected DataProvider Provider
        {
            get { return provider; }
        }

        /// <summary>
        /// Initialize the DataProvider.
        /// </summary>
        /// <param name="config">Configuration parameters.</param>
        public void Initialize(NameValueCollection config)
        {
            provider = DataProviderFactory.Create(config);
        }

        /// <summary>
        /// Get message instance by identifier.
        /// </summary>
        /// <param name="messageInstanceId">The message instance identifier.</param>
        /// <returns>The <see cref="MessageInstanceMetadata"/> of the message instance.</returns>
        public abstract MessageInstanceMetadata GetMessageInstance(long messageInstanceId);

        /// <summary>
        /// Adds a new message instance.
        /// </summary>
        /// <param name="activityInstance">The activity instance.</param>
        /// <returns>The inserted message instance.</returns>
        public abstract MessageInstance AddMessageInstance(ActivityInstance activityInstance);

        /// <summary>
        /// Update read status of message instance
        /// </summary>
        /// <param name="messageInstanceId">Message instance identifier</param>
        /// <param name="isRead">Whether message by message instance identifier is read</param>
        public abstract void UpdateReadStatus(long messageInstanceId, bool isRead);

        /// <summary>
        /// Closes the message instance.
        /// </summary>
        /// <param name="messageInstanceId">The message instance identifier.</param>
        /// <param name="completionDate">The completion date.</param>
        public abstract void CloseMessageInstance(long messageInstanceId, DateTime completionDate);

        /// <summary>
        /// Reopens the message instance.
        /// </summary>
        /// <param name="messageInstanceId">The message instance identifier.</param>
        public abstract void OpenMessageInstance(long messageInstanceId);

        /// <summary>
        /// Creates the department recipient.
        /// </summary>
        /// <param name="departmentId">The department id.</param>
        /// <param name="escalationLevel">The escalation level.</param>
        /// <param name="organizationRoleId">The organization role id.</param>
        /// <param name="loadBalancing">The load balancing.</param>
        /// <returns></returns>
        public abstract IEnumerable<RecipientCreationResult> CreateDepartmentRecipient(int departmentId, byte escalationLevel, int organizationRoleId, bool loadBalancing);

        /// <summary>
        /// Creates the OBS role recipient.
        /// </summary>
        /// <param name="recipient">The recipient.</param>
        /// <returns></returns>
        [Obsolete]
        public abstract IEnumerable<RecipientCreationResult> CreateObsRoleRecipient(ObsRoleRecipient recipient);

        /// <summary>
        /// Creates the message instance.
        /// </summary>
        /// <param name="data">The message metadata.</param>
        public abstract void CreateMessageInstance(MessageInstanceMetadata data);

        /// <summary>
        /// Creates the message attachment instance.
        /// </summary>
        /// <param name="data">The message instance metadata.</param>
        public abstract void CreateMessageAttachmentInstance(MessageAttachmentInstanceMetadata data);

        /// <summary>
        /// Gets the message instances.
        /// </summary>
        /// <param name="activityInstanceId">The activity instance id.</param>
        /// <returns></returns>
        public abstract IEnumerable<MessageInstanceMetadata> GetMessageInstances(long activityInstanceId);

        /// <summary>
        /// Gets the message attachment instances.
        /// </summary>
        /// <param name="messageInstance">The message instance.</param>
        /// <returns></returns>
        public abstract IEnumerable<MessageAttachmentInstanceMetadata> GetMessageAttachmentInstances(MessageInstance messageInstance);

        /// <summary>
        /// Fetches the task instance.
        /// </summary>
        /// <param name="activityInstanceId">The activity instance id.</param>
        /// <param name="taskInstanceId">The task instance id.</param>
        public abstract void FetchTaskInstance(long activityInstanceId, long taskInstanceId);

        /// <summary>
        /// Returns the task instance.
        /// </summary>
        /// <param name="activityInstanceId">The activity instance id.</param>
        /// <param name="taskInstanceId">The task instance id.</param>
        public abstract void ReturnTaskInstance(long activityInstanceId, long taskInstanceId);

        /// <summary>
        /// Updates the returned task instances.
        /// </summary>
        /// <param name="taskInstanceId">The task instance id.</param>
        public abstract void UpdateReturnedTaskInstances(long taskInstanceId);
        
        /// <summary>
        /// Update the specified task instance owner if possible.
        /// </summary>
        /// <param name="metadata">Message Instance metadata which holds access decission and Task Instance Id</param>
        public abstract void UpdateTaskInstance(MessageInstanceMetadata metadata);

        /// <summary>
        /// Calculates the load balancing recipient.
        /// </summary>
        /// <param name="recipientIds">The recipient ids.</param>
        /// <returns></returns>
        public abstract int? CalculateLoadBalancingRecipient(XDocument recipientIds);

        /// <summary>
        /// Loads the message attachment instance content.
        /// </summary>
        /// <param name="data">The data.</param>
        public abstract void LoadMessageAttachmentInstanceContent(MessageAttachmentInstanceMetadata data);

        /// <summary>
        /// Recalls the message instance.
        /// </summary>
        /// <param name="messageInstanceId">The message instance id.</param>
        /// <param name="recallerId">The recaller id.</param>
        /// <param name="recallSubject">The recall subject.</param>
        /// <param name="recallBody">The recall body.</param>
        /// <param name="recallDate">The recall date.</param>
        public abstract void RecallMessageInstance(long messageInstanceId, int recallerId, string recallSubject, string recallBody, DateTime recallDate);

        /// <summary>
        /// Recalls the message instance organization.
        /// </summary>
        /// <param name="messageInstanceId">The message instance id.</param>
        /// <param name="organizationId">The organization id.</param>
        public abstract void RecallMessageInstanceOrganization(long messageInstanceId, int organizationId);

        /// <summary>
        /// Clears the recipient bread crumbs.
        /// </summary>
        /// <param name="activityInstanceId">The activity instance id.</param>
        public abstract void ClearRecipientBreadCrumbs(long activityInstanceId);

        /// <summary>
        /// Adds the recipient bread crumb.
        /// </summary>
        /// <param name="workflowInstanceId">The workflow instance id.</param>
        /// <param name="activityInstanceId">The activity instance id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="organizationId">The organization id.</param>
        /// <param name="email">The email.</param>
        /// <param name="messageBehaviorType">Type of the message behavior.</param>
        /// <param name="createdById">The created by id.</param>
        /// <param name="createdByOriginalId">The created by original id.</param>
        /// <param name="source">The source.</param>
        public abstract void AddRecipientBreadCrumb(long workflowInstanceId, long activityInstanceId, int userId, int organizationId, string email, Guid messageBehaviorType,
            int createdById, int createdByOriginalId, MessageSource source);

        /// <summary>
        /// Gets the recipients from recipient bread crumbs.
        /// </summary>
        /// <param name="activityInstanceId">The activity instance id.</param>
        /// <returns></returns>
        public abstract IEnumerable<RecipientCreationResult> GetRecipientsFromRecipientBreadCrumbs(long activityInstanceId);
        
        #region Remind Me

        public abstract TaskReminderInstanceMetadata GetTaskReminderInstanceByMessageInstance(long messageInstanceId, int userId);

        /// <summary>
        /// Gets the task reminder instances of User.
        /// </summary>
        /// <param name="taskInstanceId">The identifier of the task instance.</param>
        /// <param name="userId">The identifier of the user.</param>
        /// <returns></returns>
        public abstract TaskReminderInstanceMetadata GetTaskReminderInstance(long taskInstanceId, int userId);

        public abstract TaskReminderInstanceMetadata GetLastDefinedTaskReminderInstanceOfUser(int userId);

        /// <summary>
        /// Updates the task reminder instance.
        /// </summary>
        /// <param name="data">The data.</param>
        public abstract void UpdateTaskReminderInstance(TaskReminderInstanceMetadata data);

        /// <summary>
        /// Deletes the task reminder instance.
        /// </summary>
        /// <param name="taskInstanceId">The identifier of the task instance.</param>
        /// <param name="userId">The identifier of the user.</param>
        public abstract void DeleteTaskReminderInstance(long taskInstanceId, int userId);

        /// <summary>
        /// Adds the task reminder instance breadcrumbs.
        /// </summary>
        /// <param name="workflowInstanceId">The workflow instance id.</param>
        /// <param name="activityInstanceId">The activity instance id.</param>
        /// <param name="data">The data.</param>
        public abstract void AddTaskReminderInstanceBreadCrumbs(long workflowInstanceId, long activityInstanceId, TaskReminderInstanceMetadata data);

        /// <summary>
        /// Deletes the task reminder instance breadcrumbs for a specific activity instance.
        /// </summary>
        /// <param name="activityInstanceId">The identifier of the activity instance.</param>
        /// <param name="userId">The identifier of the user.</param>
        public abstract void DeleteTaskReminderInstanceBreadCrumbs(long activityInstanceId, int userId);

        /// <summary>
        /// Gets the task reminder instances from breadcrumbs.
        /// </summary>
        /// <param name="activityInstanceId">The identifier of the activity instance.</param>
        /// <param name="now">The current date and time.</param>
        /// <returns></returns>
        public abstract IEnumerable<TaskReminderInstanceMetadata> GetTaskReminderInstancesFromBreadCrumbs(long activityInstanceId, DateTime now);

        /// <summary>
        /// Gets the task reminder instances for breadcrumbs.
        /// </summary>
        /// <param name="activityInstanceId">The identifier of the activity instance.</param>
        /// <param name="now">The current date and time.</param>
        /// <returns></returns>
        public abstract IEnumerable<TaskReminderInstanceMetadata> GetTaskReminderInstancesForBreadCrumbs(long activityInstanceId, DateTime now);

        #endregion

        /// <summary>
        /// Constructs the task instance key value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="keyValueString">The key value string.</param>
        /// <param name="keyValueExtendedString">The key value extended string.</param>
        internal static void ConstructTaskInstanceKeyValue(DataKey key, out string keyValueString, out string keyValueExtendedString)
        {
            // Both outputs stay null when there is no key.
            keyValueString = null;
            keyValueExtendedString = null;
            if (key != null)
            {
                keyValueExtendedString = key.ToXml();
                // The plain string form is filled only for a single-value key, using invariant
                // culture so it does not depend on server locale; composite keys exist only in the
                // XML form.
                if (key.KeyValues.Length == 1)
                {
                    keyValueString = Convert.ToString(key.KeyValues[0].Value, CultureInfo.InvariantCulture);
                }
            }
        }

    }
}
