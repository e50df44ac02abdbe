/*
 * Mutable data bag describing one message to deliver. It holds the sender and recipient, the
 * related workflow and activity, the content, the format, the reminder data and the attachments.
 * Loading the template can fail before the item is used. That failure is stored instead of thrown
 * at once, and it is raised again only when MessageTemplate is read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Mail;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    public sealed class MessageDeliveryItem
    {
        /// <summary>
        /// Backing field. It is read only when no template exception has been recorded.
        /// </summary>
        private MessageTemplateDefinition messageTemplate;
        /// <summary>
        /// A non-null value makes every read of MessageTemplate throw it.
        /// </summary>
        private Exception messageTemplateException;
        public long Id { get; set; }

        public string ToName { get; set; }

        public int FromId { get; set; }
        public int ToId { get; set; }

        public long? ActivityInstanceId { get; set; }
        public long? WorkflowInstanceId { get; set; }

        public int? ActivityInstanceCreatorId { get; set; }
        public int? WorkflowInstanceCreatorId { get; set; }
        public int? WorkflowInstanceOwnedById { get; set; }
        public string Subject { get; set; }

        public string Body { get; set; }
        public string Email { get; set; }

        public MessageType MessageType { get; set; }
        public MessageImportance Importance { get; set; }
        public MessageMode MessageMode { get; set; }
        public MessageSenderMode SenderMode { get; set; }
        public string Hyperlink { get; set; }
        public string FromName { get; set; }
        public string FromEmail { get; set; }

        public SendStatus SendStatus { get; set; }
        public int SendRetries { get; set; }

        public Guid? WorkflowId { get; set; }
        public string WorkflowName { get; set; }
        public string WorkflowAlias { get; set; }
        public string WorkflowSpaceAlias { get; set; }

        public DateTime? DueDate { get; set; }
        public bool HasReminder { get; set; }
        /// <summary>
        /// This is not nullable, so when there is no reminder it keeps whatever value was assigned,
        /// or DateTime.MinValue by default. Check HasReminder before using it.
        /// </summary>
        public DateTime RemindDate { get; set; }
        public System.Globalization.CultureInfo Language { get; set; }

        internal OneClickAction ClickAction { get; set; }

        public Guid? ActivityId { get; set; }
        public string ActivityName { get; set; }
        public string ActivityAlias { get; set; }

        /// <summary>
        /// Extra headers keyed by name. The field is not initialised here, so it is null unless a
        /// caller assigns it.
        /// </summary>
        public Dictionary<string, object> Headers { get; set; }

        public MessageFormat Format { get; set; }

        /// <summary>
        /// Not initialised here either. A null list must be allowed for wherever attachments are
        /// read.
        /// </summary>
        public List<MessageAttachmentDeliveryItem> Attachments { get; set; }
        public Guid CustomType { get; set; }
        public string CustomLink { get; set; }
        public TimeZoneInfo TimeZone { get; set; }
        public MessageDeliveryItemType MessageDeliveryItemType { get; set; }
        public string ActionUrl { get; set; }

        public string MessageTemplateName { get; set; }

        public MessageTemplateDefinition MessageTemplate
        {
            get
            {
                // A recorded exception takes priority over any template that has been set. The
                // same exception object is thrown on every read until it is cleared.
                if (messageTemplateException != null)
                {
                    throw messageTemplateException;
                }
                return messageTemplate;
            }
            set { messageTemplate = value; }
        }

        /// <summary>
        /// Pass null to clear a recorded failure so that the stored template becomes readable
        /// again.
        /// </summary>
        public void SetMessageTemplateException(Exception exception)
        {
            messageTemplateException = exception;
        }
    }
}
