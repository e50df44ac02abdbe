namespace SelleZo.Sequence.HotOperations.BuiltInCommands
{
    using System;
    using System.Linq;

    using SelleZo.Sequence.BuiltInCommands;
    using SelleZo.Sequence.HotOperations;
    using SelleZo.Sequence.HotOperations.ComponentModel;
    using SelleZo.Sequence.HotOperations.Diagnostics;
    using SelleZo.Sequence.HotOperations.Operations;
    using SelleZo.Sequence.HotOperations.Utility;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// Assigns the specified Dynamic Task to the specified user
    /// </summary>
    [BuiltInCommandService]
    public sealed class AssignDynamicTaskToUserBuiltInCommand
    {
        /// <summary>
        /// Assigns a dynamic tasks to a user.
        /// </summary>
        /// <param name="request">The request object with all of the neccessary values</param>
        [BuiltInCommandOperation]
        [RsCategory("CmCommandCategoryHotOperations")]
        [RsDisplayName("CmAssignDynamicTaskDisplayName")]
        [RsDescription("CmAssignDynamicTaskDescription")]
        public void AssignDynamicTaskToUser(AssignDynamicTaskToUserRequest request)
        {
            // Checks run before any context or runtime access, so a bad request fails without
            // touching the solution.
            ValidateRequest(request);
            ActivityExecutionContext context = ActivityExecutionContext.Current;
            var solution = context.CurrentInstance.GetHotOperationSolution();

            AssignDynamicTask(request, solution, context);
        }

        /// <summary>
        /// Assigns the dynamic task.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="solution">The solution.</param>
        /// <param name="context">The current Built In Action context</param>
        internal static void AssignDynamicTask(AssignDynamicTaskToUserRequest request, HotOperationSolution solution, ActivityExecutionContext context)
        {
            // Traced before the executor lookup, so the attempt is logged even if the runtime or
            // executor cannot be resolved.
            DiagnosticUtility.TraceAssignDynamicTaskToUserBuildInCommandExecuting(solution.Name, request.GroupId, request.UserId, request.DynamicTaskId);

            var runtime = context.WorkflowInstance.Engine.GetService<IHotOperationRuntime>();
            var service = runtime.GetExecutor(solution.Id);
            // Starts empty so the failure check after the try still works.
            var results = Enumerable.Empty<TaskActionResult>();

            // Exceptions are traced and rethrown unchanged, keeping the original stack trace.
            try
            {
                // Executes the action specified on the build in command with the impersonation flags if needed.
                using (request.TeamLeaderId > 0 ? BuiltInCommandHelper.Impersonate(context, request.TeamLeaderId) : null)
                {
                    // The task is keyed by the master workflow instance id, so the case is the
                    // master instance even when this runs inside a child workflow.
                    var tasks = new[]
                    {
                        new CaseTask { TaskId = request.DynamicTaskId, CaseId = context.CurrentInstance.WorkflowInstance.MasterWorkflowInstanceId }
                    };

                    // One user and one task per call, so at most one result is expected.
                    results = service.ReassignTasksToUsers(
                               new TeamLeaderReassignTasksToUserOperationParameters
                               {
                                   UserIds = new[] { request.UserId },
                                   CaseTasks = tasks,
                                   GroupId = request.GroupId,
                                   TeamLeaderId = request.TeamLeaderId
                               });
                }
            }
            catch (Exception ex)
            {
                // The inner exception message is preferred because it usually carries the
                // underlying cause.
                var errorMessage = (ex?.InnerException?.Message) ?? ex.Message;
                DiagnosticUtility.TraceAssignDynamicTaskToUserFailed(solution.Name, request.GroupId, request.UserId, request.TeamLeaderId, errorMessage);
                throw;
            }

            // Any failed result aborts; the status reported comes from the first result, which is
            // the failed one when only one result is returned.
            if (results.Any(r => r.Failed))
            {
                string status = results.First().Status;
                DiagnosticUtility.TraceAssignDynamicTaskToUserFailed(solution.Name, request.GroupId, request.UserId, request.TeamLeaderId, status);
                // A failed result surfaces as an exception, so callers such as assign-and-fetch
                // stop before the fetch.
                throw ThrowUtil.DynamicTaskAssignmentFailed(request.DynamicTaskId, request.UserId, solution.Name, status);
            }
        }

        /// <summary>
        /// Validates the request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <exception cref="System.ArgumentException">
        /// Thrown when the request is not valid.
        /// </exception>
        private static void ValidateRequest(AssignDynamicTaskToUserRequest request)
        {
            // Ids must be positive; only TeamLeaderId may be 0, meaning no impersonation.
            if (request.GroupId <= 0)
            {
                // The message names the assign-and-fetch command even when the plain assign
                // command was called.
                throw new ArgumentException("The " + Rs.CmCommandCategoryHotOperations + "' " + Rs.CmAssignAndFetchDynamicTaskDisplayName + " Built-in Command is expecting a GroupId value greater then 0 (zero)");
            }

            if (request.UserId <= 0)
            {
                throw new ArgumentException("The " + Rs.CmCommandCategoryHotOperations + "' " + Rs.CmAssignAndFetchDynamicTaskDisplayName + " Built-in Command is expecting a UserId value greater then 0 (zero)");
            }

            if (request.DynamicTaskId <= 0)
            {
                throw new ArgumentException("The " + Rs.CmCommandCategoryHotOperations + "' " + Rs.CmAssignAndFetchDynamicTaskDisplayName + " Built-in Command is expecting a DynamicTaskId value greater then 0 (zero)");
            }

            if (request.TeamLeaderId < 0)
            {
                throw new ArgumentException("The " + Rs.CmCommandCategoryHotOperations + "' " + Rs.CmAssignAndFetchDynamicTaskDisplayName + " Built-in Command is expecting a TeamLeaderId value greater or equals to 0 (zero)");
            }
        }
    }

    /// <summary>
    /// Represents the settings needed for re-assigning a dynamic task action
    /// </summary>
    public class AssignDynamicTaskToUserRequest
    {
        /// <summary>
        /// The GroupId to be used during the task assignment
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// The TeamLeaderId to be reassigning the task. If the value is 0, no impersonation is required
        /// </summary>
        public int TeamLeaderId { get; set; }

        /// <summary>
        /// The id of the task to assign
        /// </summary>
        public long DynamicTaskId { get; set; }

        /// <summary>
        /// The UserId to be assigned to the task
        /// </summary>
        public int UserId { get; set; }
    }
}
