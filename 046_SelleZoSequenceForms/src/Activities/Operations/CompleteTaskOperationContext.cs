/*
 * Carries one task instance and its force-close-activity and force-redirect flags to the
 * complete-task handler; it adds no state of its own.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.Forms.Activities.Operations
{
	public sealed class CompleteTaskOperationContext : TaskOperationContext
	{
		internal CompleteTaskOperationContext(IOperationHandler handler, TaskInstance taskInstance, bool forceCloseActivity, bool forceRedirect) : base(handler, taskInstance, forceCloseActivity, forceRedirect) { }
	}
}
