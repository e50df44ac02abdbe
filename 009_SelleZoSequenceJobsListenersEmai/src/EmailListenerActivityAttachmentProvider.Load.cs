using System;
using System.Linq;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities
{
    /// <summary>
    /// The loading half of the provider: the
    /// attachment rows the activity stored for the message, read back through the activity's data
    /// model.
    /// </summary>
    internal partial class EmailListenerActivityAttachmentProvider
    {
        internal AttachmentCollection GetAttachments(AttachmentType attachmentType)
        {
            var result = new AttachmentCollection();
            foreach (IDataRow row in GetRows().Where(r => r.Field<byte>("AttachmentType") == (byte)attachmentType))
            {
                result.Add(ToAttachment(row));
            }

            return result;
        }

        internal Attachment GetAttachment(Guid id)
        {
            IDataRow row = GetRows().FirstOrDefault(r => r.Field<AttachmentEntity>("Attachment") != null && r.Field<AttachmentEntity>("Attachment").Id == id);
            return row == null ? null : ToAttachment(row);
        }

        IDataRow[] GetRows()
        {
            using (var manager = new DataContextManager(dataModel, provider))
            using (DataContext context = manager.GetDataContext())
            {
                // The attachment rows link back to the message by its MessageId (see EmailListenerActivity).
                return context.GetDataTable("EmailMessageAttachments").Where(r => r.Field<string>("MessageId") == messageId).ToArray();
            }
        }

        static Attachment ToAttachment(IDataRow row)
        {
            AttachmentEntity entity = row.Field<AttachmentEntity>("Attachment");
            return new Attachment(entity.FileName, row.Field<string>("AttachmentContentId"), row.Field<string>("AttachmentContentLocation"),
                entity.ContentType, (int)entity.ContentLength, entity.Content, (AttachmentType)row.Field<byte>("AttachmentType"));
        }
    }
}
