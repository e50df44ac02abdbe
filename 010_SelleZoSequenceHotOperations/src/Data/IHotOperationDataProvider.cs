/*
 * Declares the persistence contract for dynamic tasks and cases in hot operations. It covers
 * adding tasks; checking whether a user may fetch or return a task or update cases; reallocating
 * tasks and cases; reassigning tasks and resetting their assignments; updating case allocation and
 * task roles; and looking up task assignees and allocated groups. The reallocation, reassignment,
 * fetch, return and allocation-update calls all report their outcome as ActionResult sequences.
 * Every member except the role update and the error detection policy takes the solution id as its
 * first argument.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.HotOperations.Operations;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.HotOperations.Data
{
  /// <summary>
  /// Represents a data provider of the Hot Operations.
  /// </summary>
  internal interface IHotOperationDataProvider : IDataProvider
  {
    /// <summary>
    /// Add the dynamic task the databases.
    /// </summary>
    /// <param name="solutionId">The solution where the dynamic task belongs.</param>
    /// <param name="executionResult">Representes the task. Can not be <code>null</code>.</param>
    void AddDynamicTask(Guid solutionId, IDynamicTaskActivityExecutionResult executionResult);

    /// <summary>
    /// Gets the error detection policy of the data provider.
    /// </summary>
    IRetryErrorDetectionPolicy ErrorDetection { get; }

    /// <summary>
    /// The fetch operation policy calls this with the solution's root resource group and the
    /// current user; a false result makes that policy fail with an access exception.
    /// </summary>
    bool CanFetchTask(Guid solutionId, int rootGroupId, long activityInstanceId, int userId);

    /// <summary>
    /// The return operation policy calls this and copies asTeamLeader onto the operation context,
    /// which is how the handler later passes that flag to the runtime's ReturnActivityInstance.
    /// </summary>
    bool CanReturnTask(Guid solutionId, int rootGroupId, long activityInstanceId, int userId, out bool asTeamLeader);

    IEnumerable<ActionResult> ReallocateTask(Guid solutionId, IEnumerable<TaskAllocation> tasksAllocation, IEnumerable<int> allocateTo, bool reallocateAll);

    IEnumerable<ActionResult> ReallocateCases(Guid solutionId, IEnumerable<long> cases, IEnumerable<int> allocateTo);

    IEnumerable<ActionResult> FetchTask(Guid solutionId, long activityInstanceId, int userId);

    IEnumerable<ActionResult> ReturnTaskByUser(Guid solutionId, long activityInstanceId, int userId);

    IEnumerable<ActionResult> ReturnTaskByTeamLeader(Guid solutionId, long activityInstanceId, int teamLeaderUserId);

    IEnumerable<ActionResult> ReassignTasksToRoles(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> roles);

    IEnumerable<ActionResult> ReassignTasksToUsers(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> users);

    IEnumerable<ActionResult> ResetTasksAssignments(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks);

    IEnumerable<ActionResult> UpdateCaseAllocation(Guid solutionId, int rootResourceGroup, long masterWorkflowInstanceId, IEnumerable<int> groupsToAllocate, bool overrideExceptions);

    /// <summary>
    /// Gets the resource group metadata.
    /// </summary>
    ResourceGroupMetadata GetResourceGroupMetadata(Guid solutionId, int groupId, DateTime startDate, DateTime endDate);

    /// <summary>
    /// Returns bare ids. The runtime members with the same names, which DynamicTaskActivityView
    /// calls with the root resource group id as groupId, return view objects instead.
    /// </summary>
    IEnumerable<int> GetAsigneesOfDynamicTask(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId);

    IEnumerable<int> GetGroupsDynamicTaskAllocatedTo(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId);

    void UpdateDynamicTaskRoles(Guid dynamicTaskId, IEnumerable<string> roles);

    bool CanUpdateCases(Guid solutionId, int rootGroupId, IEnumerable<long> cases, int userId, string role);
  }
}
