/*
 * Data-contract shape of a message that workflows fill in and that AzureServiceBusClient.Send
 * turns into an SDK message. Every public property is a DataMember, so the consumer formatter's
 * DataContractSerializer can read and write the message. The adapter that performs the send is
 * kept out of both binary and data-contract serialization, and is attached at call time by the
 * method invoker.
 */
namespace SelleZo.Sequence.AzureServiceBus.Contracts
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [Serializable]
    [DataContract]
    public class BrokeredMessage
    {
        /// <summary>
        /// NonSerialized, together with the missing DataMember on Adapter, means a deserialized
        /// message carries no adapter until the invoker sets one again.
        /// </summary>
        [NonSerialized]
        private AzureServiceBusClientAdapter adapter;

        /// <summary>
        /// When null, the element is omitted from the XML, and Send then keeps the id the SDK
        /// generates.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string MessageId
        {
            get;
            set;
        }

        [DataMember]
        public MessageBodyContent Body { get; set; }

        [DataMember]
        public string ContentType { get; set; }

        [DataMember]
        public string PartitionKey { get; set; }

        [DataMember]
        public string ViaPartitionKey { get; set; }

        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public string ReplyTo { get; set; }

        //
        // Summary:
        //     Gets or sets the session identifier of the session.
        [DataMember]
        public string SessionId { get; set; }

        //
        // Summary:
        //     Gets or sets the time that the message is scheduled to be enqueued.
        [DataMember]
        public DateTime ScheduledEnqueueTimeUtc { get; set; }

        [DataMember]
        public string ReplyToSessionId { get; set; }

        /// <summary>
        /// Left at zero, Send does not copy it and the SDK default applies.
        /// </summary>
        [DataMember]
        public TimeSpan TimeToLive { get; set; }

        [DataMember]
        public string To { get; set; }

        [DataMember]
        public string CorrelationId { get; set; }

        [DataMember]
        public bool ForcePersistence { get; set; }

        internal AzureServiceBusClientAdapter Adapter
        {
            get
            {
                return this.adapter;
            }
            set
            {
                this.adapter = value;
            }
        }

        /// <summary>
        /// The initializer gives new instances an empty list. DataContractSerializer does not run
        /// initializers, so a deserialized message can carry null here, which Send checks for.
        /// </summary>
        [DataMember]
        public List<PropertyPair<string, object>> Properties { get; set; } = new List<PropertyPair<string, object>>();
    }
}
