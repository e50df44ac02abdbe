/*
 * Hands out the shared retry handler for a context type instead of creating a new one.
 */
namespace SelleZo.Sequence.Activities.Operations
{
    public static class RetryableActivityOperationHandlerFactory
    {
        #region Native Interfaces - CreateRetryOperationHandler

        public static SelleZo.Sequence.Operations.OperationHandler<T> CreateRetryOperationHandler<T>()
            where T : SelleZo.Sequence.Operations.OperationContext, IRetryableActivityOperationContext
        {
            return RetryableActivityOperationHandler<T>.Instance;
        }

        #endregion

        #region Untyped Operation Handlers

        /// <summary>
        /// Closed over RetryableActivityOperationContext, the exact type the retry policy casts to.
        /// RetryableActivityExecutor keeps this result in a static field.
        /// </summary>
        public static SelleZo.Sequence.Operations.OperationHandler<RetryableActivityOperationContext> CreateRetryOperationHandler()
        {
            return RetryableActivityOperationHandler<RetryableActivityOperationContext>.Instance;
        }

        #endregion
    }
}
