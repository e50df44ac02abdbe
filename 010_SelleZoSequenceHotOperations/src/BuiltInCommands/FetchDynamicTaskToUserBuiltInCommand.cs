namespace SelleZo.Sequence.HotOperations.BuiltInCommands
{
    using System;

    using SelleZo.Sequence.BuiltInCommands;
    using SelleZo.Sequence.HotOperations;
    using SelleZo.Sequence.HotOperations.Activities;
    using SelleZo.Sequence.HotOperations.ComponentModel;
    using SelleZo.Sequence.HotOperations.Diagnostics;
    using SelleZo.Sequence.HotOperations.Operations;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// This built in command allows initiation of a Hot Operation Task belonging to a specific user
    /// </summary>
    [BuiltInCommandService]
    public class FetchDynamicTaskToUserBuiltInCommand
    {
        /// <summary>
        /// Fetches the dynamic task to user.
        /// </summary>
        /// <param name="request">The request.</param>
        [BuiltInCommandOperation]
        [RsCategory("CmCommandCategoryHotOperations")]
        [RsDisplayName("CmDynamicTaskFetchDisplayName")]
        [RsDescription("CmDynamicTaskFetchDescription")]
        public void FetchDynamicTaskToUser(FetchDynamicTaskForUserRequest request)
        {
            // Only the direct command validates; the assign-and-fetch path calls FetchTask without
            // these checks.
            ValidateRequest(request);
            ActivityExecutionContext context = ActivityExecutionContext.Current;
            var solution = context.CurrentInstance.GetHotOperationSolution();

            FetchTask(request, solution, context);
        }

        /// <summary>
        /// Fetches the task.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="solution">The solution.</param>
        /// <param name="context">The activity execution context.</param>
        internal static void FetchTask(FetchDynamicTaskForUserRequest request, HotOperationSolution solution, IServiceProvider context)
        {
            try
            {
                // Always impersonates the target user, since the fetch is performed on their
                // behalf.
                using (BuiltInCommandHelper.Impersonate(context, request.UserId))
                {
                    // The executor is found by task id only; the solution argument is used just
                    // for tracing.
                    var executor = DynamicTaskActivityExecutor.GetExecutor(request.DynamicTaskId);
                    // Runs inside the impersonation so the fetch is recorded against UserId.
                    executor.Fetch(false);
                }
            }
            catch (Exception ex)
            {
                // Inner exception message is preferred for the trace; the original exception is
                // rethrown.
                var errorMessage = (ex?.InnerException?.Message) ?? ex.Message;
                DiagnosticUtility.TraceFetchDynamicTaskForUserFailed(solution.Name, request.DynamicTaskId, request.UserId, errorMessage);
                throw;
            }
        }

        /// <summary>
        /// Validates the request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <exception cref="System.ArgumentException">
        /// Thrown when the request is not valid.
        /// </exception>
        private static void ValidateRequest(FetchDynamicTaskForUserRequest request)
        {
            if (request.UserId <= 0)
            {
                // The message names the assign-and-fetch command even when fetch was called
                // directly.
                throw new ArgumentException("The " + Rs.CmCommandCategoryHotOperations + "' " + Rs.CmAssignAndFetchDynamicTaskDisplayName + " Built-in Command is expecting a UserId value greater then 0 (zero)");
            }

            if (request.DynamicTaskId <= 0)
            {
                throw new ArgumentException("The " + Rs.CmCommandCategoryHotOperations + "' " + Rs.CmAssignAndFetchDynamicTaskDisplayName + " Built-in Command is expecting a DynamicTaskId value greater then 0 (zero)");
            }
        }
    }

    /// <summary>
    /// Represents the settings needed for a fetch dynamic task built in command
    /// </summary>
    public class FetchDynamicTaskForUserRequest
    {
        /// <summary>
        /// The user identifier
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// The Task id to be fetched
        /// </summary>
        public long DynamicTaskId { get; set; }
    }
}
