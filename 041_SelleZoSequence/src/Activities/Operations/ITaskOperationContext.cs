/*
 * Exposes the task instance that return and authorization checks read.
 */
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities.Operations
{
    public interface ITaskOperationContext
    {
        TaskInstance TaskInstance { get; }
    }
}
