/*
 * Text message bodies. The generic base holds a typed StringBody and exposes it as a plain
 * StringBody through IStringContent, so MessageBodyContent can read either kind. StringContent
 * carries plain text and JsonContent carries JSON. Both Save methods write the body's Value into
 * the stream for AzureServiceBusClient.Send.
 */
namespace SelleZo.Sequence.AzureServiceBus.Contracts
{
    using System.IO;
    using System.Runtime.Serialization;
    using SelleZo.Sequence.AzureServiceBus.Utility;

    [System.Serializable]
    [DataContract]
    public abstract class StringContent<T> : MessageBodyContent, IStringContent
        where T : StringBody
    {
        private T body;

        /// <summary>
        /// Assigns through the setter, so bodyHasValue is true even when no body is passed.
        /// </summary>
        protected StringContent(T body = null)
        {
            Body = body;
        }

        /// <summary>
        /// The explicit implementation returns the typed body as its StringBody base, so the string
        /// conversions work for JsonContent as well.
        /// </summary>
        StringBody IStringContent.Body => body;

        [DataMember(EmitDefaultValue = false)]
        public T Body
        {
            get { return body; }
            set
            {
                body = value;
                bodyHasValue = true;
            }
        }
    }

    [System.Serializable]
    [DataContract]
    public class StringContent : StringContent<StringBody>
    {
        public StringContent()
            : base(null)
        { }

        public StringContent(StringBody body = null)
            : base(body)
        { }

        public override void Save(Stream stream)
        {
            Guard.ArgumentNotNull(nameof(stream), stream);

            // StreamWriter encodes as UTF-8 without a byte order mark by default. It is flushed
            // but not disposed, because disposing it would close the stream Send still needs.
            // Position is reset so the SDK reads from the start.
            var writer = new StreamWriter(stream);
            writer.Write(Body.Value);
            writer.Flush();
            stream.Position = 0;
        }
    }

    [System.Serializable]
    [DataContract]
    public class JsonContent : StringContent<JsonBody>
    {
        public JsonContent()
            : base(null)
        { }

        public override void Save(Stream stream)
        {
            Guard.ArgumentNotNull(nameof(stream), stream);

            // Written exactly like StringContent: the JSON text goes into the stream unchanged as
            // UTF-8.
            var writer = new StreamWriter(stream);
            writer.Write(Body.Value);
            writer.Flush();
            stream.Position = 0;
        }
    }
}
