/*
 * Disconnect notice from a worker station that also carries a serialized work batch report, which
 * may be null.
 */
using SelleZo.Sequence.Jobs.Distribution;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
	[DataContract(Namespace = "http://galvirix.com/sequence/2008/03/notifications")]
	sealed class WorkerStationDisconnectedMessage : StationDisconnectedMessage
	{
		[DataMember]
		public WorkBatchReport WorkBatchReport { get; set; }
	}
}
