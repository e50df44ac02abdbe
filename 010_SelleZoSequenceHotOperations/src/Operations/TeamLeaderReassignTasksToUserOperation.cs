/*
 * Defines the team-leader action that reassigns a group's case tasks to users. The context is
 * built from explicit arguments or from a parameters object, and records whether the group-manager
 * role check applies. The handler's only policy is a wrapper that reads TeamLeaderRequired first
 * and otherwise defers to the HotOpsGroupManager role policy. Execute then sends the reassignment
 * to the runtime's data provider and maps the failures to per-task results.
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
    internal sealed class TeamLeaderReassignTasksToUserOperationContext : HotOperationSolutionOperationContext, IGroupOperation
    {
        internal TeamLeaderReassignTasksToUserOperationContext(HotOperationSolution solution, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> userIds) : base(TeamLeaderReassignTasksToUserOperationHandler.Instance, solution)
        {
            CaseTasks = caseTasks;
            UserIds = userIds;
            GroupId = groupId;
            // The explicit-argument form always keeps the role check in force.
            TeamLeaderRequired = true;
        }

        internal TeamLeaderReassignTasksToUserOperationContext(HotOperationSolution solution, TeamLeaderReassignTasksToUserOperationParameters parameters) : base(TeamLeaderReassignTasksToUserOperationHandler.Instance, solution)
        {
            CaseTasks = parameters.CaseTasks;
            UserIds = parameters.UserIds;
            GroupId = parameters.GroupId;
            // Example: a TeamLeaderId of null or 0 gives false, and 42 gives true; false makes the
            // policy wrapper skip the role check.
            TeamLeaderRequired = parameters != null ? parameters.TeamLeaderId.GetValueOrDefault(0) > 0 : false;
        }

        internal int GroupId { get; private set; }

        internal IEnumerable<CaseTask> CaseTasks { get; private set; }

        internal IEnumerable<int> UserIds { get; private set; }

        internal bool TeamLeaderRequired { get; private set; }

        /// <summary>
        /// Reports the caller-supplied group for group-scoped checks.
        /// </summary>
        int IGroupOperation.GroupId => GroupId;
    }

    internal sealed class TeamLeaderReassignTasksToUserOperationHandler : HotOperationSolutionOperationHandler<TeamLeaderReassignTasksToUserOperationContext>
    {
        private static readonly TeamLeaderReassignTasksToUserOperationHandler instance = new TeamLeaderReassignTasksToUserOperationHandler();
        private readonly ReadOnlyCollection<IOperationPolicy> policies;

        private TeamLeaderReassignTasksToUserOperationHandler()
        {
            // The role policy is wrapped rather than listed directly, so the TeamLeaderRequired
            // flag decides whether it runs.
            List<IOperationPolicy> policies = new List<IOperationPolicy>() { 
                new ReassignTasksUserInRoleOperationPolicyWrapper(new UserInRoleOperationPolicy<TeamLeaderReassignTasksToUserOperationContext>("HotOpsGroupManager"))
            };
            this.policies = policies.AsReadOnly();
        }

        internal static TeamLeaderReassignTasksToUserOperationHandler Instance => instance;

        public override ReadOnlyCollection<IOperationPolicy> Policies => policies;

        protected override void Execute(TeamLeaderReassignTasksToUserOperationContext operationContext)
        {
            // Same runtime data provider lookup as the other reassignment handlers, through the
            // solution's service provider.
            var dataProvider = (operationContext.Provider.GetService(typeof(IHotOperationRuntimeInternal)) as IHotOperationRuntimeInternal).GetDataProvider();
            var failedActions = dataProvider.ReassignTasksToUsers(
                operationContext.Solution.Id, 
                operationContext.GroupId, 
                operationContext.CaseTasks, 
                operationContext.UserIds);

            // One result per requested case task, in input order, matched to failures by TaskId.
            operationContext.TasksActionResults = CreateTaskActionResults(
                operationContext.CaseTasks.Select(c => c.TaskId), 
                failedActions);
        }

        /// <summary>
        /// Decorator over another policy that lets contexts of this operation opt out of it.
        /// </summary>
        private class ReassignTasksUserInRoleOperationPolicyWrapper : IOperationPolicy
        {
            private IOperationPolicy innerPolicy;

            internal ReassignTasksUserInRoleOperationPolicyWrapper(IOperationPolicy innerPolicy)
            {
                this.innerPolicy = innerPolicy;
            }

            bool IOperationPolicy.CheckAccess(OperationContext operationContext, ref System.Exception exception)
            {
                var toOperationContext = operationContext as TeamLeaderReassignTasksToUserOperationContext;

                // When the flag is false, access is granted at once and exception is left
                // untouched; contexts of any other type never take this path.
                if (toOperationContext != null && !toOperationContext.TeamLeaderRequired)
                {
                    return true;
                }
                // Otherwise the decision, and any exception, come entirely from the inner policy.
                return innerPolicy.CheckAccess(operationContext, ref exception);
            }
        }
    }
}
