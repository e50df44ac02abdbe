/*
 * Chooses the station that receives the jobs list. It sorts the unassigned stations by their
 * details with the injected comparer, takes the first, and logs how many enabled jobs go to it.
 */
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Logging;

namespace SelleZo.Sequence.Jobs.Runtime.Distribution
{
    /// <summary>
    /// Assigns the jobs list to the worker station that comes first by the station comparer among
    /// those without work (the primary leader's factory creates it).
    /// </summary>
    internal sealed class JobsWorkBatchAssigner : UnassignedStationPriorityWorkBatchAssigner
    {
        private readonly JobManager jobManager;
        private readonly IStationDetailsComparer stationDetailsComparer;
        private readonly ILogger logger;

        public JobsWorkBatchAssigner(JobManager jobManager, IStationDetailsComparer stationDetailsComparer, ILogger logger)
        {
            SelleZo.Sequence.Jobs.Utility.Guard.ArgumentNotNull(nameof(jobManager), jobManager);
            this.jobManager = jobManager;
            this.stationDetailsComparer = stationDetailsComparer;
            this.logger = logger;
        }

        protected override UnassignedStationDetails GetNextAssignable(IEnumerable<UnassignedStationDetails> availableStations)
        {
            // OrderBy is stable, so stations the comparer ranks equal keep their input order. With
            // a null comparer, OrderBy uses the default comparer of the details type. First throws
            // InvalidOperationException when no station is available.
            var station = availableStations.OrderBy(s => s.Details, stationDetailsComparer).First();
            if (logger != null && logger.IsInformationEnabled())
            {
                // Counts only enabled jobs, enumerating the manager's job list each time the
                // message is written.
                logger.Information($"Assigning the {jobManager.Jobs.Count(j => j.Enabled)} enabled jobs to station '{station.Details.Id}'.");
            }
            return station;
        }
    }
}
