/*
 * Serves as the base for worker states once a leader is known, and tracks the leader's liveness
 * with a Heartbeat. Heartbeats from the leader, and stations that subclasses pass to
 * OnMessageReceivedFromStation, count as received; every sent message counts as sent. The
 * Heartbeat's events either send a HeartbeatMessage or, on timeout, return to waiting for a
 * leader. Leader changes and leader disconnection also switch state through the context's factory,
 * so the mode stays instant or request-driven across changes. Subclasses call base.Run to start
 * the heartbeat, and use FromLeader and LeaderRecipient to filter and address messages.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Jobs.Distribution.Messages;
using SelleZo.Sequence.Logging;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Workers
{
    internal abstract class WorkerState : StationStateBase<WorkerStationContext>, IStateWithLeader
    {
        private readonly IStationDetails leader;
        private Heartbeat heartbeat;

        public WorkerState(IStationDetails leader, WorkerStationContext context, IFilteredNotificationService notificationService) : base(context, notificationService)
        {
            this.leader = leader;
            // Built once as a single-element recipient list for messages sent to the leader.
            this.LeaderRecipient = leader.AsArray();
            this.heartbeat = new Heartbeat(context.TimingOptions, context.StationDetailsComparer);
            this.heartbeat.HeartbeatTimeout += OnHeartbeatTimeout;
            this.heartbeat.SendHeartbeat += OnSendHeartbeat;
        }

        protected IStationDetails[] LeaderRecipient { get; }

        public IStationDetails LeaderDetails => this.leader;

        private void OnSendHeartbeat(System.Collections.Generic.IEnumerable<IStationDetails> stations)
        {
            if (Context.Logger.IsDebugEnabled())
            {
                // "*" is logged when no stations are given.
                Context.Logger.Debug($"Sending heartbeat to {(stations.Any() ? String.Join(",", stations.Select(s => s.Id)) : "*")}");
            }
            Send(new HeartbeatMessage() { Sender = Context.Details, Recipients = stations });
            // The heartbeat itself is recorded as sent to these stations.
            heartbeat.Send(stations);
        }

        protected override void OnConnectivityLost()
        {
            base.OnConnectivityLost();
            // Losing connectivity drops the known leader and starts over in the announcement
            // state.
            this.WaitForLeaderAnnouncement();
        }

        protected override void Run()
        {
            if (Context.Logger.IsInformationEnabled())
            {
                Context.Logger.Information($"{GetType().Name} started");
            }

            heartbeat.Start();
            // Marking the leader as heard at start makes the first timeout count from the moment
            // this state runs.
            heartbeat.Receive(this.leader);
        }

        protected override StationReportMessage CreateStationReportMessage()
        {
            return new WorkerStationReportMessage()
            {
                Sender = Context.Details,
                CurrentState = GetType().Name,
                CurrentWork = Context.WorkBatchManager.GetCurrentWorkBatch(),
                LeaderDetails = LeaderDetails
            };
        }

        protected override StationDisconnectedMessage CreateStationDisconnectedMessage()
        {
            return new WorkerStationDisconnectedMessage()
            {
                Sender = Context.Details,
                Recipients = LeaderDetails.AsArray(),
                WorkBatchReport = Context.WorkBatchManager.GetCurrentWorkBatchReport()
            };
        }

        protected void OnMessageReceivedFromStation(IStationDetails stationDetails)
        {
            // Interceptor stations are not tracked by the heartbeat.
            if (!(stationDetails is InterceptorStationDetails))
                this.heartbeat.Receive(stationDetails);
        }

        protected override void OnMessage(HeartbeatMessage message)
        {
            if (FromLeader(message))
                heartbeat.Receive(leader);
        }

        protected override void OnMessage(LeaderStationDisconnectedMessage message)
        {
            if (FromLeader(message))
            {
                Context.Logger.Information("Leader is disconnected. Waiting for a leader...");
                WaitForLeaderAnnouncement();
            }
        }

        protected override void OnMessage(LeaderMessage message)
        {
            // The switch happens only when the sender outranks the current leader by the comparer;
            // a LeaderMessage from the current leader is ignored.
            if (!FromLeader(message) && message.Sender.CanLead(LeaderDetails, StationDetailsComparer))
            {
                if (Context.Logger.IsInformationEnabled())
                {
                    Context.Logger.Information($"Got a Leader message from another leader ({message.Sender.Id}). Changing leader...");
                }
                ChangeLeader(message.Sender);
            }
        }

        protected override void OnMessage(ForceLeaderMessage message)
        {
            // A forced leader is accepted from any station except this one and the current leader.
            if (!FromLeader(message) && !message.IsFrom(Context.Details))
            {
                if (Context.Logger.IsInformationEnabled())
                {
                    Context.Logger.Information($"Leader Id {message.Sender} is forced. Changing leader...");
                }
                ChangeLeader(message.Sender);
            }
        }

        /// <summary>
        /// The leader is fixed for the life of this state; changing leader creates a new state.
        /// </summary>
        protected bool FromLeader(Message message) => message.IsFrom(this.leader);

        private void OnHeartbeatTimeout(System.Collections.Generic.IEnumerable<IStationDetails> stations)
        {
            Context.Logger.Warning("Leader heartbeat was timed-out.");
            WaitForLeaderAnnouncement();
        }

        protected override void OnMessageSent(Message message)
        {
            // Every outgoing message counts as sent to its recipients.
            heartbeat.Send(message.Recipients);
        }

        protected override void OnDisposing()
        {
            // The handlers are detached before disposal so no event reaches a disposed state.
            heartbeat.HeartbeatTimeout -= OnHeartbeatTimeout;
            heartbeat.SendHeartbeat -= OnSendHeartbeat;
            heartbeat.Dispose();
        }

        private void ChangeLeader(IStationDetails leader)
        {
            // A new state of the same mode bound to the new leader replaces this one.
            this.RaiseChangeState(this.Context.WorkerStatesFactory.GetWorkerState(leader, Context, NotificationService));
        }

        private void WaitForLeaderAnnouncement()
        {
            this.RaiseChangeState(this.Context.WorkerStatesFactory.GetWaitForLeaderAnnouncementState(Context, NotificationService));
        }
    }
}
