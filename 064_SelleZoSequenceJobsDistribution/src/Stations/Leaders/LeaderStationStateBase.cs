/*
 * Gives each state of a leader station shared helpers for moving to the next state. Every helper
 * goes through Context.LeaderStateFactory, so the concrete class returned depends on the state set
 * the context chose, such as instant or request-driven assignment. It also provides default
 * disconnect and report messages that carry only the sender and, for the report, the state name.
 */
namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    internal abstract class LeaderStationStateBase : StationStateBase<LeaderStationContext>
    {
        protected LeaderStationStateBase(LeaderStationContext context, IFilteredNotificationService notificationService)
            : base(context, notificationService)
        {
        }

        protected StationStateBase<LeaderStationContext> GetInitializationState()
        {
            return this.Context.LeaderStateFactory.GetInitializationState(this.Context, this.NotificationService);
        }

        protected StationStateBase<LeaderStationContext> GetElectionState()
        {
            return this.Context.LeaderStateFactory.GetElectionState(this.Context, this.NotificationService);
        }

        protected StationStateBase<LeaderStationContext> GetLeaderState()
        {
            return this.Context.LeaderStateFactory.GetLeaderState(this.Context, this.NotificationService);
        }

        protected StationStateBase<LeaderStationContext> GetLeaderRedundancyState(IStationDetails leader)
        {
            return this.Context.LeaderStateFactory.GetLeaderRedundancyState(leader, this.Context, this.NotificationService);
        }

        protected StationStateBase<LeaderStationContext> GetWaitForLeaderAnnouncementState()
        {
            return this.Context.LeaderStateFactory.GetWaitForLeaderAnnouncementState(this.Context, this.NotificationService);
        }

        /// <summary>
        /// The message sets no Recipients. The leader states that track stations override this to
        /// address every known station.
        /// </summary>
        protected override StationDisconnectedMessage CreateStationDisconnectedMessage()
        {
            return new LeaderStationDisconnectedMessage
            {
                Sender = this.Context.Details
            };
        }

        protected override StationReportMessage CreateStationReportMessage()
        {
            // CurrentState is the runtime class name, so each derived state reports its own name
            // without overriding this.
            return new LeaderStationReportMessage
            {
                Sender = this.Context.Details,
                CurrentState = this.GetType().Name,
            };
        }
    }
}
