/*
 * Shared behaviour for the station that currently leads. On Run it broadcasts a LeaderMessage and
 * starts a heartbeat. The heartbeat is told about the recipients of every outgoing message through
 * OnMessageSent, and about stations heard from through heartbeat and election messages, so
 * stations that go silent time out. Timed-out or disconnected stations are removed from the
 * heartbeat before being passed to the derived class. Challenges from other stations are settled
 * by rank: if this station CanLead over the sender it re-announces itself to that sender,
 * otherwise it moves to redundancy or election.
 */
using System;
using System.Linq;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal abstract class LeaderState : LeaderStationStateBase
    {
        /// <summary>
        /// Shared by the heartbeat callbacks and the message handlers. It is created and wired in
        /// the constructor, started in Run and disposed in OnDisposing.
        /// </summary>
        private readonly Heartbeat heartbeat;

        public LeaderState(LeaderStationContext context, IFilteredNotificationService notificationService)
            : base(context, notificationService)
        {
            this.heartbeat = new Heartbeat(context.TimingOptions, context.StationDetailsComparer);
            this.heartbeat.HeartbeatTimeout += this.OnHeartbeatTimeout;
            this.heartbeat.SendHeartbeat += this.OnSendHeartbeat;
        }

        /// <summary>
        /// Called after the station has already been removed from the heartbeat; the report comes
        /// from the disconnect message.
        /// </summary>
        protected abstract void OnStationDisconnected(IStationDetails station, WorkBatchReport workBatchReport);

        /// <summary>
        /// Receives the whole timed-out group in one call, after every member has been removed from
        /// the heartbeat.
        /// </summary>
        protected abstract void OnStationsTimedout(IEnumerable<IStationDetails> stations);

        private void OnSendHeartbeat(IEnumerable<IStationDetails> stations)
        {
            if (this.Context.Logger.IsDebugEnabled())
            {
                // An empty station list is logged as an asterisk instead of a list of ids.
                this.Context.Logger.Debug("Sending heartbeat to " + (stations.Any() ? string.Join(",", stations.Select(s => s.Id)) : "*"));
            }
            // The send is recorded in the heartbeat before the heartbeat message goes out to the
            // same stations.
            this.heartbeat.Send(stations);
            this.Send(new HeartbeatMessage { Sender = this.Context.Details, Recipients = stations });
        }

        private void OnHeartbeatTimeout(IEnumerable<IStationDetails> stations)
        {
            if (this.Context.Logger.IsWarningEnabled())
            {
                if (stations.Count() == 1)
                {
                    this.Context.Logger.Warning($"Heartbeat time-out for station {stations.First().Id}");
                }
                else
                {
                    this.Context.Logger.Warning($"Heartbeat time-out for stations {string.Join(", ", stations.Select(s => s.Id))}");
                }
            }
            this.HandleTimedoutStations(stations);
        }

        protected override void OnConnectivityLost()
        {
            base.OnConnectivityLost();
            this.RaiseChangeState(this.GetInitializationState());
        }

        private void HandleDisconnectedStation(IStationDetails station, WorkBatchReport workBatchReport)
        {
            this.heartbeat.Remove(station);
            this.OnStationDisconnected(station, workBatchReport);
        }

        private void HandleTimedoutStations(IEnumerable<IStationDetails> stations)
        {
            foreach (var station in stations)
            {
                this.heartbeat.Remove(station);
            }

            this.OnStationsTimedout(stations);
        }

        protected override void Run()
        {
            // Leadership is announced to all stations first, and only then is the heartbeat
            // started.
            this.AnnounceLeadership();
            this.heartbeat.Start();
        }

        protected override void OnMessage(LeaderQueryMessage message)
        {
            // A leader query is answered with an announcement addressed only to the station that
            // asked.
            this.AnnounceLeadership(message.Sender);
        }

        protected override void OnMessage(WorkerStationDisconnectedMessage message)
        {
            this.HandleDisconnectedStation(message.Sender, message.WorkBatchReport);
        }

        protected override void OnMessage(WorkBatchAssignmentMessage message)
        {
            this.HandleAnotherLeader(message);
        }

        protected override void OnMessage(QueryWorkBatchMessage message)
        {
            this.HandleAnotherLeader(message);
        }

        protected override void OnMessage(LeaderMessage message)
        {
            this.HandleAnotherLeader(message);
        }

        protected override void OnMessage(ForceLeaderMessage message)
        {
            if (!message.IsFrom(this.Context.Details))
            {
                this.RaiseChangeState(this.GetLeaderRedundancyState(message.Sender));
            }
        }

        protected override void OnMessage(HeartbeatMessage message)
        {
            // Ignores its own heartbeats and any heartbeat not explicitly addressed to this
            // station.
            if (!message.IsFrom(this.Context.Details) && message.IsExplicitlyIntendedFor(this.Context.Details))
            {
                this.OnMessageReceivedFromStation(message.Sender);
                this.OnHeartbeatMessageReceived(message.Sender);
            }
        }

        /// <summary>
        /// Hook for derived leaders; it runs after the sender has been recorded as heard from.
        /// </summary>
        protected virtual void OnHeartbeatMessageReceived(IStationDetails fromStation)
        {
        }

        protected override void OnMessage(ElectionMessage message)
        {
            if (!message.IsFrom(this.Context.Details))
            {
                // A lower-ranked station that calls an election gets a direct leadership
                // announcement in reply. A higher-ranked one sends this station into election.
                if (this.Context.Details.CanLead(message.Sender, this.StationDetailsComparer))
                {
                    this.OnMessageReceivedFromStation(message.Sender);
                    this.AnnounceLeadership(message.Sender);
                }
                else
                {
                    this.RaiseChangeState(this.GetElectionState());
                }
            }
        }

        private void HandleAnotherLeader(Message message)
        {
            if (!message.IsFrom(this.Context.Details))
            {
                if (this.Context.Details.CanLead(message.Sender, this.StationDetailsComparer))
                {
                    // Returning after the re-announcement keeps this station leading. Otherwise
                    // the sender outranks it, and this station becomes its follower.
                    this.AnnounceLeadership(message.Sender);
                    return;
                }

                this.RaiseChangeState(this.GetLeaderRedundancyState(message.Sender));
            }
        }

        private void AnnounceLeadership()
        {
            this.Send(new LeaderMessage { Sender = this.Context.Details });
        }

        private void AnnounceLeadership(IStationDetails toStation)
        {
            this.Send(new LeaderMessage { Sender = this.Context.Details, Recipients = toStation.AsArray() });
        }

        protected override void OnMessageSent(Message message)
        {
            // Passes each outgoing message's recipients to the heartbeat as stations that were
            // sent to.
            this.heartbeat.Send(message.Recipients);
        }

        protected void OnMessageReceivedFromStation(IStationDetails stationDetails)
        {
            if (stationDetails is InterceptorStationDetails)
            {
                // Interceptor should not be part of heartbeat mechanism.
            }
            else
            {
                this.heartbeat.Receive(stationDetails);
            }
        }

        protected override void OnDisposing()
        {
            this.heartbeat.Dispose();
        }
    }
}
