/*
 * Declares the internal messaging operations behind tasks. It builds recipient lists from
 * departments or Obs roles and adds message instances for those recipients. It fetches and returns
 * task instances, with separate OnTaskFetched and OnTaskReturned hooks. It recalls or reassigns
 * messages through callbacks, keeps recipient bread crumbs per activity instance, and maintains
 * per-user task reminder instances.
 */
namespace SelleZo.Sequence.Runtime
{
    using Messaging;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections.Generic;

    internal interface IMessagingInternalService
    {
        /// <summary>
        /// Takes an escalation level, an organization role and a load-balancing switch. It returns
        /// RecipientCreationResult values, the type that AddMessageInstance and AddMessageInstances
        /// accept.
        /// </summary>
        IEnumerable<RecipientCreationResult> CreateDepartmentRecipient(int departmentId, EscalationLevel escalationLevel, int organizationRoleId, bool loadBalancing);
        IEnumerable<RecipientCreationResult> CreateObsRoleRecipient(ObsRoleRecipient recipient);
        IEnumerable<MessageInstanceMetadata> GetMessageInstances(Int64 activityInstanceId);
        IEnumerable<MessageAttachmentInstanceMetadata> GetMessageAttachmentInstances(MessageInstance messageInstance);
        /// <summary>
        /// The single add returns the created MessageInstance, and the batch add below returns
        /// nothing.
        /// </summary>
        MessageInstance AddMessageInstance(RecipientCreationResult recipient, int fromId, Message message);
        void AddMessageInstances(IEnumerable<RecipientCreationResult> recipients, int fromId, Message message);
        void UpdateTaskInstance(MessageInstanceMetadata metadata);
        void FetchTaskInstance(TaskInstance taskInstance);
        void ReturnTaskInstance(ActivityInstance activityInstance, TaskInstance taskInstance);
        void OnTaskFetched(TaskInstance taskInstance);
        void OnTaskReturned(TaskInstance taskInstance);
        void LoadMessageAttachmentInstanceContent(MessageAttachmentInstanceMetadata data);
        /// <summary>
        /// Derives a sender id from the workflow instance, the activity instance and the message.
        /// </summary>
        int CalculateSenderId(WorkflowInstance workflowInstance, ActivityInstance activityInstance, Message message);
        /// <summary>
        /// Recall and reassign each take a RecipientSet, a callback and an untyped state object.
        /// </summary>
        void RecallMessageInstances(ActivityInstance activityInstance, RecipientSet recipientToRecall, RecallMessageCallBack callBack, object state);
        void ReassignMessageInstances(ActivityInstance activityInstance, Message message, RecipientSet recipientToRecall, ReassignMessageCallBack callBack, object state);
        /// <summary>
        /// Both bread crumb calls work per activity instance: one builds from an ActivityInstance,
        /// and the other reads recipients by activity instance id.
        /// </summary>
        IEnumerable<RecipientCreationResult> GetRecipientsFromRecipientBreadCrumbs(Int64 activityInstanceId);
        void CreateRecipientBreadCrumbs(ActivityInstance activityInstance);
        /// <summary>
        /// Reminder lookups go by message instance, by task instance, or the latest one for a user,
        /// and each lookup is scoped to a user id.
        /// </summary>
        TaskReminderInstanceMetadata GetTaskReminderInstanceByMessageInstance(Int64 messageInstanceId, int userId);
        TaskReminderInstanceMetadata GetTaskReminderInstance(Int64 taskInstanceId, int userId);
        TaskReminderInstanceMetadata GetLastDefinedTaskReminderInstanceOfUser(int userId);
        /// <summary>
        /// Takes the workflow and activity instance ids beside the reminder metadata.
        /// </summary>
        void CreateOrUpdateTaskReminderInstance(TaskReminderInstanceMetadata taskReminderInstance, long workflowInstanceId, long activityInstanceId);
        void UpdateTaskReminderInstance(TaskReminderInstanceMetadata taskReminderInstance);
        /// <summary>
        /// A delete is keyed by task instance, activity instance and user together.
        /// </summary>
        void DeleteTaskReminderInstance(long taskInstanceId, long activityInstanceId, int userId);

        IEnumerable<TaskReminderInstanceMetadata> GetTaskReminderInstancesFromBreadCrumbs(long activityInstanceId);

        /// <summary>
        /// Pairs with the From call above, and both are keyed by activity instance id.
        /// </summary>
        IEnumerable<TaskReminderInstanceMetadata> GetTaskReminderInstancesForBreadCrumbs(long activityInstanceId);
    }
}
