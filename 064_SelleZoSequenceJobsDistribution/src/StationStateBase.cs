/*
 * Common machinery for a station's state. Each state gets its own cancellation source linked to
 * the context token, a MessageSender over the filtered notification service, and a dispatcher that
 * routes incoming messages by type to overridable handlers. Start sends a station report and then
 * calls Run, Stop sends the state's disconnect message, and RaiseChangeState hands control to a
 * successor through ChangeState. Dispose cancels the source, which makes OnMessage and Start do
 * nothing and stops pending sends, and then unhooks the sender's events.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Logging;

namespace SelleZo.Sequence.Jobs.Distribution
{
    internal abstract class StationStateBase<TStationContext> : IStationState where TStationContext : class, IStationContext
    {
        /// <summary>
        /// Copied once from the context's timing options and passed to each signal wait in
        /// SendMessageUntilSignalAsync.
        /// </summary>
        private readonly TimeSpan electionTimeout;
        private readonly MessageSender messageSender;

        protected CancellationTokenSource CancellationTokenSource { get; }

        protected bool IsDisposed { get; private set; }

        protected IFilteredNotificationService NotificationService { get; }

        protected IStationDetailsComparer StationDetailsComparer => this.Context.StationDetailsComparer;

        protected TStationContext Context { get; }

        protected Logging.ILogger Logger => this.Context.Logger;

        public event Action<IStationState> ChangeState;

        protected StationStateBase(TStationContext context, IFilteredNotificationService notificationService)
        {
            this.Context = context ?? throw new ArgumentNullException(nameof(context));
            this.electionTimeout = context.TimingOptions.ElectionTimeout;

            // Cancelled either by the context token or by Dispose, so shutting down the station or
            // leaving this state both stop its sends.
            this.CancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken, new CancellationTokenSource().Token);

            this.NotificationService = notificationService;

            this.messageSender = new MessageSender(this.NotificationService, context);
            // Subclasses react through the OnConnectivityLost and OnMessageSent overrides; Dispose
            // removes both handlers.
            this.messageSender.ConnectivityLost += this.OnConnectivityLost;
            this.messageSender.MessageSent += this.OnMessageSent;
        }

        protected virtual void OnMessageSent(Message message)
        {
        }

        protected virtual void OnConnectivityLost()
        {
            this.Context.Logger.Warning("Connectivity lost");
        }

        protected void Send(Message message)
        {
            // Fire-and-forget: retries up to MaxSendMessageRetries and, if every attempt fails,
            // raises ConnectivityLost, which lands in OnConnectivityLost.
            this.messageSender.SendAsync(message, this.CancellationTokenSource.Token);
        }

        protected async Task<bool> SendMessageUntilSignalAsync(Func<Message> createMessage, EventWaitHandle signal)
        {
            // Each round sends a freshly created message with one retry allowed, then passes the
            // election timeout to SafeWaitOne; a true result returns true. Three rounds that are
            // sent but get no answer return false, which takes about 15 seconds with the default
            // 5-second election timeout plus send time. A failed send sets i to -1 and restarts
            // the count, so failures repeat until the signal or cancellation comes; cancellation
            // during a retry delay throws OperationCanceledException to the caller.
            for (var i = 0; i < 3 && !this.CancellationTokenSource.IsCancellationRequested; i++)
            {
                if (await this.messageSender.TrySendAsync(createMessage(), 1, this.CancellationTokenSource.Token))
                {
                    if (signal.SafeWaitOne(this.electionTimeout))
                        return true;
                }
                else
                {
                    i = -1;
                }
            }

            return false;
        }

        public virtual void OnMessage(Message notificationMessage)
        {
            if (notificationMessage == null)
                throw new ArgumentNullException(nameof(notificationMessage));

            // After Dispose or context cancellation, incoming messages are dropped.
            if (this.CancellationTokenSource.IsCancellationRequested)
                return;

            switch (notificationMessage)
            {
                // Each m has a concrete static type, so overload resolution picks the typed
                // handler instead of recursing into this method; unmatched types fall through and
                // are ignored.
                case ElectionMessage m: this.OnMessage(m); break;
                case FinishedWorkBatchMessage m: this.OnMessage(m); break;
                case HeartbeatMessage m: this.OnMessage(m); break;
                case WorkBatchAssignmentMessage m: this.OnMessage(m); break;
                case WorkBatchReportMessage m: this.OnMessage(m); break;
                case LeaderMessage m: this.OnMessage(m); break;
                case QueryWorkBatchMessage m: this.OnMessage(m); break;
                case LeaderQueryMessage m: this.OnMessage(m); break;
                case ForceLeaderMessage m: this.OnMessage(m); break;
                case WorkerStationDisconnectedMessage m: this.OnMessage(m); break;
                case LeaderStationDisconnectedMessage m: this.OnMessage(m); break;
                case WhosAliveMessage m: this.OnMessage(m); break;
                case ResumeFromDelayMessage m: this.OnMessage(m); break;
            }
        }

        protected virtual void OnMessage(ElectionMessage message)
        {
        }

        protected virtual void OnMessage(FinishedWorkBatchMessage message)
        {
        }

        protected virtual void OnMessage(HeartbeatMessage message)
        {
        }

        protected virtual void OnMessage(WorkBatchAssignmentMessage message)
        {
        }

        protected virtual void OnMessage(WorkBatchReportMessage message)
        {
        }

        protected virtual void OnMessage(LeaderMessage message)
        {
        }

        protected virtual void OnMessage(ForceLeaderMessage message)
        {
        }

        protected virtual void OnMessage(QueryWorkBatchMessage message)
        {
        }

        protected virtual void OnMessage(WorkerStationDisconnectedMessage message)
        {
        }

        protected virtual void OnMessage(LeaderStationDisconnectedMessage message)
        {
        }

        protected virtual void OnMessage(LeaderQueryMessage message)
        {
        }

        protected virtual void OnMessage(WhosAliveMessage message)
        {
            // By default every state answers a WhosAliveMessage with its station report.
            this.SendStationReport();
        }

        protected virtual void OnMessage(ResumeFromDelayMessage message)
        {
        }

        public void Start()
        {
            if (this.CancellationTokenSource.IsCancellationRequested)
                return;

            this.Logger.Information($"Starting state {this.GetType().Name}...");

            // The report goes out before Run, but SendStationReport is async void, so Run does not
            // wait for the send to finish.
            this.SendStationReport();

            this.Run();
        }

        public virtual async void Stop()
        {
            // Uses CancellationToken.None, so cancelling this state's source does not abort the
            // disconnect message or its retry delays.
            await this.messageSender.TrySendAsync(this.CreateStationDisconnectedMessage(), this.Context.MessageOptions.MaxSendMessageRetries, CancellationToken.None);
        }

        protected virtual void RaiseChangeState(StationStateBase<TStationContext> stationState)
        {
            this.Logger.Information($"Changing state to {stationState.GetType().Name}...");
            // Without a subscriber, nothing happens beyond the log line.
            this.ChangeState?.Invoke(stationState);
        }

        protected abstract void Run();

        protected abstract StationDisconnectedMessage CreateStationDisconnectedMessage();

        protected abstract StationReportMessage CreateStationReportMessage();

        protected virtual async void SendStationReport()
        {
            StationReportMessage message = this.CreateStationReportMessage();
            // Formats the report text only when information logging is on.
            if (this.Context.Logger.IsInformationEnabled())
            {
                string description = $"Sending station report. {message}";
                this.Context.Logger.Information(description);
            }

            // Goes through TrySendAsync directly, so a failed report does not raise
            // ConnectivityLost.
            await this.messageSender.TrySendAsync(message, this.Context.MessageOptions.MaxSendMessageRetries, this.CancellationTokenSource.Token);
        }

        private void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    // Cancelling first makes OnMessage, Start and SendMessageUntilSignalAsync stop
                    // acting before the handlers are removed and OnDisposing runs; IsDisposed
                    // keeps this to one time.
                    this.CancellationTokenSource.Cancel();

                    this.messageSender.ConnectivityLost -= this.OnConnectivityLost;
                    this.messageSender.MessageSent -= this.OnMessageSent;

                    this.OnDisposing();
                }

                this.IsDisposed = true;
            }
        }

        protected virtual void OnDisposing()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
        }
    }
}
