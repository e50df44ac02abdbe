/*
 * Maps workflow ids to custom message types. A lookup for an unknown id returns null.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    public sealed class MessageTypeInfo
    {
        private Dictionary<Guid, CustomMessageType> messageTypes;

        public MessageTypeInfo()
        {
            this.messageTypes = new Dictionary<Guid, CustomMessageType>();
        }

        public CustomMessageType this[Guid workflowId]
        {
            get
            {
                // Unlike PredefinedSenderEmails, there is no fallback to a Guid.Empty entry.
                // Callers get null and must handle it.
                if (messageTypes.ContainsKey(workflowId))
                    return messageTypes[workflowId];
                return null;
            }
            // Overwrites any existing entry, and a null value is stored as given.
            set { messageTypes[workflowId] = value; }
        }
    }
}
