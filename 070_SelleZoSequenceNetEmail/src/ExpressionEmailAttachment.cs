/*
 * An attachment definition whose expression names stored attachments by id. Its evaluation may
 * give one value or a sequence, and each non-null value must parse as a Guid. Each id is looked up
 * through the attachments manager of the activity's workflow engine and copied into a plain
 * attachment record. Private attachments are accepted only when their activity instance belongs to
 * the current workflow instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Net.Email
{
    using SelleZo.Sequence.ComponentModel;
    using Forms;
    using SelleZo.Sequence.Expressions;
    // using SelleZo.Sequence.IO; -- the attachment types are in SelleZo.Sequence.Forms; no part declares SelleZo.Sequence.IO

    [Serializable]
    public class ExpressionEmailAttachment : EmailAttachment
    {
        private class MessageAttachmentInfo : IEmailAttachmentInfo
        {
            public Guid Id { get; set; }

            public string FileName { get; set; }

            public string ContentType { get; set; }

            public int ContentLength { get; set; }

            public byte[] Content { get; set; }
        }

        [ExpressionValidation(IsRequired = true)]
        public SqExpression Expression
        {
            get { return this.Get<SqExpression>("Expression"); }
            set { this.Set<SqExpression>("Expression", value); }
        }

        internal override IEnumerable<IEmailAttachmentInfo> CreateAttachments(
            EmailMessageContext emailAttachmentContext)
        {

            List<IEmailAttachmentInfo> resultAttachments = new List<IEmailAttachmentInfo>();

            var attachment = Expression.Invoke(emailAttachmentContext.ExpressionParameters);

            // A string counts as one value even though it is enumerable, any other enumerable is
            // walked item by item, and anything else, null included, is wrapped as a single item.
            // So a string id gives one item and a list of two ids gives two.
            foreach (var item in (attachment is string ? null : attachment as IEnumerable) ?? new object[] { attachment })
            {
                // Null and DBNull items are skipped without error.
                if (item != null && !DBNull.Value.Equals(item))
                {
                    Guid attachmentId;
                    // A value that is not a Guid throws. Guid.Empty parses but is skipped without
                    // a lookup.
                    if (Guid.TryParse(item.ToString(), out attachmentId) == false)
                        throw new InvalidOperationException(String.Format(Resources.Rs.ExAttachmentNotFound, attachmentId));
                    if (attachmentId != Guid.Empty)
                    {
                        AttachmentInfo attachmentDefinition =
                        AttachmentsManager.GetAttachment(emailAttachmentContext.ActivityInstance.WorkflowInstance.Engine, attachmentId);

                        if (attachmentDefinition == null)
                        {
                            throw new InvalidOperationException(String.Format(Resources.Rs.ExAttachmentNotFound, attachmentId));
                        }

                        // An absent activity instance id becomes Guid.Empty before the lookup in
                        // this workflow instance.
                        if (attachmentDefinition.AccessMode == AttachmentAccessMode.Private)
                        {
                            if (emailAttachmentContext.ActivityInstance.WorkflowInstance.GetActivityInstance(attachmentDefinition.ActivityInstanceId.GetValueOrDefault()) == null)
                            {
                                throw new InvalidOperationException(String.Format(Resources.Rs.ExAttachmentDoesNotBelongToWorkflowInstance, attachmentId));
                            }
                        }

                        resultAttachments.Add(new MessageAttachmentInfo
                        {
                            FileName = attachmentDefinition.FileName,
                            ContentType = attachmentDefinition.ContentType,
                            ContentLength = attachmentDefinition.ContentLength,
                            Content = attachmentDefinition.Content
                        });
                    }
                }
            }
            return resultAttachments;
        }
    }
}
