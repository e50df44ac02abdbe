/*
 * A worker's status report that adds its current work batch to the base state and leader fields.
 */
using SelleZo.Sequence.Jobs.Distribution;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace SelleZo.Sequence.Jobs.Distribution
{
	[DataContract(Namespace = "http://galvirix.com/sequence/2008/03/notifications")]
	sealed class WorkerStationReportMessage : StationReportMessage
	{
		[DataMember]
		public WorkBatch CurrentWork { get; set; }

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();

			builder.Append($"CurrentState={CurrentState}.");

			if (LeaderDetails != null)
			{
				builder.Append($" Leader='{LeaderDetails.Id}'");
			}

			if (CurrentWork != null)
			{
				// The Empty batch prints as <Empty> instead of its own text, and a null batch
				// omits this part entirely. The == check uses WorkBatch's equality: reference
				// equality unless the type overloads it.
				builder.Append($" CurrentWork={(CurrentWork == WorkBatch.Empty ? "<Empty>" : CurrentWork.ToString())}");
			}

			return builder.ToString();
		}



	}
}
