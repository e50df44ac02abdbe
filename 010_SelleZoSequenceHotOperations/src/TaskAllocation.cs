/*
 * Serializable data contract holding a 64-bit task id and an integer group id.
 */
using SelleZo.Sequence.Obs;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.HotOperations
{
	[DataContract()]
	public sealed class TaskAllocation
	{
		public TaskAllocation() { }

		[DataMember()]
		public long TaskId { get; set; }

		[DataMember()]
		public int GroupId { get; set; }
	}
}
