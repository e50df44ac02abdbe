/*
 * Carries an XML string body and saves it as text into a given stream.
 */
using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.AzureServiceBus.Utility;

namespace SelleZo.Sequence.AzureServiceBus.Contracts
{
    [Serializable]
    [DataContract]
    public class XmlContent : StringContent<XmlBody>
    {
        public XmlContent() : base(null)
        {
        }

        public override void Save(System.IO.Stream stream)
        {
            Guard.ArgumentNotNull("stream", stream);

            // The writer is flushed but not disposed, so the caller's stream stays open.
            var writer = new System.IO.StreamWriter(stream);
            writer.Write(Body.Value);
            writer.Flush();
            // Rewinding lets a reader start at the text, and needs a seekable stream.
            stream.Position = 0;
        }
    }
}
