using System;
using System.Collections.ObjectModel;
using System.Linq;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// The files attached to a sent message, read once when the collection is made.
    /// </summary>
    public sealed class MessageAttachmentInstanceCollection : ReadOnlyCollection<MessageAttachmentInstance>
    {
        internal MessageAttachmentInstanceCollection(MessageInstance messageInstance, IWorkflowEngine engine)
            : base(engine.GetServiceWithCheck<IMessagingInternalService>().GetMessageAttachmentInstances(messageInstance)
                .Select(m => new MessageAttachmentInstance(m, engine)).ToList())
        {
        }

        /// <summary>
        /// The attachment with the id, or null.
        /// </summary>
        public MessageAttachmentInstance this[Guid id]
        {
            get { return Items.FirstOrDefault(a => a.Id == id); }
        }
    }
}
