/*
 * Names the two client kinds, queue or subscription, marked for both data contract and binary
 * serialization.
 */
namespace SelleZo.Sequence.Jobs.AzureServiceBus
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents the supported ClientTypes.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum ClientType
    {
        [EnumMember]
        QueueClient,
        [EnumMember]
        SubscriptionClient
    }
}
