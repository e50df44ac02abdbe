using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Adds send and receive filters, plus an on/off switch, to a notification service.
    /// </summary>
    public interface IFilteredNotificationService : INotificationService
    {
        /// <summary>
        /// Gets or sets a value whether the notification service will accept notification messages.
        /// When the service is disabled it will not accept notification messages even when they pass through the receive filter.
        /// </summary>
        /// <value><c>true</c> if [enable filter]; otherwise, <c>false</c>.</value>
        bool EnableFilter { get; set; }

        /// <summary>
        /// Gets a value whether the notification will be sent.
        /// This is called before initiating a sent message process.
        /// <see cref="INotificationService.Notify"/>
        /// </summary>
        /// <param name="notificationMessage">The notification message.</param>
        /// <returns><c>true</c> if message will be processed; otherwise, <c>false</c>.</returns>
        bool NotifyFilter(NotificationMessage notificationMessage);

        /// <summary>
        /// Gets a value whether the notification will be accepted.
        /// This is called before initiating a received message process.
        /// </summary>
        /// <param name="notificationMessage">The notification message.</param>
        /// <returns>
        ///   <c>true</c> if message will be processed; otherwise, <c>false</c>.
        /// </returns>
        bool ReceiveFilter(NotificationMessage notificationMessage);
    }
}
