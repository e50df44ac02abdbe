/*
 * One message type entry of the messaging section, keyed by its Guid id and naming the
 * MessageSystemSenderMode for that type.
 */
using System;
using System.Configuration;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class MessageTypeConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("id", IsRequired = true, IsKey = true)]
        public virtual Guid Id
        {
            get { return (Guid)base["id"]; }
            set { base["id"] = value; }
        }

        /// <summary>
        /// An enum attribute parsed by member name; a name that is not a member makes loading fail.
        /// </summary>
        [ConfigurationProperty("senderMode", IsRequired = true)]
        public MessageSystemSenderMode SenderMode
        {
            get { return (MessageSystemSenderMode)base["senderMode"]; }
            set { base["senderMode"] = value; }
        }
    }
}
