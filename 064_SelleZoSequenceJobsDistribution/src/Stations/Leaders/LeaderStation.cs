using SelleZo.Sequence.Jobs.OutOfProcess;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    /// <summary>
    ///     Represents a leader station.
    /// </summary>
    public sealed class LeaderStation : Station<LeaderStationContext>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="LeaderStation" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="notificationService">The notification service used for communicating with other stations.</param>
        public LeaderStation(LeaderStationContext context, INotificationService notificationService) : base(context, notificationService)
        {
        }

        /// <summary>
        /// Creates the initial state.
        /// </summary>
        protected override  IStationState CreateInitialState()
        {
            // The first state is always the initialization state from the factory chosen by the
            // station states name.
            return this.Context.LeaderStateFactory.GetInitializationState(this.Context, this.NotificationService);
        }

        /// <summary>
        /// Sends a forcing leader message.
        /// </summary>
        public void SetAsLeader()
        {
            try
            {
                // A failed send is logged as a warning and not rethrown, so callers never see the
                // error.
                this.NotificationService.Notify(new ForceLeaderMessage
                {
                    GroupName = this.Context.MessageOptions.GroupName,
                    Scope = this.Context.MessageOptions.Scope,
                    Sender = this.Context.Details
                });
            }
            catch
            {
                Context.Logger.Warning("Failed to send ForceLeaderMessage for station " + this.Context.Details.Id);
            }
        }
    }
}
