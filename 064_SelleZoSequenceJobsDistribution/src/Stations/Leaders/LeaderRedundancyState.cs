/*
 * Keeps a follower station attached to a known leader, using a heartbeat to track when the leader
 * was last heard from. Work-assignment, work-query and heartbeat messages from the leader each
 * mark it as alive. Losing the leader through a heartbeat timeout, a disconnect notice or an
 * outranking election message sends the station into election. A leader announcement or
 * forced-leader message from a third station switches to a new redundancy state under that sender,
 * while a force sent by this station itself promotes it to LeaderState. The notification filter is
 * off while this state is active, and the RaiseChangeState override turns it back on before any
 * transition.
 */
using System;
using System.Linq;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    internal class LeaderRedundancyState : LeaderStationStateBase, IStateWithLeader
    {
        #region Fields

        private Heartbeat heartbeat;

        #endregion Fields

        #region Constructors

        public LeaderRedundancyState(IStationDetails leader, LeaderStationContext context, IFilteredNotificationService notificationService)
            : base(context, notificationService)
        {
            this.LeaderDetails = leader;

            // Filtering is switched off so every incoming message reaches these handlers; it is
            // restored in RaiseChangeState.
            this.NotificationService.EnableFilter = false;

            this.heartbeat = new Heartbeat(context.TimingOptions, context.StationDetailsComparer);
            this.heartbeat.HeartbeatTimeout += this.OnHeartbeatTimeout;
            this.heartbeat.SendHeartbeat += this.OnSendHeartbeat;
        }

        private void OnSendHeartbeat(System.Collections.Generic.IEnumerable<IStationDetails> stations)
        {
            // Records the send in the heartbeat before broadcasting, and addresses the heartbeat
            // message to exactly the stations the heartbeat passed in.
            this.heartbeat.Send(stations);
            this.Send(new HeartbeatMessage { Sender = this.Context.Details, Recipients = stations });
        }

        private void OnHeartbeatTimeout(System.Collections.Generic.IEnumerable<IStationDetails> stations)
        {
            // Timeouts reported for other stations are ignored here; only the leader's timeout
            // starts an election.
            if (stations.Contains(this.LeaderDetails))
            {
                this.Context.Logger.Information("Leader heartbeat was timed-out.");
                this.StartElection();
            }
        }
        #endregion Constructors

        #region Properties

        public IStationDetails LeaderDetails { get; }

        #endregion Properties

        #region Protected Methods
        protected override void OnConnectivityLost()
        {
            base.OnConnectivityLost();
            this.RaiseChangeState(this.GetInitializationState());
        }

        protected override StationReportMessage CreateStationReportMessage()
        {
            return new LeaderStationReportMessage
            {
                Sender = this.Context.Details,
                CurrentState = this.GetType().Name,
                LeaderDetails = this.LeaderDetails
            };
        }

        protected override void OnMessage(WorkBatchAssignmentMessage message)
        {
            if (this.FromLeader(message))
            {
                this.heartbeat.Receive(this.LeaderDetails);
            }
        }

        protected override void OnMessage(QueryWorkBatchMessage message)
        {
            if (this.FromLeader(message))
            {
                this.heartbeat.Receive(this.LeaderDetails);
            }
        }

        protected override void OnMessage(HeartbeatMessage message)
        {
            if (this.FromLeader(message))
            {
                this.heartbeat.Receive(this.LeaderDetails);
            }
        }

        protected override void OnMessage(ElectionMessage message)
        {
            // If this station outranks the election's sender, it starts its own election instead
            // of staying with the current leader.
            if (this.Context.Details.CanLead(message.Sender, this.StationDetailsComparer))
            {
                this.StartElection();
            }
        }

        protected override void OnMessage(LeaderStationDisconnectedMessage message)
        {
            if (message.IsFrom(this.LeaderDetails))
            {
                this.Context.Logger.Information("Leader is disconnected.");
                this.StartElection();
            }
        }

        protected override void OnMessage(LeaderMessage message)
        {
            // Announcements from the current leader or from this station are skipped. Any other
            // announcer replaces the current leader only if it outranks it.
            if (!message.IsFrom(this.LeaderDetails, this.Context.Details))
            {
                if (message.Sender.CanLead(this.LeaderDetails, this.StationDetailsComparer))
                {
                    this.RaiseChangeState(this.GetLeaderRedundancyState(message.Sender));
                }
            }
        }

        protected override void OnMessage(ForceLeaderMessage message)
        {
            // A self-sent force promotes this station. A force from a third station makes it
            // follow that sender. A force from the current leader changes nothing.
            if (message.IsFrom(this.Context.Details))
            {
                if (this.Context.Logger.IsInformationEnabled())
                {
                    this.Context.Logger.Information($"I am forced to become a leader. Next state is {nameof(LeaderState)}.");
                }

                this.RaiseChangeState(this.GetLeaderState());
            }
            else if (!message.IsFrom(this.LeaderDetails))
            {
                if (this.Context.Logger.IsInformationEnabled())
                {
                    this.Context.Logger.Information($"Leader Id {message.Sender} is forced. Next state is {nameof(LeaderRedundancyState)}.");
                }
                this.RaiseChangeState(this.GetLeaderRedundancyState(message.Sender));
            }
        }
        #endregion

        #region Private Methods

        private bool FromLeader(Message message)
        {
            return message.IsFrom(this.LeaderDetails);
        }

        private void StartElection()
        {
            this.Context.Logger.Information("Starting election...");
            this.RaiseChangeState(this.GetElectionState());
        }

        protected override void RaiseChangeState(StationStateBase<LeaderStationContext> stationState)
        {
            // The filter is re-enabled before delegating, so the next state starts with filtering
            // on.
            this.NotificationService.EnableFilter = true;
            base.RaiseChangeState(stationState);
        }
        #endregion Private Methods

        protected override void Run()
        {
            this.heartbeat.Start();
            // Marks the leader as heard from as soon as the heartbeat starts, so the leader is
            // tracked from the moment this state is entered.
            this.heartbeat.Receive(this.LeaderDetails);
        }

        protected override void OnDisposing()
        {
            // The timeout handler is detached before disposal, so OnHeartbeatTimeout does not run
            // against this state while it is being torn down.
            this.heartbeat.HeartbeatTimeout -= this.OnHeartbeatTimeout;
            this.heartbeat.Dispose();
        }
    }
}
