namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Forms;
    using SelleZo.Sequence.Utility;
    
    /// <summary>
    /// Represents <see cref="MessageAttachment"/> whose attachments are 
    /// created using a result of an expression evaluation.
    /// </summary>
    [Serializable]
    public class ExpressionMessageAttachment : MessageAttachment
    {
        /// <summary>
        /// Gets or sets the expression whose result will be used to create attachment.
        /// </summary>
        [ExpressionValidation(IsRequired = true)]
        public SqExpression Expression
        {
            get
            {
                return Get<SqExpression>("Expression");
            }

            set
            {
				Set<SqExpression>("Expression", value);
            }
        }

        /// <summary>
        /// Creates attachments based on the <see cref="Expression"/> result.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        /// <param name="activityInstance">The activity instance.</param>
        protected internal override IEnumerable<IMessageAttachmentInfo> CreateAttachments(WorkflowInstance workflowInstance, ActivityInstance activityInstance)
        {
            return CreateAttachments(workflowInstance, activityInstance, null);
        }

        /// <summary>
        /// Creates attachments based on the <see cref="Expression"/> result.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        /// <param name="activityInstance">The activity instance.</param>
        /// <param name="messageInstance">Instance of message for which the attachment is being obtained.</param>
        protected internal override IEnumerable<IMessageAttachmentInfo> CreateAttachments(WorkflowInstance workflowInstance, ActivityInstance activityInstance, MessageInstance messageInstance)
        {
            var result = new List<IMessageAttachmentInfo>();

            object value = null;
            if (messageInstance == null)
            {
                // Without a message instance the expression is evaluated only against the workflow
                // and activity context.
                value = Expression.Invoke<object>(workflowInstance, activityInstance);
            }
            else
            {
                value = Expression.Invoke<object>(messageInstance, workflowInstance, activityInstance);
            }

            // A non-enumerable result is wrapped so a single id and a list of ids go through the
            // same loop; a null result becomes one null item and is skipped.
            foreach (var result_item in value as IEnumerable ?? new[] { value })
            {
                // Null and DBNull items are skipped so empty database values in a list do not fail
                // the type check.
                if (result_item != null && !DBNull.Value.Equals(result_item))
                {
                    // Any item that is not a Guid throws instead of being skipped, which fails the
                    // whole attachment set.
                    Guard.ArgumentIsOfType("attachmentId", typeof(Guid), result_item);
                    var attachmentId = (Guid)result_item;

                    // Guid.Empty is treated as "no attachment" and silently skipped.
                    if (attachmentId != Guid.Empty)
                    {
                        var attachment = AttachmentsManager.GetAttachment(workflowInstance.Engine, attachmentId, activityInstance);
                        // An id that resolves to no stored attachment throws rather than sending
                        // the message without it.
                        Guard.ArgumentNotNull("attachment", attachment);

                        result.Add(new MessageAttachmentInfo
                        {
                            FileName = attachment.FileName,
                            ContentType = attachment.ContentType,
                            ContentLength = attachment.ContentLength,
                            Content = attachment.Content
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Holds a snapshot of the attachment's name, type, length and content for the message.
        /// </summary>
        internal class MessageAttachmentInfo : IMessageAttachmentInfo
        {
            public string FileName { get; set; }
            public string ContentType { get; set; }
            public int ContentLength { get; set; }
            public byte[] Content { get; set; }
        }
    }
}
