/*
 * Defines the ops-manager reallocation of tasks to a single target. The context carries the task
 * allocations, the target id and an allocate-all flag. The singleton handler is gated by the
 * HotOpsOperationManager role policy. It fetches the runtime's data provider, asks it to
 * reallocate, and converts the returned failures into one TaskActionResult per requested task.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.HotOperations.IntegrationEvents;
using SelleZo.Sequence.HotOperations.Localization;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal sealed class OpsManagerReAllocateTasksOperationContext : HotOperationSolutionOperationContext, IGroupOperation
    {
        private IEnumerable<TaskAllocation> taskAllocations;
        private int allocateTo;
        /// <summary>
        /// False for the three-argument constructor; the executor's id-only overloads pass true.
        /// </summary>
        private bool allocateAll;

        internal OpsManagerReAllocateTasksOperationContext(HotOperationSolution solution, IEnumerable<TaskAllocation> taskId, int allocateTo) : this(solution, taskId, allocateTo, false)
        { 
        }

        internal OpsManagerReAllocateTasksOperationContext(HotOperationSolution solution, IEnumerable<TaskAllocation> taskAllocations, int allocateTo, bool allocateAll) : base(OpsManagerReAllocateTasksOperationHandler.Instance, solution)
        {
            this.taskAllocations = taskAllocations;
            this.allocateTo = allocateTo;
            this.allocateAll = allocateAll;
        }

        internal IEnumerable<TaskAllocation> TaskAllocations => taskAllocations;

        internal int AllocateTo => allocateTo;

        internal bool AllocateAll => allocateAll;
        /// <summary>
        /// The reported group is always the solution's root resource group.
        /// </summary>
        int IGroupOperation.GroupId => this.Solution.RootResourceGroup.Id;
    }

    internal sealed class OpsManagerReAllocateTasksOperationHandler : HotOperationSolutionOperationHandler<OpsManagerReAllocateTasksOperationContext>
    {
        private static readonly OpsManagerReAllocateTasksOperationHandler instance = new OpsManagerReAllocateTasksOperationHandler();
        private readonly ReadOnlyCollection<IOperationPolicy> policies;

        private OpsManagerReAllocateTasksOperationHandler()
        {
            List<IOperationPolicy> policies = new List<IOperationPolicy>();
            policies.Add(new UserInRoleOperationPolicy<OpsManagerReAllocateTasksOperationContext>("HotOpsOperationManager"));          
            this.policies = policies.AsReadOnly();
        }

        internal static OpsManagerReAllocateTasksOperationHandler Instance => instance;

        public override ReadOnlyCollection<IOperationPolicy> Policies => policies;

        protected override void Execute(OpsManagerReAllocateTasksOperationContext operationContext)
        {
            // Resolves IHotOperationRuntimeInternal from the solution's service provider and takes
            // its data provider for this run.
            var dataProvider = (operationContext.Provider.GetService(typeof(IHotOperationRuntimeInternal)) as IHotOperationRuntimeInternal).GetDataProvider();
            // The single AllocateTo value is wrapped in a one-element array; the provider's return
            // is treated as the list of actions that failed.
            var failedActions = dataProvider.ReallocateTask(
                operationContext.Solution.Id, 
                operationContext.TaskAllocations, 
                new int[] { operationContext.AllocateTo }, 
                operationContext.AllocateAll);

            // TaskAllocations is enumerated a second time to list the requested ids, so every
            // requested task gets a result even when no failures are reported.
            operationContext.TasksActionResults = CreateTaskActionResults(
                operationContext.TaskAllocations.Select(t => t.TaskId), 
                failedActions);
        }
    }
}
