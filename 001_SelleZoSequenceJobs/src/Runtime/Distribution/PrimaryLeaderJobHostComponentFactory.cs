/*
 * Configures the leader station of a job host. It names the station after the host, selects
 * instant assignment, and supplies a comparer, an assigner and a provider for the
 * LeaderJobHostComponentFactory base to combine. The assigner and provider both work over the
 * host's job manager. One comparer, created in the constructor, is returned by
 * GetStationDetailsComparer and also handed to the assigner, so stations are matched the same way
 * in both places.
 */
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Jobs.Distribution.Stations;
using SelleZo.Sequence.Jobs.Distribution.Stations.Leaders;
using SelleZo.Sequence.Jobs.Distribution.Stations.Workers;
using SelleZo.Sequence.Logging;
using System.Collections.Specialized;

namespace SelleZo.Sequence.Jobs.Runtime.Distribution
{
    /// <summary>
    /// Component factory for the primary job host acting as the leader station. It distributes the enabled jobs of the job manager
    /// as work batches to the worker stations, using instant assignment.
    /// </summary>
    public sealed class PrimaryLeaderJobHostComponentFactory : LeaderJobHostComponentFactory
    {
        private readonly IStationDetailsComparer stationDetailsComparer;

        public PrimaryLeaderJobHostComponentFactory()
            :base()
        {
            this.stationDetailsComparer = new DefaultStationDetailsIdComparer();
        }

        /// <summary>
        /// These strings equal the GroupName and Scope constants of
        /// PrimaryWorkerJobHostComponentFactory.
        /// </summary>
        protected override string GroupName => "SelleZo.Sequence.Jobs.Host";

        protected override string Scope => "JobsDistribution";

        protected override object GetStationId(JobHostContext context, NameValueCollection config)
        {
            // Appends a suffix to the host name, so host "HostA" yields the station id
            // "HostA.leader".
            return context.Name + ".leader";
        }


        protected override StationStatesName StationStatesName
        {
            get
            {
                return StationStates.InstantAssignment;
            }
        }

        protected override IStationDetailsComparer GetStationDetailsComparer(JobHostContext context, NameValueCollection config, ILogger logger)
        {
            return this.stationDetailsComparer;
        }

        protected override IWorkBatchAssigner GetWorkBatchAssigner(JobHostContext context, NameValueCollection config, ILogger logger)
        {
            // The assigner gets the host's job manager along with the shared comparer instance.
            return new JobsWorkBatchAssigner(context.Manager, this.stationDetailsComparer, logger);
        }

        protected override IWorkBatchProvider GetWorkBatchProvider(JobHostContext context, NameValueCollection config, ILogger logger)
        {
            return new JobsWorkBatchProvider(context.Manager);
        }
    }
}
