/*
 * Wraps the stored metadata of a sent attachment. It reads the file content on demand through the
 * engine's messaging internal service.
 */
using System;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// A file attached to a sent message; its content is read from the store on first use.
    /// </summary>
    public sealed class MessageAttachmentInstance
    {
        private readonly MessageAttachmentInstanceMetadata metadata;
        private readonly IWorkflowEngine engine;

        internal MessageAttachmentInstance(MessageAttachmentInstanceMetadata metadata, IWorkflowEngine engine)
        {
            this.metadata = metadata;
            this.engine = engine;
        }

        public Guid Id
        {
            get { return metadata.Id; }
        }

        public string FileName
        {
            get { return metadata.FileName; }
        }

        public string ContentType
        {
            get { return metadata.ContentType; }
        }

        public byte[] Content
        {
            get
            {
                // Loads only while metadata.Content is null. The value returned is
                // metadata.Content after the call, so the load has to fill it there, and later
                // reads then return those bytes without another load.
                if (metadata.Content == null)
                {
                    engine.GetServiceWithCheck<IMessagingInternalService>().LoadMessageAttachmentInstanceContent(metadata);
                }
                return metadata.Content;
            }
        }
    }
}
