using System;
using System.Collections.Generic;
using SelleZo.Sequence.HotOperations.Activities;

namespace SelleZo.Sequence.HotOperations.Operations
{
  /// <summary>
  /// Marks an operation context that is scoped to a single resource group.
  /// </summary>
  internal interface IGroupOperation
  {
    int GroupId { get; }
  }

  /// <summary>
  /// Represents the executor of the Hot Operations solution.
  /// </summary>
  public interface IHotOperationExecutor
  {
    /// <summary>
    /// Reallocates a collection <see cref="DynamicTaskActivity"/> to a specific group or to it's reference group of allocation.  
    /// </summary>
    /// <param name="tasksAllocations">The collection of tasks to be reallocated.</param>
    /// <param name="allocateTo">The <see cref="ResourceGroupInfo"/> to which the tasks will be reallocated.</param>
    IEnumerable<TaskActionResult> ReallocateTasks(IEnumerable<TaskAllocation> tasksAllocations, int allocateTo);

    /// <summary>
    /// Reallocates a collection <see cref="Case"/> to a specific group or to it's reference group of allocation.  
    /// </summary>
    /// <param name="cases">The collection of cases to be reallocated.</param>
    /// <param name="allocateTo">The <see cref="ResourceGroupInfo"/> to which the tasks will be reallocated.</param>
    IEnumerable<CaseActionResult> ReallocateCases(int opsManagerGroupId, IEnumerable<long> cases, int allocateTo);

    /// <summary>
    /// Determine if a collection of tasks can be reallocated to specific group or to it's reference group.
    /// </summary>
    /// <param name="tasksAllocations">The collection of tasks to check.</param>
    /// <param name="allocateTo">The group to check.</param>
    bool CanReallocateTasks(IEnumerable<TaskAllocation> tasksAllocations, int allocateTo);

    /// <summary>
    /// Reallocates a collection <see cref="DynamicTaskActivity"/> to a specific group or to it's reference group of allocation.  
    /// </summary>
    /// <param name="tasksIds">The collection of tasks to be reallocated.</param>
    /// <param name="allocateTo">The <see cref="ResourceGroupInfo"/> to which the tasks will be reallocated.</param>
    IEnumerable<TaskActionResult> ReallocateTasks(IEnumerable<long> tasksIds, int allocateTo);

    /// <summary>
    /// Determine if a collection of tasks can be reallocated to specific group or to it's reference group.
    /// </summary>
    /// <param name="tasksIds">The collection of tasks to check.</param>
    /// <param name="allocateTo">The group to check.</param>
    bool CanReallocateTasks(IEnumerable<long> tasksIds, int allocateTo);

    /// <summary>
    /// Assigns a priority to a collection of <see cref="DynamicTaskActivity"/>. 
    /// </summary>
    /// <param name="tasksIds">The collection of tasks to be prioritized.</param>
    /// <param name="priority">The the priority level that will be assigned to the tasks group <see cref="DynamicTaskActivity"/></param>
    IEnumerable<TaskActionResult> PrioratizeTasks(IEnumerable<long> tasksIds, int priority);

    /// <summary>
    /// Determines if a collection of <see cref="DynamicTaskActivity"/> can be prioritized. 
    /// </summary>
    /// <param name="tasksIds">The collection of tasks to be prioritized.</param>
    /// <param name="priority">The the priority level that will be assigned to the tasks group <see cref="DynamicTaskActivity"/>.</param>
    bool CanPrioritizeTasks(IEnumerable<long> tasksIds, int priority);

    /// <summary>
    /// Reassigns a collection<see cref="CaseTask"/> to different roles.
    /// </summary>
    /// <param name="caseTasks">The collection of<see cref="CaseTask"/> to be reassigned.</param>
    /// <param name="rolesIds">The collection of roles to which the tasks will be reassigned.</param>
    IEnumerable<TaskActionResult> ReassignTasksToRoles(int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> rolesIds);

    /// <summary>
    /// Reassigns a collection<see cref="CaseTask"/> to different users, in an appropriate role.
    /// </summary>
    /// <param name="caseTasks">The collection of<see cref="CaseTask"/> to be reassigned.</param>
    /// <param name="usersIds">The collection of users to which the tasks will be reassigned.</param>
    IEnumerable<TaskActionResult> ReassignTasksToUsers(int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> usersIds);

    /// <summary>
    /// Reassigns a collection<see cref="CaseTask"/> to different users, in an appropriate role.
    /// </summary>
    /// <param name="parameters">The parameters of the reassignment of the tasks to users.</param>
    IEnumerable<TaskActionResult> ReassignTasksToUsers(TeamLeaderReassignTasksToUserOperationParameters parameters);

    /// <summary>
    /// Resets to the default assignments a collection<see cref="CaseTask"/> to different roles.
    /// </summary>
    /// <param name="caseTasks">The collection of<see cref="CaseTask"/> to be reassigned.</param>
    IEnumerable<TaskActionResult> ResetAssignments(int groupId, IEnumerable<CaseTask> caseTasks);

    /// <summary>
    /// Reasigns a collection of <see cref="Case"/> to a different group allocation.
    /// </summary>
    /// <param name="caseIds">The collection of case ids to be reallocated.</param>
    /// <param name="properties">A dictionay of properties and thier values.</param>
    IEnumerable<CaseActionResult> UpdateCases(int opsManagerGroupId, IEnumerable<long> caseIds, Dictionary<string, object> properties);

    /// <summary>
    /// Determine if a collection of <see cref="Case"/> can be reasigned to a different group allocation.
    /// </summary>
    /// <param name="caseIds">The collection of case ids to be reallocated.</param>
    /// <param name="properties">A dictionay of properties and thier values.</param>
    bool CanUpdateCases(int opsManagerGroupId, IEnumerable<long> caseIds, Dictionary<string, object> properties);

    /// <summary>
    /// Executes the allocation rules of the solution for the specified master workflow instance.
    /// </summary>
    /// <param name="masterWorkflowInstanceId">Executes the allocation rules of the solution for the specified master workflow instance and the specified resource group.</param>
    void ExecutePlan(long masterWorkflowInstanceId);
  }

  /// <summary>
  /// Pairs a solution with the service provider used to execute its operations.
  /// </summary>
  internal interface  IHotOperationSolutionExecutionContext
  {
    HotOperationSolution Solution { get; }

    IServiceProvider Provider { get; }
  }
}
