using System;
using SelleZo.Sequence.Jobs.Distribution.Configuration;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Workers
{
    /// <summary>
    /// Represents a worker station job host component.
    /// </summary>
    public sealed class WorkerJobHostComponent : IJobHostComponent
    {
        private readonly WorkerStation workerStation;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkerJobHostComponent"/> class.
        /// </summary>        
        /// <param name="context">A job host context.</param>
        /// <param name="workerStationContext">A station context.</param>
        public WorkerJobHostComponent(JobHostContext context, WorkerStationContext workerStationContext)
        {
            var notificationService = context.GetServiceWithCheck<INotificationServiceFactory>()
                .CreateNotificationService(new NotificationServiceOptions(workerStationContext.Details.Id.ToString())
                {
                    ConnectivityBehavior = NotificationMissedMessagesBehaviorType.FailRequest,
                    Scope = workerStationContext.MessageOptions.Scope
                });

            // Built in the constructor so Close can dispose the station even when Open was never
            // called.
            this.workerStation = new WorkerStation(workerStationContext, notificationService);
        }

        /// <summary>
        /// Opens this instance.
        /// </summary>
        public void Open()
        {
            // The returned task is not awaited, so Open returns at once while the station keeps
            // running in the background, and its failures are not seen here.
            this.workerStation.ExecuteAsync();
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            this.workerStation.Context.Logger.Debug("WorkerJobHostComponent.Close() was called.");
            // Disposing the station is the only way Close stops it; no cancellation token is
            // signalled here.
            this.workerStation.Dispose();
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <param name="serviceType">Type of the service.</param>
        public object GetService(Type serviceType)
        {
            // This component exposes no services to the host.
            throw new NotSupportedException();
        }
    }
}
