/*
 * Waits for an outranking station to announce its leadership. Run sends leader queries in rounds,
 * and each round first clears the recorded potential leader. The loop goes on only while no
 * message has set the signal within LeaderQueryResponseTimeout and some outranking station was
 * heard during the round. A leader or work message from another station sets the signal and
 * chooses LeaderRedundancyState under that sender. A self-sent force chooses LeaderState, and a
 * round with no potential leader falls back to election. Run and the handlers share
 * potentialLeader under lock(this).
 */
using System;
using System.Threading;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    internal class WaitForLeaderAnnouncementState : LeaderStationStateBase
    {
        #region Fields

        private ManualResetEvent leaderMessageSignal;

        /// <summary>
        /// Defaults to election; the handlers overwrite it just before setting the signal.
        /// </summary>
        private Func<StationStateBase<LeaderStationContext>> nextState;

        /// <summary>
        /// The highest-ranked outranking station heard in the current round; null means none.
        /// </summary>
        private IStationDetails potentialLeader;

        #endregion Fields

        #region Constructors

        public WaitForLeaderAnnouncementState(LeaderStationContext context, IFilteredNotificationService notificationService)
            : base(context, notificationService)
        {
            this.leaderMessageSignal = new ManualResetEvent(false);
            this.nextState = this.GetElectionState;
        }

        #endregion Constructors

        #region Private Methods

        private bool HasPotentialLeader()
        {
            lock (this)
            {
                return this.potentialLeader != null;
            }
        }

        protected override StationReportMessage CreateStationReportMessage()
        {
            return new LeaderStationReportMessage()
            {
                Sender = this.Context.Details,
                CurrentState = this.GetType().Name
            };
        }

        protected override async void Run()
        {
            try
            {
                // Example: an election message from a higher-ranked station arrives during a round
                // and the timeout passes with no signal, so potentialLeader is non-null and
                // another round starts. If the next round hears no one, the loop ends and election
                // is raised.
                do
                {
                    lock (this)
                    {
                        this.potentialLeader = null;
                    }

                    await this.SendMessageUntilSignalAsync(() => new LeaderQueryMessage { Sender = this.Context.Details }, this.leaderMessageSignal);
                } while (!this.leaderMessageSignal.WaitOne(this.Context.TimingOptions.LeaderQueryResponseTimeout) && this.HasPotentialLeader());
            }
            catch (ObjectDisposedException)
            {
                // The state was disposed while waiting; its replacement was already chosen.
                return;
            }
            catch (OperationCanceledException)
            {
                // The state was disposed while the send waited to retry.
                return;
            }

            // Reached once the signal has been set or a round has ended with no potential leader.
            this.RaiseChangeState(this.nextState.Invoke());
        }

        protected override void OnConnectivityLost()
        {
            base.OnConnectivityLost();
            this.RaiseChangeState(this.GetInitializationState());
        }

        protected override void OnMessage(LeaderStationDisconnectedMessage message)
        {
            lock (this)
            {
                // Clearing the disconnected candidate means the next loop check fails unless
                // another outranking station is heard, so the state falls through to election.
                if (message.Sender.Equals(this.potentialLeader))
                {
                    this.Logger.Information($"Potential leader {this.potentialLeader.Id} is disconnected. No potential leader for now...");
                    this.potentialLeader = null;
                }
            }
        }

        protected override void OnMessage(ElectionMessage message)
        {
            this.HandleMessageFromPotentialLeader(message);
        }

        protected override void OnMessage(WorkBatchAssignmentMessage message)
        {
            this.HandleMessageFromLeader(message);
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
            // Only a self-sent force is declined by HandleMessageFromLeader; a force from any
            // other station makes this station follow that sender.
            if (!this.HandleMessageFromLeader(message))
            {
                this.nextState = this.GetLeaderState;
                this.leaderMessageSignal.SafeSet();

                if (this.Context.Logger.IsInformationEnabled())
                {
                    this.Logger.Information($"I am forced to become a leader. Next state is {nameof(LeaderState)}.");
                }
            }
        }

        private bool HandleMessageFromLeader(Message message)
        {
            if (!message.IsFrom(this.Context.Details))
            {
                this.nextState = () => this.GetLeaderRedundancyState(message.Sender);
                this.leaderMessageSignal.SafeSet();

                if (this.Context.Logger.IsInformationEnabled())
                {
                    this.Logger.Information($"Got message {message.GetType().Name} from a leader ({message.Sender.Id}). Next state is {nameof(LeaderRedundancyState)}.");
                }

                return true;
            }

            return false;
        }

        private void HandleMessageFromPotentialLeader(Message message)
        {
            if (!message.IsFrom(this.Context.Details) && message.Sender.CanLead(this.Context.Details, this.StationDetailsComparer))
            {
                lock (this)
                {
                    // The current candidate is replaced only by a station that outranks it, so the
                    // highest-ranked sender in a round is kept.
                    if (this.potentialLeader == null || message.Sender.CanLead(this.potentialLeader, this.StationDetailsComparer))
                    {
                        if (this.Context.Logger.IsInformationEnabled())
                        {
                            this.Logger.Information($"Got message {message.GetType().Name}. Potential leader is now {message.Sender.Id}");
                        }
                        this.potentialLeader = message.Sender;
                    }
                }
            }
        }

        protected override void OnDisposing()
        {
            // Setting the signal before closing releases the wait in Run; the catch blocks there
            // end Run quietly once the handle is gone.
            this.leaderMessageSignal.SafeSet();
            this.leaderMessageSignal.Close();
            this.leaderMessageSignal.Dispose();
        }

        #endregion Private Methods
    }
}
