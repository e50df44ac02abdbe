namespace SelleZo.Sequence.HotOperations.BuiltInCommands
{
    using SelleZo.Sequence.BuiltInCommands;
    using SelleZo.Sequence.HotOperations;
    using SelleZo.Sequence.HotOperations.ComponentModel;

    /// <summary>
    /// Assigns the specified Dynamic Task to the specified user
    /// </summary>
    [BuiltInCommandService]
    public class AssignAndFetchDynamicTaskToUserBuiltInCommand
    {
        /// <summary>
        /// Assign and fetch a dynamic task to the specified user
        /// </summary>
        /// <param name="request">The request object with all of the neccessary values</param>
        [BuiltInCommandOperation]
        [RsCategory("CmCommandCategoryHotOperations")]
        [RsDisplayName("CmAssignAndFetchDynamicTaskDisplayName")]
        [RsDescription("CmAssignAndFetchDynamicTaskDescription")]
        public void AssignAndFetchDynamicTaskToUser(AssignAndFetchDynamicTaskToUserRequest request)
        {
            // Get current Built-in Command execution context settings
            ActivityExecutionContext context = ActivityExecutionContext.Current;
            // The solution and context are read once and shared by both steps so assign and fetch
            // target the same solution.
            var solution = context.CurrentInstance.GetHotOperationSolution();

            // Assign a specified DynamicTask to a specified user
            AssignDynamicTaskToUserBuiltInCommand.AssignDynamicTask(new AssignDynamicTaskToUserRequest
            {
                DynamicTaskId = request.DynamicTaskId,
                GroupId = request.GroupId,
                TeamLeaderId = request.TeamLeaderId,
                UserId = request.UserId
            }, solution, context);

            // Fetch the task
            FetchDynamicTaskToUserBuiltInCommand.FetchTask(new FetchDynamicTaskForUserRequest
            {
                UserId = request.UserId,
                DynamicTaskId = request.DynamicTaskId
            }, solution, context);
        }
    }

    /// <summary>
    /// Represents the settings needed for an assign and fetch dynamic task action
    /// </summary>
    public class AssignAndFetchDynamicTaskToUserRequest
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
        /// The UserId to be assigned to the task and fetching it on their behalf
        /// </summary>
        public int UserId { get; set; }
    }
}
