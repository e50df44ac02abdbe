using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Jobs.Distribution
{
    public sealed class HighestUnassignedIdWorkBatchAssigner : UnassignedStationPriorityWorkBatchAssigner
    {
        private readonly IStationDetailsComparer stationDetailsComparer;

        public HighestUnassignedIdWorkBatchAssigner(IStationDetailsComparer stationDetailsComparer)
        {
            this.stationDetailsComparer = stationDetailsComparer;
        }

        /// <summary>
        /// Picks the station the comparer ranks highest; First throws on an empty sequence, so
        /// CanAssign must hold first.
        /// </summary>
        protected override UnassignedStationDetails GetNextAssignable(IEnumerable<UnassignedStationDetails> availableStations) =>
            availableStations
                .OrderByDescending(s => s.Details, stationDetailsComparer)
                .First();
    }
}
