using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Jobs.Distribution
{
    public sealed class LargestUnassignedWorkBatchSizeWorkBatchAssigner : UnassignedStationPriorityWorkBatchAssigner
    {
        /// <summary>
        /// Ties are kept in input order, since OrderByDescending is stable.
        /// </summary>
        protected override UnassignedStationDetails GetNextAssignable(IEnumerable<UnassignedStationDetails> availableStations) =>
            availableStations
                .OrderByDescending(s => s.NextWorkBatchSize)
                .First();
    }
}
