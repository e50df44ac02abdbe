/*
 * Base for station reports: it serializes the current state as text and a leader's details. Both
 * are settable and may be null.
 */
using SelleZo.Sequence.Jobs.Distribution;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
	[DataContract(Namespace = "http://galvirix.com/sequence/2008/03/notifications")]
	abstract class StationReportMessage : Message
	{
		[DataMember]
		public IStationDetails LeaderDetails { get; set; }

		[DataMember]
		public string CurrentState { get; set; }
	}
}
