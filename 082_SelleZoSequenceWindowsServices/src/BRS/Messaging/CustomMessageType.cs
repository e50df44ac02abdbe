/*
 * Pairs a message type id with the sender mode used for it.
 */
using System;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    public sealed class CustomMessageType
    {
        public Guid Id { get; set; }

        public MessageSystemSenderMode SenderMode { get; set; }
    }
}
