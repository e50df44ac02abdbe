using System;

namespace SelleZo.Sequence.Jobs.Listeners.Email.ObjectModel
{
    /// <summary>
    /// Loads the attachments of a stored message when they are asked for (the
    /// e-mail listener activity's attachment provider).
    /// </summary>
    public interface IAttachmentProvider
    {
        AttachmentCollection GetAttachments(AttachmentType attachmentType);

        Attachment GetAttachment(Guid id);
    }
}
