/*
 * Declares the factory for worker-side station states: waiting for a leader announcement, and
 * working under a given leader.
 */
using SelleZo.Sequence.Jobs.Distribution.Stations.Workers;

namespace SelleZo.Sequence.Jobs.Distribution
{
    internal interface IWorkerStatesFactory
    {
        StationStateBase<WorkerStationContext> GetWaitForLeaderAnnouncementState(WorkerStationContext context, IFilteredNotificationService notificationService);

        StationStateBase<WorkerStationContext> GetWorkerState(IStationDetails leader, WorkerStationContext context, IFilteredNotificationService notificationService);
    }
}
