/*
 * Lets a caller test whether an activity can be retried, then retry it.
 */
namespace SelleZo.Sequence.Activities.Operations
{
    public interface IRetryableActivityExecutor
    {
        bool CanRetry();
        void Retry();
    }
}
