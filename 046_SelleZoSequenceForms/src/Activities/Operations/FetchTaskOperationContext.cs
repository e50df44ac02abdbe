/*
 * Sealed context that passes an operation handler and a task instance to TaskOperationContext
 * through an internal constructor and adds no members.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.Forms.Activities.Operations
{
    public sealed class FetchTaskOperationContext : TaskOperationContext
    {
        internal FetchTaskOperationContext(IOperationHandler handler, TaskInstance taskInstance) : base(handler, taskInstance) { }
    }
}
