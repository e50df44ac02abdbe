/*
 * Holds a message's attachment definitions as a workflow element collection bound to its owning
 * message. The private constructor serves deserialization of this serializable type.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Net.Email
{
    [Serializable]
    public sealed class EmailAttachmentCollection : WorkflowElementCollection<EmailAttachment>
    {
        public EmailAttachmentCollection(string qualifiedName, EmailMessage owner)
            : base(qualifiedName, owner)
        {
        }

        private EmailAttachmentCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

    }
}
