/*
 * Declares the store behind message and task instances: creating, reading, opening, closing,
 * recalling and marking them read, and handling their attachments. Recipients are resolved from
 * departments, organisation roles or load balancing. Per-user task reminders are also kept here.
 * Recipient and reminder breadcrumbs are recorded per activity instance and later read back as
 * recipient results or reminder instances. Reads that depend on time take the current time as a
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Transactions;
using System.Xml.Linq;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Providers
{
    internal interface IMessagingDataProvider : IDataProvider
    {
        MessageInstanceMetadata GetMessageInstance(long messageInstanceId);

        void UpdateReadStatus(long messageInstanceId, bool isRead);

        void CloseMessageInstance(long messageInstanceId, DateTime completionDate);

        void OpenMessageInstance(long messageInstanceId);

        /// <summary>
        /// Escalation level arrives as a byte, so a caller holding the int-backed Obs
        /// EscalationLevel must cast it.
        /// </summary>
        IEnumerable<RecipientCreationResult> CreateDepartmentRecipient(int departmentId, byte escalationLevel, int organizationRoleId, bool loadBalancing);

        IEnumerable<RecipientCreationResult> CreateObsRoleRecipient(ObsRoleRecipient recipient);

        void CreateMessageInstance(MessageInstanceMetadata data);

        void CreateMessageAttachmentInstance(MessageAttachmentInstanceMetadata data);

        IEnumerable<MessageInstanceMetadata> GetMessageInstances(Int64 activityInstanceId);

        void UpdateTaskInstance(MessageInstanceMetadata metadata);

        /// <summary>
        /// Candidate user ids travel as an XML document; the nullable result allows for no user
        /// being chosen.
        /// </summary>
        int? CalculateLoadBalancingRecipient(XDocument recipientIds);

        /// <summary>
        /// Records who recalled the message and when, together with a recall subject and body.
        /// </summary>
        void RecallMessageInstance(long messageInstanceId, int recallerId, string recallSubject, string recallBody, DateTime recallDate);

        void RecallMessageInstanceOrganization(long messageInstanceId, int organizationId);

        void ClearRecipientBreadCrumbs(long activityInstanceId);

        /// <summary>
        /// Stores one recipient per call and keeps both the acting creator id and the original
        /// creator id.
        /// </summary>
        void AddRecipientBreadCrumb(long workflowInstanceId, long activityInstanceId, int userId, int organizationId, string email, Guid messageBehaviorType, int createdById, int createdByOriginalId, MessageSource source);

        IEnumerable<RecipientCreationResult> GetRecipientsFromRecipientBreadCrumbs(long activityInstanceId);

        void FetchTaskInstance(long activityInstanceId, long taskInstanceId);

        void ReturnTaskInstance(long activityInstanceId, long taskInstanceId);

        void UpdateReturnedTaskInstances(long taskInstanceId);

        IEnumerable<MessageAttachmentInstanceMetadata> GetMessageAttachmentInstances(MessageInstance messageInstance);

        /// <summary>
        /// Returns nothing, so the content is loaded onto the metadata object passed in.
        /// </summary>
        void LoadMessageAttachmentInstanceContent(MessageAttachmentInstanceMetadata data);

        TaskReminderInstanceMetadata GetTaskReminderInstanceByMessageInstance(long messageInstanceId, int userId);

        TaskReminderInstanceMetadata GetTaskReminderInstance(long taskInstanceId, int userId);

        TaskReminderInstanceMetadata GetLastDefinedTaskReminderInstanceOfUser(int userId);

        void UpdateTaskReminderInstance(TaskReminderInstanceMetadata data);

        void DeleteTaskReminderInstance(long taskInstanceId, int userId);

        void AddTaskReminderInstanceBreadCrumbs(long workflowInstanceId, long activityInstanceId, TaskReminderInstanceMetadata data);

        void DeleteTaskReminderInstanceBreadCrumbs(long activityInstanceId, int userId);

        /// <summary>
        /// Both reminder breadcrumb queries take the current time, so their results depend on the
        /// moment supplied.
        /// </summary>
        IEnumerable<TaskReminderInstanceMetadata> GetTaskReminderInstancesFromBreadCrumbs(long activityInstanceId, DateTime now);

        IEnumerable<TaskReminderInstanceMetadata> GetTaskReminderInstancesForBreadCrumbs(long activityInstanceId, DateTime now);
    }
}
