using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Notifications
{
    /// <summary>
    /// Action is a raw byte, so both sides must agree on what each value means; nothing here
    /// restricts the range.
    /// </summary>
    [DataContract]
    public class JobNotification
    {
        [DataMember]
        public string JobHostName { get; set; }

        /// <summary>
        /// The group of hosts the notice is for; a host takes it when its group or its name matches.
        /// </summary>
        [DataMember]
        public string JobHostGroupName { get; set; }
        
        [DataMember]
        public Guid JobId { get; set; }
        
        [DataMember]
        public byte Action { get; set; }
    }

    /// <summary>
    /// Same shape as JobNotification but a separate contract, so the two are not interchangeable
    /// when serialized.
    /// </summary>
    [DataContract()]
    public sealed class JobStoreNotification
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public JobStoreNotification() { }

        /// <summary>
        /// Job Host name.
        /// </summary>
        [DataMember()]
        public string JobHostName { get; set; }

        /// <summary>
        /// Job Host group name.
        /// </summary>
        [DataMember()]
        public string JobHostGroupName { get; set; }
        
        /// <summary>
        /// Job ID.
        /// </summary>
        [DataMember()]
        public Guid JobId { get; set; }

        /// <summary>
        /// Raw byte action, unchecked here, just as in JobNotification.
        /// </summary>
        [DataMember()]
        public byte Action { get; set; }
        }
}
