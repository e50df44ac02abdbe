/*
 * Builds the worker-side handler for each redirect job run. It authenticates the current user and
 * takes the batch size from the RedirectCommand. It then wires a WorkerStationJobHandler whose
 * processor factory creates a RedirectWorkerBatchProcessor bound to that user. It uses
 * ConfigUtil's shared options and the same request-driven state as the leader.
 */
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Jobs.Distribution.Stations.Workers;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Jobs.WorkflowRedirect
{
    public class RedirectWorkerJobHandlerFactory : IJobHandlerFactory
    {
        public IJobHandler GetHandler(JobExecutionContext executionContext)
        {
            // The worker station is named after the job definition.
            var stationDetails = new WorkerStationDetails(executionContext.Definition.Name);
            // The user is authenticated once, when the handler is built, and captured by the
            // processor factory lambda below.
            var user = executionContext.GetService<IAuthenticationService>().Authenticate();
            var loggerFactory = executionContext.GetService<ILoggerFactory>();
            // The command must be a RedirectCommand; otherwise the as cast yields null and reading
            // WorkBatchSize throws.
            var workOptions = new WorkOptions((executionContext.Command as RedirectCommand).WorkBatchSize);
            return new WorkerStationJobHandler(
                stationDetails,
                ConfigUtil.StationDetailsComparer,
                (context, logger) => new RedirectWorkerBatchProcessor(user, logger),
                loggerFactory,
                workOptions,
                ConfigUtil.MessageOptions,
                ConfigUtil.TimingOptions,
                StationStates.RequestDrivenAssignment);
        }

        /// <summary>
        /// Nothing is released here.
        /// </summary>
        public void ReleaseHandler(IJobHandler handler)
        {
        }
    }
}
