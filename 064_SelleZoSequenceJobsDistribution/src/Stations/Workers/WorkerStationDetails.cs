/*
 * Identifies a worker station and is serialized with data-contract serialization; it adds nothing
 * beyond StationDetails.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Workers
{
	[DataContract(Namespace = "http://vendor.example/sequence/2008/03/notifications")]
	public sealed class WorkerStationDetails : StationDetails
	{
		internal WorkerStationDetails()
		{ }

		public WorkerStationDetails(object id)
			: base(id)
		{ }
	}
}
