/*
 * Sealed TaskOperationContext built through an internal constructor from a handler and task
 * instance, with no members of its own.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.Forms.Activities.Operations
{
    public sealed class ReturnTaskOperationContext : TaskOperationContext
    {
        internal ReturnTaskOperationContext(IOperationHandler handler, TaskInstance taskInstance) : base(handler, taskInstance) { }
    }
}
