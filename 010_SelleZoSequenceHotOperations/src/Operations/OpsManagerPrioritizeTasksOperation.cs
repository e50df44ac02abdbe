/*
 * Defines the ops-manager action that sets one priority on a set of tasks. The context carries the
 * task ids and the priority. Its singleton handler is guarded by a HotOpsOperationManager role
 * policy and hands both values to a HotOperationEntityDataProvider.
 */
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.HotOperations.Localization;
using SelleZo.Sequence.HotOperations.Logging;
using SelleZo.Sequence.Operations;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal sealed class OpsManagerPrioritizeTasksOperationContext : HotOperationSolutionOperationContext, IGroupOperation
    {
        /// <summary>
        /// Sequence of task ids, passed unchanged to PrioritizeTasks.
        /// </summary>
        private IEnumerable<long> taskId;
        private int priority;

        internal OpsManagerPrioritizeTasksOperationContext(HotOperationSolution solution, IEnumerable<long> taskId, int priority) : base(OpsManagerPrioritizeTasksOperationHandler.Instance, solution)
        {
            this.taskId = taskId;
            this.priority = priority;
        }

        internal IEnumerable<long> TaskId => taskId;

        internal int Priority => priority;
        /// <summary>
        /// The operation is always reported against the solution's root resource group, never a
        /// caller-chosen group.
        /// </summary>
        int IGroupOperation.GroupId => this.Solution.RootResourceGroup.Id;
    }

    internal sealed class OpsManagerPrioritizeTasksOperationHandler : HotOperationSolutionOperationHandler<OpsManagerPrioritizeTasksOperationContext>
    {
        /// <summary>
        /// Created once when the type initializes; every context passes this instance to its base
        /// constructor.
        /// </summary>
        private static readonly OpsManagerPrioritizeTasksOperationHandler instance = new OpsManagerPrioritizeTasksOperationHandler();
        private readonly ReadOnlyCollection<IOperationPolicy> policies;

        private OpsManagerPrioritizeTasksOperationHandler()
        {
            List<IOperationPolicy> policies = new List<IOperationPolicy>();
            // The only policy: a UserInRoleOperationPolicy built with the HotOpsOperationManager
            // role name.
            policies.Add(new UserInRoleOperationPolicy<OpsManagerPrioritizeTasksOperationContext>("HotOpsOperationManager"));
            this.policies = policies.AsReadOnly();
        }

        internal static OpsManagerPrioritizeTasksOperationHandler Instance => instance;

        public override ReadOnlyCollection<IOperationPolicy> Policies => policies;

        /// <summary>
        /// Builds a new data provider from the solution and the context's service provider on each
        /// run, rather than taking the runtime's data provider as the other handlers do.
        /// </summary>
        protected override void Execute(OpsManagerPrioritizeTasksOperationContext operationContext)
        {
            HotOperationEntityDataProvider data = new HotOperationEntityDataProvider(operationContext.Solution, operationContext.Provider);
            data.PrioritizeTasks(operationContext.TaskId, operationContext.Priority);
        }
    }
}
