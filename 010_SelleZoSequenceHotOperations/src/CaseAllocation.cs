/*
 * Serializable data contract holding a case id and a group id as two integer members.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.HotOperations
{
	[DataContract()]
	public sealed class CaseAllocation
	{
		public CaseAllocation() { }

		[DataMember()]
		public int CaseId { get; set; }

		[DataMember()]
		public int GroupId { get; set; }
	}
}
