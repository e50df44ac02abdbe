/*
 * Declares Guid-keyed storage of attachments: one lookup, add and update from a shared
 * table-parameters object, and delete by id.
 */
using System;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Providers
{
    internal interface IAttachmentsDataProvider : IDataProvider
    {
        AttachmentInfo GetAttachment(Guid attachmentId);

        void AddAttachment(AttachmentsTableParameters parameters);

        void UpdateAttachment(AttachmentsTableParameters parameters);

        void DeleteAttachment(Guid attachmentId);
    }
}
