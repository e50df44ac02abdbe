/*
 * Configures the leader station of the redirect job. It reuses the group name and scope from
 * ConfigUtil's message options, the same ones the worker handler factory passes, and runs in the
 * request-driven assignment state. Work batches come from RedirectWorkBatchProvider and are handed
 * out through a highest-unassigned-id assigner.
 */
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Jobs.Distribution.Stations.Leaders;
using SelleZo.Sequence.Logging;
using System.Collections.Specialized;

namespace SelleZo.Sequence.Jobs.WorkflowRedirect
{
    public class RedirectLeaderJobHostComponentFactory : LeaderJobHostComponentFactory
    {
        protected override StationStatesName StationStatesName => StationStates.RequestDrivenAssignment;
        protected override string GroupName => ConfigUtil.MessageOptions.GroupName;
        protected override string Scope => ConfigUtil.MessageOptions.Scope;
        private readonly IStationDetailsComparer stationDetailsComparer;

        public RedirectLeaderJobHostComponentFactory()
        {
            stationDetailsComparer = new DefaultStationDetailsIdComparer();
        }

        protected override object GetStationId(JobHostContext context, NameValueCollection config)
        {
            // The leader id is the job host name plus a suffix, so a host named "Redirect" gets
            // "Redirect.leader".
            return context.Name + ".leader";
        }

        protected override IStationDetailsComparer GetStationDetailsComparer(JobHostContext context, NameValueCollection config, ILogger logger)
        {
            return new DefaultStationDetailsIdComparer();
        }

        protected override IWorkBatchAssigner GetWorkBatchAssigner(JobHostContext context, NameValueCollection config, ILogger logger)
        {
            // The assigner uses the comparer created in the constructor.
            return new HighestUnassignedIdWorkBatchAssigner(stationDetailsComparer);
        }

        protected override IWorkBatchProvider GetWorkBatchProvider(JobHostContext context, NameValueCollection config, ILogger logger)
        {
            return new RedirectWorkBatchProvider(context, logger);
        }
    }
}
