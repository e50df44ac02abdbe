namespace SelleZo.Sequence.HotOperations.BuiltInCommands
{
    using System;
    using SelleZo.Sequence.BuiltInCommands;
    using SelleZo.Sequence.HotOperations.Activities;
    using SelleZo.Sequence.HotOperations.ComponentModel;
    using SelleZo.Sequence.HotOperations.Diagnostics;
    using SelleZo.Sequence.HotOperations.Operations;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// This built in command allows initiation of a return on a Hot Operation Task belonging to a specific user
    /// </summary>
    [BuiltInCommandService]
    public class ReturnDynamicTaskBuiltinCommand
    {
        /// <summary>
        /// Returns the dynamic task.
        /// </summary>
        /// <param name="request">The request.</param>
        [BuiltInCommandOperation]
        [RsCategory("CmCommandCategoryHotOperations")]
        [RsDisplayName("CmDynamicTaskReturnDisplayName")]
        [RsDescription("CmDynamicTaskReturnDescription")]
        public void ReturnDynamicTask(ReturnDynamicTaskRequest request)
        {
            // No request validation here: a TeamLeaderId of 0 or less is passed to impersonation,
            // which throws if no user matches it.
            ActivityExecutionContext context = ActivityExecutionContext.Current;
            var solution = context.CurrentInstance.GetHotOperationSolution();

            ReturnTask(request, solution, context);
        }

        /// <summary>
        /// Returns the task.
        /// </summary>
        /// <param name="request">The request containing the information about the task returning</param>
        /// <param name="solution">The solution.</param>
        /// <param name="activityExecutionContext">The current  Build In Action context</param>
        private static void ReturnTask(ReturnDynamicTaskRequest request, HotOperationSolution solution, IServiceProvider activityExecutionContext)
        {
            try
            {
                // Unlike assignment, return always impersonates; 0 is not treated as no
                // impersonation.
                using (BuiltInCommandHelper.Impersonate(activityExecutionContext, request.TeamLeaderId))
                {
                    var executor = DynamicTaskActivityExecutor.GetExecutor(request.DynamicTaskId);
                    // Runs inside the impersonation so the return is performed as TeamLeaderId.
                    executor.Return(false);
                }
            }
            catch (Exception ex)
            {
                // Inner exception message is preferred for the trace; the original exception is
                // rethrown.
                var errorMessage = (ex?.InnerException?.Message) ?? ex.Message;
                DiagnosticUtility.TraceReturnDynamicTaskFailed(solution.Name, request.DynamicTaskId, request.TeamLeaderId, errorMessage);
                throw;
            }
        }
    }

    /// <summary>
    /// Represents the settings needed for a return dynamic task built in command
    /// </summary>
    public class ReturnDynamicTaskRequest
    {
        /// <summary>
        /// The TeamLeaderId to be impersonated
        /// </summary>
        public int TeamLeaderId { get; set; }

        /// <summary>
        /// The Task id to be returned
        /// </summary>
        public long DynamicTaskId { get; set; }
    }
}
