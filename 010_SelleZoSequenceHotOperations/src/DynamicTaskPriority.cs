/*
 * Pairs an activity instance id with a priority number.
 */
namespace SelleZo.Sequence.HotOperations
{
	public sealed class DynamicTaskPriority
	{
		public long ActivityInstanceId { get; set; }
		public int Priority { get; set; }
	}
}
