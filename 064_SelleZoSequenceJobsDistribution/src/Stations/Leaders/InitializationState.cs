/*
 * Runs a station's first leader-discovery step: it keeps sending leader queries until a message
 * handler sets the shared signal, then raises whichever next state the handlers chose. Each
 * handler stores a factory in nextState before it sets the signal, so Run reads their choice only
 * after its wait ends. A leader, work-assignment or work-query message from another station picks
 * LeaderRedundancyState under that sender. An election message from a station that outranks this
 * one picks WaitForLeaderAnnouncementState. A forced-leader message sent by this station itself
 * picks LeaderState, and if no handler fires the default is election.
 */
namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    using System;
    using System.Threading;

    internal class InitializationState : LeaderStationStateBase
    {
        #region Fields

        /// <summary>
        /// Factory for the state Run raises. It starts as election, and whichever handler runs last
        /// before Run invokes it decides the outcome.
        /// </summary>
        private Func<StationStateBase<LeaderStationContext>> nextState;

        private readonly ManualResetEvent nextEventSignal;

        #endregion

        #region Public Constructors

        public InitializationState(LeaderStationContext context, IFilteredNotificationService notificationService)
            : base(context, notificationService)
        {
            this.nextEventSignal = new ManualResetEvent(false);
            this.nextState = this.GetElectionState;
        }

        #endregion

        #region Protected Methods

        protected override async void Run()
        {
            await this.SendMessageUntilSignalAsync(() => new LeaderQueryMessage { Sender = this.Context.Details }, this.nextEventSignal);
            // The factory is invoked only here, so the next state object is built after the wait
            // ends, not when the handler ran.
            this.RaiseChangeState(this.nextState.Invoke());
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
            // HandleMessageFromLeader declines only messages sent by this station, so a force from
            // any other station leads to redundancy under that sender, and only a self-sent force
            // makes this station the leader.
            if (!this.HandleMessageFromLeader(message))
            {
                this.nextState = this.GetLeaderState;

                if (this.Context.Logger.IsInformationEnabled())
                {
                    this.Logger.Information($"I am forced to become a leader. Next state is {nameof(LeaderState)}.");
                }

                this.nextEventSignal.SafeSet();
            }
        }

        protected override void OnDisposing()
        {
            // The signal is set before the handle is closed, so anything still waiting on it is
            // released first.
            this.nextEventSignal.SafeSet();
            this.nextEventSignal.Close();
            this.nextEventSignal.Dispose();
        }

        #endregion

        #region Private Methods

        private bool HandleMessageFromLeader(Message message)
        {
            if (!message.IsFrom(this.Context.Details))
            {
                this.nextState = () => this.GetLeaderRedundancyState(message.Sender);

                if (this.Context.Logger.IsInformationEnabled())
                {
                    this.Logger.Information($"Got message {message.GetType().Name} from a leader ({message.Sender.Id}). Next state is {nameof(LeaderRedundancyState)}.");
                }

                this.nextEventSignal.SafeSet();

                return true;
            }

            return false;
        }

        private void HandleMessageFromPotentialLeader(Message message)
        {
            // Only a sender that CanLead over this station counts; election messages from
            // lower-ranked stations are ignored and the querying goes on.
            if (!message.IsFrom(this.Context.Details) && message.Sender.CanLead(this.Context.Details, this.StationDetailsComparer))
            {
                this.nextState = this.GetWaitForLeaderAnnouncementState;

                if (this.Context.Logger.IsInformationEnabled())
                {
                    this.Logger.Information($"Got message {message.GetType().Name} from a potential leader ({message.Sender.Id}). Next state is {nameof(WaitForLeaderAnnouncementState)}.");
                }

                this.nextEventSignal.SafeSet();
            }
        }

        #endregion
    }
}
