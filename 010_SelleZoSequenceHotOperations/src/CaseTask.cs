/*
 * Serializable data contract holding two 64-bit members, a task id and a case id.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.HotOperations
{
	[DataContract()]
	public sealed class CaseTask
	{
		public CaseTask() { }

		[DataMember()]
		public long TaskId { get; set; }

		[DataMember()]
		public long CaseId { get; set; }
	}
}
