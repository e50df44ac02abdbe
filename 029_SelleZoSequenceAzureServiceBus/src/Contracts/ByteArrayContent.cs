/*
 * Message body made of raw bytes; Save copies those bytes into the stream that
 * AzureServiceBusClient.Send hands to the SDK message.
 */
namespace SelleZo.Sequence.AzureServiceBus.Contracts
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using SelleZo.Sequence.AzureServiceBus.Utility;

    [Serializable]
    [DataContract]
    public class ByteArrayContent : MessageBodyContent
    {
        private byte[] body;

        public ByteArrayContent()
        { }

        [DataMember(EmitDefaultValue = false)]
        public byte[] Body
        {
            get { return body; }
            set
            {
                body = value;
                // Any assignment marks the body as present, including null, so Send will call
                // Save.
                bodyHasValue = true;
            }
        }

        public override void Save(Stream stream)
        {
            Guard.ArgumentNotNull(nameof(stream), stream);

            // BinaryWriter.Write(byte[]) writes the bytes with no length prefix. The writer is not
            // disposed so the stream stays open, and Position is reset to 0 so the SDK reads from
            // the start.
            var writer = new BinaryWriter(stream);
            writer.Write(Body);
            writer.Flush();
            stream.Position = 0;
        }
    }
}
