/*
 * Pairs a station's details with a next work batch size in a read-only object. It is serialized
 * through its private fields, and the public properties are excluded from the contract.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
	[DataContract(Namespace = "http://galvirix.com/sequence/2008/03/notifications")]
	public sealed class UnassignedStationDetails
    {
        private UnassignedStationDetails() : base() { }

        [DataMember]
        IStationDetails details;

        [DataMember]
        int nextWorkBatchSize;

        [IgnoreDataMember]
        public IStationDetails Details { get { return details; } }

        [IgnoreDataMember]
        public int NextWorkBatchSize { get { return nextWorkBatchSize; } }

        internal UnassignedStationDetails(IStationDetails details, int nextWorkBatchSize)
        {
            this.details = details;
            this.nextWorkBatchSize = nextWorkBatchSize;
        }

        public override string ToString()
        {
            // Prints the size on its own line after the station Id. Details must be non-null here,
            // because its Id is read.
            return $"Details='{Details.Id}'\nNextWorkBatchSize={NextWorkBatchSize}";
        }
    }
}
