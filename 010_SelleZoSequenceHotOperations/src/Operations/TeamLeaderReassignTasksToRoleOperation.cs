/*
 * Defines the team-leader action that reassigns one group's tasks to roles. The context holds the
 * group id, the case tasks and the target role ids. The singleton handler is gated by a
 * HotOpsGroupManager role policy. It passes these values with the solution id to the runtime's
 * data provider and maps the returned failures to per-task results.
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
    internal sealed class TeamLeaderReassignTasksToRoleOperationContext : HotOperationSolutionOperationContext, IGroupOperation
    {
        private int groupId;
        private IEnumerable<CaseTask> caseTasks;
        private IEnumerable<int> roleIds;

        internal TeamLeaderReassignTasksToRoleOperationContext(HotOperationSolution solution, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> roleIds) : base(TeamLeaderReassignTasksToRoleOperationHandler.Instance, solution)
        {
            this.groupId = groupId;
            this.roleIds = roleIds;
            this.caseTasks = caseTasks;
        }

        internal int GroupId => groupId;

        internal IEnumerable<CaseTask> CaseTasks => caseTasks;

        internal IEnumerable<int> RoleIds => roleIds;
        /// <summary>
        /// Unlike the ops-manager operations, this reports the caller-supplied group rather than
        /// the root resource group.
        /// </summary>
        int IGroupOperation.GroupId => GroupId;
    }

    internal sealed class TeamLeaderReassignTasksToRoleOperationHandler : HotOperationSolutionOperationHandler<TeamLeaderReassignTasksToRoleOperationContext>
    {
        /// <summary>
        /// Single shared handler; contexts bind to it through Instance in their base constructor
        /// call.
        /// </summary>
        private static readonly TeamLeaderReassignTasksToRoleOperationHandler instance = new TeamLeaderReassignTasksToRoleOperationHandler();
        private readonly ReadOnlyCollection<IOperationPolicy> policies;

        private TeamLeaderReassignTasksToRoleOperationHandler()
        {
            List<IOperationPolicy> policies = new List<IOperationPolicy>();
            policies.Add(new UserInRoleOperationPolicy<TeamLeaderReassignTasksToRoleOperationContext>("HotOpsGroupManager"));
            this.policies = policies.AsReadOnly();
        }

        internal static TeamLeaderReassignTasksToRoleOperationHandler Instance => instance;

        public override ReadOnlyCollection<IOperationPolicy> Policies => policies;

        protected override void Execute(TeamLeaderReassignTasksToRoleOperationContext operationContext)
        {
            var dataProvider = (operationContext.Provider.GetService(typeof(IHotOperationRuntimeInternal)) as IHotOperationRuntimeInternal).GetDataProvider();
            // Role ids are passed as a sequence, so one call can target several roles for all the
            // given case tasks.
            var failedActions = dataProvider.ReassignTasksToRoles(
                operationContext.Solution.Id, 
                operationContext.GroupId, 
                operationContext.CaseTasks, 
                operationContext.RoleIds);

            // Results are keyed by each CaseTask's TaskId, so a failure is matched by task id
            // alone, not by case.
            operationContext.TasksActionResults = CreateTaskActionResults(
                operationContext.CaseTasks.Select(ct => ct.TaskId), 
                failedActions);
        }
    }
}
