/*
 * Record of one task reminder: its ids, user, due date, mode, status, timestamps and task subject.
 * The values are set once through the constructor, and only code in the same assembly can change
 * them afterwards. The assembly can also copy the reminder into a TaskReminderInstanceMetadata.
 */
using System;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    public class Reminder
    {
        public Reminder(long id, long workflowInstanceId, long relatedTaskInstanceId, int userId,
            DateTime dueDate, TaskReminderMode mode, long? messageInstanceId, TaskReminderStatus status,
            DateTime createdAt, DateTime updatedAt, string taskSubject)
        {
            Id = id;
            WorkflowInstanceId = workflowInstanceId;
            RelatedTaskInstanceId = relatedTaskInstanceId;
            UserId = userId;
            DueDate = dueDate;
            Mode = mode;
            MessageInstanceId = messageInstanceId;
            Status = status;
            CreatedAt = createdAt;
            UpdatedAt = updatedAt;
            TaskSubject = taskSubject;
        }

        public long Id { get; internal set; }
        public long WorkflowInstanceId { get; internal set; }
        public long RelatedTaskInstanceId { get; internal set; }
        public int UserId { get; internal set; }
        public DateTime DueDate { get; internal set; }
        public TaskReminderMode Mode { get; internal set; }
        public long? MessageInstanceId { get; internal set; }
        public TaskReminderStatus Status { get; internal set; }
        public DateTime CreatedAt { get; internal set; }
        public DateTime UpdatedAt { get; internal set; }
        public string TaskSubject { get; internal set; }

        /// <summary>
        /// Copies eight fields into a new metadata object. Id, WorkflowInstanceId and TaskSubject
        /// are left out, so those values must come from somewhere else if the metadata needs them.
        /// </summary>
        internal TaskReminderInstanceMetadata GetTaskReminderInstanceMetadata()
        {
            return new TaskReminderInstanceMetadata()
            {
                RelatedTaskInstanceId = RelatedTaskInstanceId,
                UserId = UserId,
                MessageInstanceId = MessageInstanceId,
                DueDate = DueDate,
                Mode = Mode,
                Status = Status,
                CreatedAt = CreatedAt,
                UpdatedAt = UpdatedAt
            };
        }
    }
}
