using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// The definition of a message an activity sends: its content, its recipient sets and how it
    /// is delivered. At run time it works out its recipients and has the messaging service create
    /// one message instance per recipient.
    /// </summary>
    [Serializable]
    public class Message : WorkflowElement
    {
        #region Content

        [ExpressionValidation(IsRequired = true), LocalizableMember]
        public virtual SqExpression Subject
        {
            get { return GetLocalized<SqExpression>("Subject"); }
            set { Set("Subject", value); }
        }

        [ExpressionValidation(IsRequired = true), LocalizableMember]
        public virtual SqExpression Body
        {
            get { return GetLocalized<SqExpression>("Body"); }
            set { Set("Body", value); }
        }

        /// <summary>
        /// New messages are HTML; the system messages fix their own format.
        /// </summary>
        public virtual MessageFormat Format
        {
            get { return Get("Format", MessageFormat.Html); }
            set { Set("Format", value); }
        }

        public virtual string MessageTemplate
        {
            get { return Get<string>("MessageTemplate"); }
            set { Set("MessageTemplate", value); }
        }

        public SqExpression Hyperlink
        {
            get { return Get<SqExpression>("Hyperlink"); }
            set { Set("Hyperlink", value); }
        }

        public bool EnableHeaders
        {
            get { return Get<bool>("EnableHeaders"); }
            set { Set("EnableHeaders", value); }
        }

        public virtual MessageHeaderCollection Headers
        {
            get { return GetOrCreate<MessageHeaderCollection>("Headers"); }
        }

        public virtual bool EnableAttachments
        {
            get { return true; }
        }

        public virtual MessageAttachmentCollection Attachments
        {
            get { return GetOrCreate<MessageAttachmentCollection>("Attachments"); }
        }

        public virtual bool CompressAttachments
        {
            get { return Get<bool>("CompressAttachments"); }
            set { Set("CompressAttachments", value); }
        }

        public virtual string CompressedFileName
        {
            get { return Get<string>("CompressedFileName"); }
            set { Set("CompressedFileName", value); }
        }

        #endregion

        #region Delivery

        /// <summary>
        /// The type id of the system message kinds; empty for user defined messages.
        /// </summary>
        public virtual Guid CustomType
        {
            get { return Guid.Empty; }
        }

        public virtual bool Enabled
        {
            get { return Get("Enabled", true); }
            set { Set("Enabled", value); }
        }

        public bool Popup
        {
            get { return Get<bool>("Popup"); }
            set { Set("Popup", value); }
        }

        public virtual bool SupportsPopup
        {
            get { return true; }
        }

        public virtual bool SupportsDynamicSettings
        {
            get { return true; }
        }

        public virtual bool SupportsRecipientsRestriction
        {
            get { return true; }
        }

        public virtual MessageMode Mode
        {
            get { return Get<MessageMode>("Mode"); }
            set { Set("Mode", value); }
        }

        public virtual MessageSource Source
        {
            get { return Get("Source", MessageSource.User); }
            set { Set("Source", value); }
        }

        public virtual MessageSenderMode SenderMode
        {
            get { return Get<MessageSenderMode>("SenderMode"); }
            set { Set("SenderMode", value); }
        }

        /// <summary>
        /// The sender when <see cref="SenderMode"/> is Custom.
        /// </summary>
        public SqExpression Sender
        {
            get { return Get<SqExpression>("Sender"); }
            set { Set("Sender", value); }
        }

        public virtual MessageLocalizationMode LocalizationMode
        {
            get { return Get<MessageLocalizationMode>("LocalizationMode"); }
            set { Set("LocalizationMode", value); }
        }

        /// <summary>
        /// Whether the recipients are worked out once for all instances of the activity.
        /// </summary>
        public virtual bool IsCalculatedOnce
        {
            get { return Get<bool>("IsCalculatedOnce"); }
            set { Set("IsCalculatedOnce", value); }
        }

        public virtual MessageImportance Importance
        {
            get { return Get<MessageImportance>("Importance"); }
            set { Set("Importance", value); }
        }

        public virtual MessageImportantCondition ImportantCondition
        {
            get { return Get<MessageImportantCondition>("ImportantCondition"); }
            set { Set("ImportantCondition", value); }
        }

        #endregion

        #region Recipients and settings

        public virtual RecipientSetCollection Recipients
        {
            get { return GetOrCreate<RecipientSetCollection>("Recipients"); }
        }

        public MessageDynamicSettings DynamicSettings
        {
            get { return GetOrCreate<MessageDynamicSettings>("DynamicSettings"); }
        }

        public RecipientPickerDefinition RecipientPicker
        {
            get { return GetOrCreate<RecipientPickerDefinition>("RecipientPicker"); }
        }

        public MessageDesigntimeSettings DesigntimeSettings
        {
            get { return GetOrCreate<MessageDesigntimeSettings>("DesigntimeSettings"); }
        }

        #endregion

        #region Runtime

        /// <summary>
        /// The recipients of every recipient set whose condition holds, after the behavior of
        /// the set has had its say; <paramref name="exceptRecipientId"/> (a returning user) is
        /// left out.
        /// </summary>
        public HashSet<RecipientCreationResult> CalculateRuntimeRecipients(WorkflowInstance workflowInstance, ActivityInstance activityInstance, int? exceptRecipientId = null)
        {
            return CalculateRuntimeRecipients(workflowInstance != null ? workflowInstance.Engine : WorkflowRuntime.Engine, workflowInstance, activityInstance, exceptRecipientId);
        }

        private HashSet<RecipientCreationResult> CalculateRuntimeRecipients(IWorkflowEngine engine, WorkflowInstance workflowInstance, ActivityInstance activityInstance, int? exceptRecipientId)
        {
            var result = new HashSet<RecipientCreationResult>();

            foreach (RecipientSet recipientSet in Recipients)
            {
                if (recipientSet.Condition != null && !recipientSet.Condition.Invoke<bool>(workflowInstance, activityInstance))
                {
                    continue;
                }

                // A behavior that calculates the recipients itself replaces those of the set.
                IEnumerable<RecipientCreationResult> recipients = OnCalculateRecipients(engine, recipientSet.MessageBehaviorType)
                    ?? recipientSet.Recipients.SelectMany(r => r.CreateRecipients(workflowInstance, activityInstance, engine)).ToList();

                recipients = OnBeforeRecipientsAdded(engine, recipients, recipientSet.MessageBehaviorType, exceptRecipientId);
                result.UnionWith(recipients.Where(r => r.UserId != exceptRecipientId));
            }

            return result;
        }

        /// <summary>
        /// Recipients a behavior calculates itself, or null to use the recipient sets.
        /// </summary>
        public virtual IEnumerable<RecipientCreationResult> OnCalculateRecipients(IServiceProviderEx provider, Guid behaviorTypeId)
        {
            return null;
        }

        protected virtual IEnumerable<RecipientCreationResult> OnBeforeRecipientsAdded(IServiceProviderEx provider, IEnumerable<RecipientCreationResult> recipients, Guid behaviorTypeId, int? exceptRecipientId)
        {
            return recipients;
        }

        public MessageInstance CreateMessageInstance(WorkflowInstance workflowInstance, ActivityInstance activityInstance, RecipientCreationResult recipient)
        {
            MessageInstance messageInstance = workflowInstance.Engine.GetServiceWithCheck<IMessagingService>().AddMessageInstance(workflowInstance, activityInstance, recipient, this);
            LogSent(activityInstance, messageInstance);
            return messageInstance;
        }

        /// <summary>
        /// Logs a step's message in its instance's activity log (TaskSent or MessageSent, with the
        /// step's activity id and the recipient's user id), credited to the user who sent it.
        /// </summary>
        static void LogSent(ActivityInstance activityInstance, MessageInstance messageInstance)
        {
            if (activityInstance != null)
            {
                activityInstance.LogAction(messageInstance.MessageType == MessageType.Task ? "TaskSent" : "MessageSent",
                    messageInstance.CreatedById, messageInstance.Metadata.CreatedByOriginalId, messageInstance.CreatedAt,
                    activityInstance.ActivityId, messageInstance.ToId);
            }
        }

        /// <summary>
        /// Sends the message of the activity instance to all its runtime recipients.
        /// </summary>
        public void CreateMessageInstances(ActivityInstance activityInstance)
        {
            WorkflowInstance workflowInstance = activityInstance.WorkflowInstance;
            var recipients = CalculateRuntimeRecipients(workflowInstance, activityInstance);
            if (recipients.Count > 0)
            {
                foreach (MessageInstance messageInstance in workflowInstance.Engine.GetServiceWithCheck<IMessagingService>().AddMessageInstances(workflowInstance, activityInstance, recipients, this))
                {
                    LogSent(activityInstance, messageInstance);
                }
            }
        }

        /// <summary>
        /// Sends a message that belongs to no workflow (e.g. a delegation notice) from the user
        /// <paramref name="fromId"/>.
        /// </summary>
        public void CreateMessageInstances(IWorkflowEngine engine, int fromId)
        {
            var recipients = CalculateRuntimeRecipients(engine, null, null, null);
            if (recipients.Count > 0)
            {
                engine.GetServiceWithCheck<IMessagingInternalService>().AddMessageInstances(recipients, fromId, this);
            }
        }

        /// <summary>
        /// A detached copy of this message to send from the activity instance, so that changes
        /// to it (recipients, content) leave the definition untouched; the copy owns its children
        /// and collections, and is writable.
        /// </summary>
        public Message CreatePopupMessageFromCurrent(ActivityInstance activityInstance)
        {
            var message = (Message)new WorkflowElementCloner(this).Clone(true);
            message.Detach();
            return message;
        }

        #endregion

        /// <summary>
        /// Settings of the message designer.
        /// </summary>
        [Serializable]
        public sealed class MessageDesigntimeSettings : WorkflowElement
        {
            public bool EnableHtmlPreview
            {
                get { return Get("EnableHtmlPreview", true); }
                set { Set("EnableHtmlPreview", value); }
            }
        }
    }
}
