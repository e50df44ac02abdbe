namespace SelleZo.Sequence.Jobs.AzureServiceBus
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The listener job's settings: the Service Bus namespace, the queue or topic it listens on
    /// and, for a topic, the subscription it reads.
    /// </summary>
    [System.ComponentModel.Designer(ServiceBusTypeNames.AzureServiceBusListenerCommandDesigner, typeof(SelleZo.Sequence.ComponentModel.IWebDesigner))]
    [JobHandler(ServiceBusTypeNames.AzureServiceBusJobHandler)]
    [DataContract]
    public sealed class AzureServiceBusListenerCommand : ListenerCommand
    {
        [DataMember]
        public string ConnectionString { get; set; }

        [DataMember]
        public ClientType ClientType { get; set; }

        /// <summary>
        /// The queue path for a queue client, the topic path for a subscription client.
        /// </summary>
        [DataMember]
        public string EntityPath { get; set; }

        [DataMember]
        public string SubscriptionName { get; set; }
    }
}
