/*
 * Builds the states of a leader station for request-driven assignment. The initialization,
 * election, redundancy and wait-for-announcement states are shared with the instant-assignment
 * factory, and only the leader state class differs.
 */
namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    internal class RequestDrivenAssignmentLeaderStatesFactory : ILeaderStatesFactory
    {
        public StationStateBase<LeaderStationContext> GetInitializationState(LeaderStationContext context, IFilteredNotificationService notificationService)
        {
            return new InitializationState(context, notificationService);
        }

        public StationStateBase<LeaderStationContext> GetElectionState(LeaderStationContext context, IFilteredNotificationService notificationService)
        {
            return new ElectionState(context, notificationService);
        }

        public StationStateBase<LeaderStationContext> GetLeaderState(LeaderStationContext context, IFilteredNotificationService notificationService)
        {
            // Each leader state gets a new StationsWorkBatchCache built from the context's logger
            // and comparer, and disposes it itself, so no station assignments carry over between
            // leader states.
            return new RequestDrivenAssignmentLeaderState(context, notificationService, new StationsWorkBatchCache(context.Logger, context.StationDetailsComparer));
        }

        public StationStateBase<LeaderStationContext> GetLeaderRedundancyState(IStationDetails leader, LeaderStationContext context, IFilteredNotificationService notificationService)
        {
            return new LeaderRedundancyState(leader, context, notificationService);
        }

        public StationStateBase<LeaderStationContext> GetWaitForLeaderAnnouncementState(LeaderStationContext context, IFilteredNotificationService notificationService)
        {
            return new WaitForLeaderAnnouncementState(context, notificationService);
        }
    }
}
