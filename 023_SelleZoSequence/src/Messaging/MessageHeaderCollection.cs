/*
 * A serializable collection of a message's headers, owned by a Message under a qualified name.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// The headers of a message.
    /// </summary>
    [Serializable]
    public sealed class MessageHeaderCollection : WorkflowElementCollection<MessageHeader>
    {
        public MessageHeaderCollection(string qualifiedName, Message owner)
            : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Deserialization constructor, used when the collection is read back from serialized data.
        /// </summary>
        private MessageHeaderCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
