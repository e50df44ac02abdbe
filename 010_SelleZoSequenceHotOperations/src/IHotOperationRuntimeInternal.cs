using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence.HotOperations
{
  /// <summary>
  /// Represents a Hot Operations Runtime internal interface.
  /// </summary>
  internal interface IHotOperationRuntimeInternal
  {
    /// <summary>
    /// Gets the <see cref="IResourceGroupManager"/> for the runtime.
    /// </summary>
    IResourceGroupManager ResourceGroupManager { get; }

    /// <summary>
    /// Add a new system case to the solution.
    /// </summary>
    /// <param name="solution">The solution to wich add the case.</param>
    /// <param name="masterWorkflowInstanceId">The <see cref="WorkflowInstance"/> of the case to add. Can not be <code>null</code>.</param>
    void AddSolutionCase(HotOperationSolution solution, long masterWorkflowInstanceId);

    /// <summary>
    /// Add a new dynamic task to the solution.
    /// </summary>
    /// <param name="solution">The solution of the task to add.</param>
    /// <param name="executionResult">The execution result object of the task to add. Can not be <code>null</code>.</param>
    void AddSolutionTask(HotOperationSolution solution, IDynamicTaskActivityExecutionResult executionResult);

    /// <summary>
    /// Updates the conpletion date value to the solution.
    /// </summary>
    /// <param name="solution">The solution of the task to update.</param>
    /// <param name="activityInstanceId">The activity instance id of the task to update.</param>
    /// <param name="completionDate">The completion date to add.</param>
    void UpdateSolutionTaskCompletionDate(HotOperationSolution solution, long activityInstanceId, DateTime? completionDate);

    /// <summary>
    /// Updates the allocation to group of the case on the solution.
    /// </summary>
    /// <param name="solution">The solution to update.</param>
    /// <param name="executionResult">The result of the update</param>
    void UpdateCaseAllocation(HotOperationSolution solution, IPlanExecutionResult executionResult);

    /// <summary>
    /// Fetches a <see cref="ActivityInstance"/>.
    /// </summary>
    /// <param name="solutionId">The id of the Solution in which performs the operation.</param>
    /// <param name="activityInstanceId">The id of the activity instance to fetch</param>
    /// <param name="userId">The id of the user that performes the fetch</param>
    void FetchActivityInstance(Guid solutionId, long activityInstanceId, int userId);

    /// <summary>
    /// Returns the <see cref="ActivityInstance"/>.
    /// </summary>
    /// <param name="solutionId">The id of the Solution in which performs the operation.</param>
    /// <param name="activityInstanceId">The id of the activity instance to fetch</param>
    /// <param name="userId">The id of the user that performes the return</param>
    /// <param name="asTeamLeader">True of the action comes from a team leader</param>
    void ReturnActivityInstance(Guid solutionId, long activityInstanceId, int userId, bool asTeamLeader);

    /// <summary>
    /// Registers a solution in the runtime.
    /// </summary>
    /// <param name="solution">The solution to register.</param>
    void RegisterSolution(HotOperationSolution solution);

    /// <summary>
    /// Unregisters a solution in the runtime.
    /// </summary>
    /// <param name="solution">The solution to unregister.</param>
    void UnregisterSolution(HotOperationSolution solution);

    /// <summary>
    /// Updates the roles of a dynamic task.
    /// </summary>
    /// <param name="dynamicTaskId">Unique identifier of the dynamic task.</param>
    /// <param name="roles">Roles to assign to the dynamic task.</param>
    void UpdateDynamicTaskRoles(Guid dynamicTaskId, IEnumerable<string> roles);

    /// <summary>
    /// Gets the solution state directly from the database.
    /// </summary>
    /// <param name="masterWorkflow">The master workflow of the solution to use.</param>
    /// <returns>The solution state obtained from the database.</returns>
    HotOperationSolutionState GetSolutionState(Workflow masterWorkflow);

    /// <summary>
    /// Gets the Hot Operations Data provider.
    /// </summary>
    /// <returns>The IHotOperationDataProvider used by the runtime.</returns>
    IHotOperationDataProvider GetDataProvider();

    /// <summary>
    /// Gets the Asignees of a dynamic tasks
    /// </summary>
    IEnumerable<UserView> GetAsigneesOfDynamicTask(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId);
    
    /// <summary>
    /// Gets the allocated to groups of a dynamic task.
    /// </summary>
    IEnumerable<GroupView> GetGroupsDynamicTaskAllocatedTo(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId);
  }
}
