/*
 * Pairs one station's details with the work batch assigned to it in a read-only object. It is
 * serialized as a data contract through its two private fields, and the properties only expose
 * them.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
	[DataContract(Namespace = "http://galvirix.com/sequence/2008/03/notifications")]
	public sealed class AssignedStationDetails
    {
		[DataMember]
		IStationDetails details;

		[DataMember]
		WorkBatch workBatch;

		[IgnoreDataMember]
		public IStationDetails Details { get { return details; } }

		public WorkBatch WorkBatch { get { return workBatch; } }

		AssignedStationDetails() : base() { }

		internal AssignedStationDetails(IStationDetails details, WorkBatch workBatch)
		{
			this.details = details;
			this.workBatch = workBatch;
		}

		public override string ToString()
		{
			// Prints the station Id line first, then the batch's own text on the lines after it.
			// Details must be non-null here, because its Id is read.
			return $"Details='{Details.Id}'\n{WorkBatch}";
		}
    }
}
