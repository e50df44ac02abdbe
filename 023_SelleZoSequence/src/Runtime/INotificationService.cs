/*
 * Declares a disposable notification channel that sends NotificationMessage values and raises
 * Receive, and a factory that builds a channel from NotificationServiceOptions.
 */
using System;

namespace SelleZo.Sequence.Runtime
{
    public interface INotificationService : IDisposable
    {
        void Notify(NotificationMessage message);

        event EventHandler<NotificationEventArgs> Receive;
    }

    public interface INotificationServiceFactory
    {
        INotificationService CreateNotificationService(NotificationServiceOptions options);
    }
}
