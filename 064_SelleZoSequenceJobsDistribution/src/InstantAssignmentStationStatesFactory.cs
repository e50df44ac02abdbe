/*
 * Supplies the instant-assignment worker and leader state factories under the display name
 * InstantAssignment. Each property read returns a new factory instance.
 */
using System.ComponentModel;
using SelleZo.Sequence.Jobs.Distribution.Stations.Leaders;
using SelleZo.Sequence.Jobs.Distribution.Stations.Workers;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DisplayName("InstantAssignment")]
    class InstantAssignmentStationStatesFactory : IStationStatesFactory
    {
        public IWorkerStatesFactory WorkerStatesFactory => new InstantAssignmentWorkerStatesFactory();

        public ILeaderStatesFactory LeaderStatesFactory => new InstantAssignmentLeaderStatesFactory();
    }
}
