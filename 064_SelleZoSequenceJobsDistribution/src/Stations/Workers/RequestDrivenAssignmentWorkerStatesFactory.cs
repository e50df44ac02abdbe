/*
 * Supplies the states for request-driven mode: a WaitForLeaderAnnouncementState while no leader is
 * known, then a RequestDrivenAssignmentWorkerState bound to the given leader. Each call returns a
 * new instance.
 */
namespace SelleZo.Sequence.Jobs.Distribution.Stations.Workers
{
    internal class RequestDrivenAssignmentWorkerStatesFactory : IWorkerStatesFactory
    {
        public StationStateBase<WorkerStationContext> GetWaitForLeaderAnnouncementState(WorkerStationContext context, IFilteredNotificationService notificationService)
            => new WaitForLeaderAnnouncementState(context, notificationService);

        public StationStateBase<WorkerStationContext> GetWorkerState(IStationDetails leader, WorkerStationContext context, IFilteredNotificationService notificationService)
            => new RequestDrivenAssignmentWorkerState(leader, context, notificationService);
    }
}
