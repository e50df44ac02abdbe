/*
 * A serializable collection of a message's attachment sources, owned by a Message under a
 * qualified name.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// The attachments of a message.
    /// </summary>
    [Serializable]
    public sealed class MessageAttachmentCollection : WorkflowElementCollection<MessageAttachment>
    {
        public MessageAttachmentCollection(string qualifiedName, Message owner)
            : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Deserialization constructor, used when the collection is read back from serialized data.
        /// </summary>
        private MessageAttachmentCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
