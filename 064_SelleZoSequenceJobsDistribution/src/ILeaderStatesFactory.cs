/*
 * Declares the factory for the states a leader-side station moves through: initialization,
 * election, leader, leader redundancy and waiting for a leader announcement. Each state is bound
 * to the leader context and the filtered notification service.
 */
using SelleZo.Sequence.Jobs.Distribution.Stations.Leaders;

namespace SelleZo.Sequence.Jobs.Distribution
{
    internal interface ILeaderStatesFactory
    {
        StationStateBase<LeaderStationContext> GetInitializationState(LeaderStationContext context, IFilteredNotificationService notificationService);

        StationStateBase<LeaderStationContext> GetElectionState(LeaderStationContext context, IFilteredNotificationService notificationService);

        StationStateBase<LeaderStationContext> GetLeaderState(LeaderStationContext context, IFilteredNotificationService notificationService);

        /// <summary>
        /// Only the redundancy state also takes the details of the current leader.
        /// </summary>
        StationStateBase<LeaderStationContext> GetLeaderRedundancyState(IStationDetails leader, LeaderStationContext context, IFilteredNotificationService notificationService);

        StationStateBase<LeaderStationContext> GetWaitForLeaderAnnouncementState(LeaderStationContext context, IFilteredNotificationService notificationService);
    }
}
