/*
 * Pairs a notification message with the Guid of the instance it belongs to, as a data contract
 * whose two internal properties the serializer writes and reads.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion


namespace SelleZo.Sequence.Runtime
{
    [DataContract(Namespace = "http://vendor.example/sequence/2008/03/notifications")]
    internal sealed class NotificationMessagePack
    {
        #region Fields

        private Guid instanceId;
        private NotificationMessage message;

        #endregion


        #region Constructors

        /// <summary>
        /// Leaves the Guid empty and the message null until the properties are set.
        /// </summary>
        internal NotificationMessagePack()
        { }
        #endregion

        [DataMember]
        internal Guid InstanceId
        {
            get { return instanceId; }
            set { instanceId = value; }
        }

        [DataMember]
        internal NotificationMessage Message
        {
            get { return message; }
            set { message = value; }
        }
    }
}
