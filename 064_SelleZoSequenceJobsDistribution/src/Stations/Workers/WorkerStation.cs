/*
 * Creates a worker station whose only customization is starting in the wait-for-leader state from
 * the context's factory; later state changes come from the states themselves.
 */
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Workers
{
    public sealed class WorkerStation : Station<WorkerStationContext>
    {
        public WorkerStation(WorkerStationContext context, INotificationService notificationService) : base(context, notificationService)
        {
            context.Logger.Information("worker station created.");
        }

        protected override IStationState CreateInitialState()
        {
            return Context.WorkerStatesFactory.GetWaitForLeaderAnnouncementState(Context, this.NotificationService);
        }
    }
}
