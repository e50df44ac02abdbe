/*
 * Exposes the hot-operation actions over one HotOperationSolution through IHotOperationExecutor.
 * These actions cover reallocating, prioritizing, reassigning and resetting tasks, and
 * reallocating and updating cases. Each action wraps its arguments in an operation context bound
 * to a singleton handler, passes that context to the inherited ExecuteOperation, then returns the
 * result list the handler stored on the context. The Can methods build the identical context but
 * call CanExecuteOperation instead, so the handler's Execute never runs. The solution field is the
 * only shared state and is fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.HotOperations.IntegrationEvents;
using SelleZo.Sequence.HotOperations.Utility;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal class HotOperationSolutionExecutor : OperationExecutor, IHotOperationExecutor
    {
        /// <summary>
        /// Every context this executor builds is created against this solution, so one executor
        /// always acts on the same solution.
        /// </summary>
        private readonly HotOperationSolution solution;

        /// <summary>
        /// Private, so instances come only from GetExecutor; the solution is passed to
        /// Guard.ArgumentNotNull before being stored.
        /// </summary>
        private HotOperationSolutionExecutor(HotOperationSolution solution)
        {
            Guard.ArgumentNotNull(nameof(solution), solution);

            this.solution = solution;
        }
        /// <summary>
        /// Convenience overload that resolves the solution through the engine exposed as
        /// WorkflowRuntime.Engine.
        /// </summary>
        internal static HotOperationSolutionExecutor GetExecutor(Guid solutionId)
        {
            return GetExecutor(solutionId, global::SelleZo.Sequence.Runtime.WorkflowRuntime.Engine);
        }

        internal static HotOperationSolutionExecutor GetExecutor(Guid solutionId, global::SelleZo.Sequence.Runtime.IWorkflowEngine engine)
        {
            var service = engine.GetServiceWithCheck<global::SelleZo.Sequence.Runtime.IWorkflowDefinitionService>();
            // The direct cast throws InvalidCastException if the id resolves to a solution of
            // another type, so callers must pass the id of a hot-operation solution.
            var solution = (HotOperationSolution)service.GetSolution(solutionId);
            return new HotOperationSolutionExecutor(solution);
        }

        /// <summary>
        /// The handler writes TasksActionResults onto the context during ExecuteOperation; the
        /// context object is the only channel carrying results back.
        /// </summary>
        IEnumerable<TaskActionResult> IHotOperationExecutor.ReallocateTasks(IEnumerable<TaskAllocation> tasksAllocations, int allocateTo)
        {
            var context = new OpsManagerReAllocateTasksOperationContext(solution, tasksAllocations, allocateTo);
            ExecuteOperation(context);
            return context.TasksActionResults;
        }

        IEnumerable<CaseActionResult> IHotOperationExecutor.ReallocateCases(int opsManagerGroupId, IEnumerable<long> cases, int allocateTo)
        {
            var context = new OpsManagerReAllocateCasesOperationContext(solution, opsManagerGroupId, cases, allocateTo);
            ExecuteOperation(context);
            return context.CaseActionsResults;
        }

        /// <summary>
        /// Builds the same context as ReallocateTasks, so the check sees exactly the arguments a
        /// real run would.
        /// </summary>
        bool IHotOperationExecutor.CanReallocateTasks(IEnumerable<TaskAllocation> tasksAllocations, int allocateTo)
        {
            var context = new OpsManagerReAllocateTasksOperationContext(solution, tasksAllocations, allocateTo);
            return CanExecuteOperation(context);
        }

        /// <summary>
        /// Id-only overload: each id becomes a TaskAllocation with GroupId 0, and the fourth
        /// argument sets AllocateAll to true for the data provider. Example: ids [10, 11] become
        /// allocations (10, 0) and (11, 0).
        /// </summary>
        IEnumerable<TaskActionResult> IHotOperationExecutor.ReallocateTasks(IEnumerable<long> tasksIds, int allocateTo)
        {
            // Select is deferred, so fresh TaskAllocation objects are created, and tasksIds is
            // read again, each time the context's sequence is enumerated.
            var context = new OpsManagerReAllocateTasksOperationContext(solution, 
                (IEnumerable<TaskAllocation>)tasksIds.Select(t => new TaskAllocation { TaskId = t, GroupId = 0 }), 
                allocateTo, 
                true);
            ExecuteOperation(context);
            return context.TasksActionResults;
        }

        /// <summary>
        /// Uses the same id-to-allocation mapping as the id-only ReallocateTasks, so check and run
        /// evaluate the same context.
        /// </summary>
        bool IHotOperationExecutor.CanReallocateTasks(IEnumerable<long> tasksIds, int allocateTo)
        {
            var context = new OpsManagerReAllocateTasksOperationContext(solution,
                (IEnumerable<TaskAllocation>)tasksIds.Select(t => new TaskAllocation { TaskId = t, GroupId = 0 }),
                allocateTo,
                true);
            return CanExecuteOperation(context);
        }

        IEnumerable<TaskActionResult> IHotOperationExecutor.PrioratizeTasks(IEnumerable<long> tasksIds, int priority)
        {
            var context = new OpsManagerPrioritizeTasksOperationContext(solution, tasksIds, priority);
            ExecuteOperation(context);
            return context.TasksActionResults;
        }

        bool IHotOperationExecutor.CanPrioritizeTasks(IEnumerable<long> tasksIds, int priority)
        {
            var context = new OpsManagerPrioritizeTasksOperationContext(solution, tasksIds, priority);
            return CanExecuteOperation(context);
        }

        IEnumerable<TaskActionResult> IHotOperationExecutor.ReassignTasksToRoles(int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> rolesIds)
        {
            var context = new TeamLeaderReassignTasksToRoleOperationContext(solution, groupId, caseTasks, rolesIds);
            ExecuteOperation(context);
            return context.TasksActionResults;
        }

        IEnumerable<TaskActionResult> IHotOperationExecutor.ReassignTasksToUsers(int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> usersIds)
        {
            var context = new TeamLeaderReassignTasksToUserOperationContext(solution, groupId, caseTasks, usersIds);
            ExecuteOperation(context);
            return context.TasksActionResults;
        }

        /// <summary>
        /// Parameter-object overload; its context applies the group-manager role check only when
        /// the parameters carry a positive TeamLeaderId.
        /// </summary>
        IEnumerable<TaskActionResult> IHotOperationExecutor.ReassignTasksToUsers(TeamLeaderReassignTasksToUserOperationParameters parameters)
        {
            var context = new TeamLeaderReassignTasksToUserOperationContext(solution, parameters);
            ExecuteOperation(context);
            return context.TasksActionResults;
        }

        IEnumerable<TaskActionResult> IHotOperationExecutor.ResetAssignments(int groupId, IEnumerable<CaseTask> caseTasks)
        {
            var context = new TeamLeaderResetAssignmentsOperationContext(solution, groupId, caseTasks);
            ExecuteOperation(context);
            return context.TasksActionResults;
        }

        /// <summary>
        /// properties is handed to the context as given; results are read from CaseActionsResults
        /// rather than TasksActionResults.
        /// </summary>
        IEnumerable<CaseActionResult> IHotOperationExecutor.UpdateCases(int opsManagerGroupId, IEnumerable<long> caseIds, Dictionary<string, object> properties)
        {
            var context = new UpdateCasesOperationContext(solution, opsManagerGroupId, caseIds, properties);
            ExecuteOperation(context);
            return context.CaseActionsResults;
        }

        bool IHotOperationExecutor.CanUpdateCases(int opsManagerGroupId, IEnumerable<long> caseIds, Dictionary<string, object> properties)
        {
            var context = new UpdateCasesOperationContext(solution, opsManagerGroupId, caseIds, properties);
            return CanExecuteOperation(context);
        }

        void IHotOperationExecutor.ExecutePlan(long masterWorkflowInstanceId)
        {
        }
    }
}
