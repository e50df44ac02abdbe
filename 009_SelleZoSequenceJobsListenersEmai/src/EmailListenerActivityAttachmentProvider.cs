/*
 * Serves a stored email's attachments by type or by Id. It holds the service provider, data model,
 * activity instance Id and message Id that these lookups are built with. Both interface members
 * forward to the class's own GetAttachments and GetAttachment methods.
 */
using System;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Jobs.Listeners.Email.ObjectModel;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities
{
    internal partial class EmailListenerActivityAttachmentProvider : IAttachmentProvider
    {
        private IServiceProvider provider;
        private DataModel dataModel;
        private long activityInstanceId;
        private string messageId;

        public EmailListenerActivityAttachmentProvider(IServiceProvider provider, DataModel dataModel, long activityInstanceId, string messageId)
        {
            this.provider = provider;
            this.dataModel = dataModel;
            this.activityInstanceId = activityInstanceId;
            this.messageId = messageId;
        }

        AttachmentCollection IAttachmentProvider.GetAttachments(AttachmentType attachmentType)
        {
            return GetAttachments(attachmentType);
        }

        Attachment IAttachmentProvider.GetAttachment(Guid id)
        {
            return GetAttachment(id);
        }
    }
}
