/*
 * A serializable collection of the recipients in a recipient set, owned by that RecipientSet under
 * a qualified name.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// The recipients of a recipient set.
    /// </summary>
    [Serializable]
    public sealed class RecipientCollection : WorkflowElementCollection<Recipient>
    {
        public RecipientCollection(string qualifiedName, RecipientSet owner)
            : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Deserialization constructor, used when the collection is read back.
        /// </summary>
        private RecipientCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
