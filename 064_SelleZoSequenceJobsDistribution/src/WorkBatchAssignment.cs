using SelleZo.Sequence.Jobs.Distribution.Notifications;
using SelleZo.Sequence.Jobs.Utility;

namespace SelleZo.Sequence.Jobs.Distribution
{
    public sealed class WorkBatchAssignment
    {
        public IStationDetails StationDetails { get; }

        public WorkBatch WorkBatch { get; }
        
        public WorkBatchAssignment(
            IStationDetails stationDetails,
            WorkBatch workBatch)
        {
            Guard.ArgumentNotNull(nameof(stationDetails), stationDetails);
            Guard.ArgumentNotNull(nameof(workBatch), workBatch);
            
            this.StationDetails = stationDetails;
            this.WorkBatch = workBatch;
        }
    }
}
