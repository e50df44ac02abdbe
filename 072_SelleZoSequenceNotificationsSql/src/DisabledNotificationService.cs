/*
 * Null-object notification service: Notify discards every message, Dispose frees nothing, and this
 * class never raises Receive.
 */
namespace SelleZo.Sequence.Notifications.Sql
{
    using System;
    using SelleZo.Sequence.Runtime;

    internal sealed class DisabledNotificationService : INotificationService
    {
        public event EventHandler<NotificationEventArgs> Receive;

        public void Notify(NotificationMessage message)
        {
        }

        public void Dispose()
        {
        }
    }
}
