/*
 * Produces message attachments by running a method data source, with the message, workflow and
 * activity instances as its expression parameters. Each non-null result item is either taken
 * directly as an attachment info, or read as an attachment id. An id is looked up through
 * AttachmentsManager and copied into a private info object. The two-argument overload follows the
 * same path with no message instance.
 */
namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Dynamic.Data;
    using SelleZo.Sequence.Forms;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// The attachments a dynamic method gives: the method data source runs with the instance as its
    /// expression context; its result is the attachment ids (one or many), as for an expression
    /// attachment, or attachment infos themselves.
    /// </summary>
    [Serializable]
    public class DynamicMethodMessageAttachment : MessageAttachment
    {
        public MethodDataSourceDefinition MethodDataSource
        {
            get { return Get<MethodDataSourceDefinition>("MethodDataSource"); }
            set { Set<MethodDataSourceDefinition>("MethodDataSource", value); }
        }

        protected internal override IEnumerable<IMessageAttachmentInfo> CreateAttachments(WorkflowInstance workflowInstance, ActivityInstance activityInstance)
        {
            return CreateAttachments(workflowInstance, activityInstance, null);
        }

        protected internal override IEnumerable<IMessageAttachmentInfo> CreateAttachments(WorkflowInstance workflowInstance, ActivityInstance activityInstance, MessageInstance messageInstance)
        {
            var result = new List<IMessageAttachmentInfo>();
            // With no method configured there are simply no attachments, not an error.
            if (MethodDataSource == null)
            {
                return result;
            }

            var context = new DataSourceExecutionContext();
            // The parameter list is message, workflow, activity, or just workflow, activity when
            // there is no message.
            if (messageInstance != null)
            {
                context.ExpressionParameters.Add(messageInstance);
            }
            context.ExpressionParameters.Add(workflowInstance);
            context.ExpressionParameters.Add(activityInstance);
            object value = MethodDataSource.GetExecutor().Execute(context);

            // A single value, a string included, is wrapped as a one-item sequence, and other
            // enumerables are iterated, so one id or many are both accepted.
            foreach (var item in value is IEnumerable && !(value is string) ? (IEnumerable)value : new[] { value })
            {
                if (item == null || DBNull.Value.Equals(item))
                {
                    continue;
                }

                if (item is IMessageAttachmentInfo)
                {
                    result.Add((IMessageAttachmentInfo)item);
                    continue;
                }

                // Items that are not a Guid are parsed from their text, so a malformed string
                // throws FormatException. Guid.Empty is skipped.
                Guid attachmentId = item is Guid ? (Guid)item : new Guid(item.ToString());
                if (attachmentId != Guid.Empty)
                {
                    var attachment = AttachmentsManager.GetAttachment(workflowInstance.Engine, attachmentId, activityInstance);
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

            return result;
        }

        /// <summary>
        /// A plain holder for the copied file name, content type, length and bytes.
        /// </summary>
        private class MessageAttachmentInfo : IMessageAttachmentInfo
        {
            public string FileName { get; set; }
            public string ContentType { get; set; }
            public int ContentLength { get; set; }
            public byte[] Content { get; set; }
        }
    }
}
