/*
 * Acts as the worker's starting state and the one it falls back to. It keeps sending
 * LeaderQueryMessage until another station's message names a leader, then switches to the
 * factory's worker state for that leader. The message handlers write the leader and Run reads it
 * under the same lock. Reports in this state carry only the state name, and the disconnect message
 * has no recipients or work report because no leader is known.
 */
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Jobs.Distribution.Messages;
using System;
using System.Threading;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Workers
{
    internal class WaitForLeaderAnnouncementState : StationStateBase<WorkerStationContext>
    {
        /// <summary>
        /// A manual-reset event stays set once set, so a leader message that arrives before the
        /// wait starts is not lost.
        /// </summary>
        private readonly ManualResetEvent leaderSignal;
        private readonly object locker;
        private IStationDetails leader;

        public WaitForLeaderAnnouncementState(WorkerStationContext context, IFilteredNotificationService notificationService)
            : base(context, notificationService)
        {
            leaderSignal = new ManualResetEvent(false);
            this.locker = new object();
        }

        protected override async void Run()
        {
            // Each attempt builds a new query message, and the loop repeats until the call returns
            // true.
            while (!await this.SendMessageUntilSignalAsync(() => new LeaderQueryMessage() { Sender = this.Context.Details }, this.leaderSignal))
            {
            }
            // The lock keeps a handler from changing the leader while the next state is built from
            // it. The last leader recorded before the lock is taken wins.
            lock (this.locker)
                this.RaiseChangeState(this.Context.WorkerStatesFactory.GetWorkerState(this.leader, this.Context, NotificationService));
        }

        protected override StationReportMessage CreateStationReportMessage()
        {
            return new WorkerStationReportMessage()
            {
                Sender = Context.Details,
                CurrentState = GetType().Name
            };
        }

        protected override StationDisconnectedMessage CreateStationDisconnectedMessage()
        {
            return new WorkerStationDisconnectedMessage()
            {
                Sender = Context.Details
            };
        }

        protected override void OnMessage(QueryWorkBatchMessage message)
        {
            this.HandleMessageFromLeader(message);
        }

        protected override void OnMessage(LeaderMessage message)
        {
            this.HandleMessageFromLeader(message);
        }

        protected override void OnMessage(ForceLeaderMessage message)
        {
            this.HandleMessageFromLeader(message);
        }

        private void HandleMessageFromLeader(Message message)
        {
            // This station's own messages are ignored, so the worker never picks itself as leader.
            if (!message.IsFrom(Context.Details))
            {
                lock (this.locker)
                {
                    // Any of the three message types sets the leader; a later one overwrites an
                    // earlier one.
                    this.leader = message.Sender;
                    this.leaderSignal.SafeSet();
                }
            }
        }

        protected override void OnDisposing()
        {
            // The event is set before it is closed, so a pending wait on it is released.
            this.leaderSignal.SafeSet();
            this.leaderSignal.Close();
            this.leaderSignal.Dispose();
        }
    }
}
