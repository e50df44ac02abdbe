/*
 * Immutable holder for one message read from the broker queue, with its conversation handle,
 * enqueue time and raw body bytes, all set once by the constructor.
 */
namespace SelleZo.Sequence.Notifications.Sql
{
    using System;

    internal sealed class EngineEventNotificationMessage
    {
        internal EngineEventNotificationMessage(Guid conversationHandle, DateTime enqueueTime, byte[] content)
        {
            ConversationHandle = conversationHandle;
            EnqueueTime = enqueueTime;
            Content = content;
        }

        public Guid ConversationHandle { get; }

        public DateTime EnqueueTime { get; }

        public byte[] Content { get; }
    }
}
