/*
 * Builds the states of a leader station for instant assignment. The initialization, election,
 * redundancy and wait-for-announcement states are the same classes the request-driven factory
 * returns. Only the leader state differs.
 */
namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    internal class InstantAssignmentLeaderStatesFactory : ILeaderStatesFactory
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
            // Each call builds a new StationsWorkBatchCache from the context's logger and
            // comparer, so a new leader state starts without station assignments and disposes its
            // own cache.
            return new InstantAssignmentLeaderState(context, notificationService, new StationsWorkBatchCache(context.Logger, context.StationDetailsComparer));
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
