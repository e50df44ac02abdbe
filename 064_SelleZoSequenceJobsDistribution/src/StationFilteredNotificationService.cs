/*
 * Wraps a notification service so that one station sends only its own messages and receives only
 * those meant for it. Incoming notifications pass through ReceiveFilter before Receive is raised,
 * and outgoing ones pass NotifyFilter before they reach the inner service. The active filters are
 * rebuilt on every EnableFilter set, and when the inner service also filters, its filters are
 * chained after these.
 */
using System;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Jobs.Distribution
{
    internal class StationFilteredNotificationService : IFilteredNotificationService
    {
        private readonly INotificationService notificationService;
        private readonly IStationDetails stationDetails;
        private readonly string groupName;

        /// <summary>
        /// Delegates chosen by SetFilter; the constructor sets EnableFilter before it subscribes to
        /// incoming messages, so these are in place before the first message arrives.
        /// </summary>
        private Func<NotificationMessage, bool> notifyFilter;
        private Func<NotificationMessage, bool> receiveFilter;
        private bool enableFilter;
        private bool isDisposed;

        public event EventHandler<NotificationEventArgs> Receive;

        public bool EnableFilter
        {
            get => this.enableFilter;
            set
            {
                this.enableFilter = value;
                this.SetFilter();
            }
        }

        public StationFilteredNotificationService(
            INotificationService notificationService,
            IStationDetails stationDetails,
            string groupName)
        {
            this.notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            this.stationDetails = stationDetails ?? throw new ArgumentNullException(nameof(stationDetails));
            this.groupName = groupName;

            // Must come before the subscription below so receiveFilter exists before the first
            // message; notificationService must already be assigned so SetFilter can detect an
            // inner filtered service.
            this.EnableFilter = true;

            this.notificationService.Receive += this.OnUnfilteredMessageReceived;
        }

        private void SetFilter()
        {
            if (this.EnableFilter)
            {
                if (this.notificationService is IFilteredNotificationService filtered)
                {
                    this.notifyFilter = message => this.NotifyFilterSelf(message) && filtered.NotifyFilter(message);
                    this.receiveFilter = message => this.ReceiveFilterGroup(message) && this.ReceiveFilterSelf(message) && filtered.ReceiveFilter(message);

                    // Turns the inner filters on as well; disabling this wrapper later leaves the
                    // inner setting unchanged.
                    filtered.EnableFilter = this.EnableFilter;
                }
                else
                {
                    this.notifyFilter = this.NotifyFilterSelf;
                    this.receiveFilter = message => this.ReceiveFilterGroup(message) && this.ReceiveFilterSelf(message);
                }
            }
            else
            {
                // Disabled: everything goes out, and incoming messages are still held to this
                // station's group.
                this.notifyFilter = msg => true;
                this.receiveFilter = this.ReceiveFilterGroup;
            }
        }

        public bool NotifyFilter(NotificationMessage notificationMessage)
        {
            return this.notifyFilter(notificationMessage);
        }

        public bool ReceiveFilter(NotificationMessage notificationMessage)
        {
            return this.receiveFilter(notificationMessage);
        }

        private bool ReceiveFilterGroup(NotificationMessage notificationMessage)
        {
            if (notificationMessage is Message message)
            {
                // A blank group name reaches every group: if this group is "B", messages with ""
                // or "B" pass and "A" is dropped. Non-Message notifications are always rejected.
                return string.IsNullOrWhiteSpace(message.GroupName) || message.GroupName == this.groupName;
            }

            return false;
        }

        private bool ReceiveFilterSelf(NotificationMessage notificationMessage)
        {
            // ForceLeaderMessage skips the recipient and sender checks, so even this station's own
            // one is received; other messages must be addressed to this station and come from
            // another one.
            return notificationMessage is Message message &&
                   (message is ForceLeaderMessage ||
                   (message.IsIntendedFor(this.stationDetails) && !message.IsFrom(this.stationDetails)));
        }

        private bool NotifyFilterSelf(NotificationMessage notificationMessage)
        {
            // Only Message instances sent by this station go out; Notify drops anything else
            // without an error.
            if (notificationMessage is Message message)
            {
                return message.IsFrom(this.stationDetails);
            }

            return false;
        }

        private void OnUnfilteredMessageReceived(object sender, NotificationEventArgs e)
        {
            if (this.ReceiveFilter(e.Message))
            {
                this.Receive?.Invoke(sender, e);
            }
        }

        public void Notify(NotificationMessage notificationMessage)
        {
            if (this.NotifyFilter(notificationMessage))
            {
                this.notificationService.Notify(notificationMessage);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    // The wrapper owns the inner service and disposes it.
                    this.notificationService.Dispose();
                }

                this.isDisposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
        }
    }
}
