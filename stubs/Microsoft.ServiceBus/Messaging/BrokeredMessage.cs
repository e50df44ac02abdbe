// Stand-in for Microsoft.ServiceBus.dll (classic Service Bus client): a message with its body bytes and the system and
// user properties the callers set and read. The body stream is copied when the message is made.
namespace Microsoft.ServiceBus.Messaging
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public sealed class BrokeredMessage : IDisposable
    {
        private readonly byte[] body;
        private readonly Dictionary<string, object> properties;
        private TimeSpan timeToLive = TimeSpan.MaxValue;
        private MessageEntity owner;

        public BrokeredMessage()
            : this((Stream)null, false)
        {
        }

        public BrokeredMessage(Stream messageBodyStream, bool ownsStream)
        {
            if (messageBodyStream != null)
            {
                var copy = new MemoryStream();
                messageBodyStream.CopyTo(copy);
                this.body = copy.ToArray();

                if (ownsStream)
                {
                    messageBodyStream.Dispose();
                }
            }
            else
            {
                this.body = new byte[0];
            }

            this.properties = new Dictionary<string, object>();
            this.MessageId = Guid.NewGuid().ToString("N");
        }

        private BrokeredMessage(BrokeredMessage source)
        {
            this.body = source.body;
            this.properties = new Dictionary<string, object>(source.properties);
            this.MessageId = source.MessageId;
            this.ContentType = source.ContentType;
            this.PartitionKey = source.PartitionKey;
            this.ViaPartitionKey = source.ViaPartitionKey;
            this.Label = source.Label;
            this.ReplyTo = source.ReplyTo;
            this.SessionId = source.SessionId;
            this.ReplyToSessionId = source.ReplyToSessionId;
            this.To = source.To;
            this.CorrelationId = source.CorrelationId;
            this.ForcePersistence = source.ForcePersistence;
            this.ScheduledEnqueueTimeUtc = source.ScheduledEnqueueTimeUtc;
            this.timeToLive = source.timeToLive;
        }

        public string MessageId { get; set; }
        public string ContentType { get; set; }
        public string PartitionKey { get; set; }
        public string ViaPartitionKey { get; set; }
        public string Label { get; set; }
        public string ReplyTo { get; set; }
        public string SessionId { get; set; }
        public string ReplyToSessionId { get; set; }
        public string To { get; set; }
        public string CorrelationId { get; set; }
        public bool ForcePersistence { get; set; }
        public DateTime ScheduledEnqueueTimeUtc { get; set; }

        public TimeSpan TimeToLive
        {
            get { return this.timeToLive; }
            set
            {
                if (value <= TimeSpan.Zero)
                    throw new ArgumentOutOfRangeException(nameof(value));
                this.timeToLive = value;
            }
        }

        public IDictionary<string, object> Properties
        {
            get { return this.properties; }
        }

        public DateTime EnqueuedTimeUtc { get; internal set; }

        public DateTime ExpiresAtUtc
        {
            get
            {
                return this.timeToLive >= DateTime.MaxValue - this.EnqueuedTimeUtc ? DateTime.MaxValue : this.EnqueuedTimeUtc + this.timeToLive;
            }
        }

        public long SequenceNumber { get; internal set; }

        public Guid LockToken { get; internal set; }

        public int DeliveryCount { get; internal set; }

        public long Size
        {
            get { return this.body.Length; }
        }

        /// <summary>
        /// The body as a stream (T is Stream) or, for any other T, as the object the data contract
        /// serializer wrote.
        /// </summary>
        public T GetBody<T>()
        {
            // GetBody can be called any number of times here, whereas the Service Bus client
            // allows one call and throws InvalidOperationException on a second because the body
            // stream has been consumed.
            if (typeof(T) == typeof(Stream))
                return (T)(object)new MemoryStream(this.body, false);

            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
            using (var reader = System.Xml.XmlDictionaryReader.CreateBinaryReader(this.body, System.Xml.XmlDictionaryReaderQuotas.Max))
            {
                return (T)serializer.ReadObject(reader);
            }
        }

        public BrokeredMessage Clone()
        {
            return new BrokeredMessage(this);
        }

        /// <summary>
        /// Settles a message received in PeekLock mode: it leaves its entity for good.
        /// </summary>
        public void Complete()
        {
            this.Settle().Complete(this);
        }

        /// <summary>
        /// Hands a locked message back to its entity, to be received again.
        /// </summary>
        public void Abandon()
        {
            this.Settle().Abandon(this);
        }

        public void DeadLetter()
        {
            this.Settle().DeadLetter(this);
        }

        internal void Lock(MessageEntity entity)
        {
            this.owner = entity;
            this.LockToken = Guid.NewGuid();
            this.DeliveryCount++;
        }

        private MessageEntity Settle()
        {
            MessageEntity entity = this.owner;
            if (entity == null)
                throw new InvalidOperationException("The operation cannot be completed because the receive mode is not PeekLock or the message was not received.");
            this.owner = null;
            return entity;
        }

        /// <summary>
        /// Disposing does nothing in this stub and the message stays usable, whereas the Service
        /// Bus client releases the body stream and then throws ObjectDisposedException on further
        /// use.
        /// </summary>
        public void Dispose()
        {
        }

        public override string ToString()
        {
            return "MessageId:" + this.MessageId;
        }
    }
}
