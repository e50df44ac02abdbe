/*
 * Sends station messages through a notification service, first stamping the group name, scope and
 * sender name from the station context. TrySend makes one attempt, TrySendAsync repeats it with
 * delays, and SendAsync runs that retry loop fire-and-forget and reports a final failure through
 * ConnectivityLost. MessageSent fires only after a successful notify.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Jobs.Distribution
{
    internal class MessageSender
    {
        private readonly INotificationService notificationService;
        private readonly IStationContext stationContext;

        public event Action<Message> MessageSent;
        public event Action ConnectivityLost;

        public MessageSender(INotificationService notificationService, IStationContext stationContext)
        {
            this.notificationService = notificationService;
            this.stationContext = stationContext;
        }

        public bool TrySend([NotNull] Message message)
        {
            try
            {
                message.GroupName = this.stationContext.MessageOptions.GroupName;
                message.Scope = this.stationContext.MessageOptions.Scope;
                message.SenderName = message.Sender.ToString();
                this.notificationService.Notify(message);
            }
            catch
            {
                // Any exception from stamping or notifying, including one caused by a null Sender,
                // turns into false.
                return false;
            }

            // Raised outside the try, so an exception from a handler propagates instead of
            // counting as a failed send.
            this.MessageSent?.Invoke(message);
            return true;
        }

        public async Task<bool> TrySendAsync(Message message, int retries, CancellationToken cancellationToken)
        {
            bool success = false;
            // Makes one attempt and at most retries more, waiting after each failed one; zero
            // retries makes the one attempt only.
            while (retries-- >= 0 && !(success = this.TrySend(message)))
            {
                // Also waits after the last failed attempt: with 3 retries and the default
                // 2-second interval, four failures take at least 8 seconds.
                await Task.Delay(this.stationContext.TimingOptions.RetrySendMessageInterval, cancellationToken);
            }

            return success;
        }

        public async void SendAsync(Message message, CancellationToken cancellationToken)
        {
            bool sent;
            try
            {
                sent = await this.TrySendAsync(message, this.stationContext.MessageOptions.MaxSendMessageRetries, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation ends quietly, without logging and without ConnectivityLost.
                return;
            }

            if (sent)
                return;

            this.stationContext.Logger.Warning($"Failed to send {message.GetType().Name}. Connectivity lost.");
            this.ConnectivityLost?.Invoke();
        }
    }
}
