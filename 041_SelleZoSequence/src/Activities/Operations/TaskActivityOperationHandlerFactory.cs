/*
 * Returns the shared handler for completing, fetching or returning a task. For fetch and return it
 * picks between task-level and activity-level handlers by the context type.
 */
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Activities.Operations
{
    public sealed class TaskActivityOperationHandlerFactory
    {
        private TaskActivityOperationHandlerFactory()
        {
        }

        public static IOperationHandler CreateCompleteTaskOperationHandler<T>() 
            where T : ActivityOperationContext, ITaskOperationContext
        {
            return CompleteTaskOperationHandler<T>.Instance;
        }

        public static IOperationHandler CreateFetchTaskOperationHandler<T>() 
            where T : ActivityOperationContext
        {
            // The constraint only guarantees ActivityOperationContext, so whether T also carries a
            // task instance is checked by reflection at run time. For example, a T implementing
            // ITaskOperationContext gets FetchTaskOperationHandler, and any other T gets
            // FetchActivityOperationHandler.
            if (typeof(ITaskOperationContext).IsAssignableFrom(typeof(T)))
            {
                return FetchTaskOperationHandler<T>.Instance;
            }
            else
            {
                return FetchActivityOperationHandler<T>.Instance;
            }
        }

        public static IOperationHandler CreateReturnTaskOperationHandler<T>() 
            where T : ActivityOperationContext
        {
            // Same choice as fetch, between the task and activity return handlers.
            if (typeof(ITaskOperationContext).IsAssignableFrom(typeof(T)))
            {
                return ReturnTaskOperationHandler<T>.Instance;
            }
            else
            {
                return ReturnActivityOperationHandler<T>.Instance;
            }
        }
    }
}
