/*
 * Runs one election round for a leader-capable station and then hands control to the state the
 * round picked. Run sends election messages through SendMessageUntilSignalAsync until
 * electionSignal is set, and then builds whatever state nextState holds. The message handlers
 * decide the outcome. A leader's message leads to redundancy, a stronger candidate leads to
 * waiting for an announcement, and a forced message from this station itself leads to leadership.
 * Losing connectivity skips the election and goes straight back to initialization.
 */
using System.Threading;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    internal class ElectionState : LeaderStationStateBase
    {
        /// <summary>
        /// This is a delegate rather than a state object, so only the state finally chosen is ever
        /// built. It starts as GetLeaderState, so a round in which no handler changes it ends with
        /// this station leading. Message handlers write it and Run reads it after the wait.
        /// </summary>
        private System.Func<StationStateBase<LeaderStationContext>> nextState;
        private readonly ManualResetEvent electionSignal;

        public ElectionState(LeaderStationContext context, IFilteredNotificationService notificationService) : base(context, notificationService)
        {
            this.electionSignal = new ManualResetEvent(false);
            this.nextState = this.GetLeaderState;
        }

        protected override async void Run()
        {
            // The lambda builds a fresh ElectionMessage carrying this station's details each time
            // a message is needed.
            await this.SendMessageUntilSignalAsync(() => new ElectionMessage
            {
                Sender = this.Context.Details
            }, this.electionSignal);

            this.RaiseChangeState(this.nextState());
        }

        protected override void OnConnectivityLost()
        {
            base.OnConnectivityLost();
            this.RaiseChangeState(this.GetInitializationState());
        }

        protected override void OnMessage(ElectionMessage message)
        {
            this.HandleMessageFromPotentialLeader(message);
        }

        protected override void OnMessage(LeaderMessage message)
        {
            this.HandleMessageFromLeader(message);
        }

        protected override void OnMessage(ForceLeaderMessage message)
        {
            // A false result means the force message came from this station itself, so it becomes
            // the leader instead of following another one.
            if(!this.HandleMessageFromLeader(message))
            {
                this.SetNextState(this.GetLeaderState);
                this.Logger.Information("I am forced to become a leader. Next state is a leader state.");
            }
        }

        private bool HandleMessageFromLeader(Message message)
        {
            if(!message.IsFrom(this.Context.Details))
            {
                this.SetNextState(() => this.GetLeaderRedundancyState(message.Sender));

                if(this.Context.Logger.IsInformationEnabled())
                {
                    this.Logger.Information($"Got message {message.GetType().Name} from a leader ({message.Sender.Id}). Next state is not a leader state.");
                }
                return true;
            }
            
            return false;
        }

        private void HandleMessageFromPotentialLeader(Message message)
        {
            // Only a sender that CanLead ranks ahead of this station under the comparer makes it
            // wait. Other candidates are ignored and the election goes on.
            if (message.Sender.CanLead(this.Context.Details, this.StationDetailsComparer))
            {
                this.SetNextState(this.GetWaitForLeaderAnnouncementState);

                if(this.Context.Logger.IsInformationEnabled())
                {
                    this.Logger.Information($"Got message {message.GetType().Name} from a potential leader ({message.Sender.Id}). Next state is wait for a leader state.");
                }
            }
        }

        private void SetNextState(System.Func<StationStateBase<LeaderStationContext>> getNextState)
        {
            // The delegate is stored before the signal is set, so Run reads the new choice once it
            // wakes rather than the previous one.
            this.nextState = getNextState;

            this.electionSignal.SafeSet();
        }

        protected override void OnDisposing()
        {
            // The signal is set before the handle is closed and disposed, so a pending wait on it
            // is released first.
            this.electionSignal.SafeSet();
            this.electionSignal.Close();
            this.electionSignal.Dispose();
        }
    }
}
