/*
 * Exposes the activity instance that a retry operation works on.
 */
using SelleZo.Sequence.Activities.Operations;

namespace SelleZo.Sequence.Activities.Operations
{
    public interface IRetryableActivityOperationContext
    {
        ActivityInstance ActivityInstance { get; }
    }
}
