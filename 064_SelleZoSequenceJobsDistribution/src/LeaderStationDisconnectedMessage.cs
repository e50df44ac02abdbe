/*
 * Serializable disconnect notice for a leader station; it adds no data to its base.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
	[DataContract(Namespace = "http://galvirix.com/sequence/2008/03/notifications")]
	sealed class LeaderStationDisconnectedMessage : StationDisconnectedMessage { }
}
