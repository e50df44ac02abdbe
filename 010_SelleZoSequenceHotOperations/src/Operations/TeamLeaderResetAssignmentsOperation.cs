/*
 * Defines the team-leader action that clears the current assignments of a group's case tasks. The
 * context holds the group id and the case tasks. Its singleton handler is gated by a
 * HotOpsGroupManager role policy. It asks the runtime's data provider to reset the tasks for the
 * solution and turns the returned failures into one TaskActionResult per task.
 */
using System.Linq;
using SelleZo.Sequence.HotOperations.Localization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.HotOperations.IntegrationEvents;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal class TeamLeaderResetAssignmentsOperationContext : HotOperationSolutionOperationContext, IGroupOperation
    {
        /// <summary>
        /// Private constructor that binds the shared handler; the public constructor chains through
        /// it before setting its own values.
        /// </summary>
        private TeamLeaderResetAssignmentsOperationContext(HotOperationSolution solution) : base(TeamLeaderResetAssignmentsOperationHandler.Instance, solution)
        {
        }

        internal TeamLeaderResetAssignmentsOperationContext(HotOperationSolution solution, int groupId, IEnumerable<CaseTask> caseTasks) : this(solution)
        {
            GroupId = groupId;
            CaseTasks = caseTasks;
        }

        /// <summary>
        /// Get-only auto properties, fixed once the constructor finishes.
        /// </summary>
        internal int GroupId { get; }

        internal IEnumerable<CaseTask> CaseTasks { get; }
        /// <summary>
        /// Reports the caller's group, as the other team-leader operations do.
        /// </summary>
        int IGroupOperation.GroupId => GroupId;
    }

    internal sealed class TeamLeaderResetAssignmentsOperationHandler : HotOperationSolutionOperationHandler<TeamLeaderResetAssignmentsOperationContext>
    {
        private static readonly TeamLeaderResetAssignmentsOperationHandler instance = new TeamLeaderResetAssignmentsOperationHandler();
        private readonly ReadOnlyCollection<IOperationPolicy> policies;

        private TeamLeaderResetAssignmentsOperationHandler()
        {
            List<IOperationPolicy> policies = new List<IOperationPolicy>();
            policies.Add(new UserInRoleOperationPolicy<TeamLeaderResetAssignmentsOperationContext>("HotOpsGroupManager"));
            this.policies = policies.AsReadOnly();
        }

        internal static TeamLeaderResetAssignmentsOperationHandler Instance => instance;

        public override ReadOnlyCollection<IOperationPolicy> Policies => policies;

        protected override void Execute(TeamLeaderResetAssignmentsOperationContext operationContext)
        {
            var dataProvider = (operationContext.Provider.GetService(typeof(IHotOperationRuntimeInternal)) as IHotOperationRuntimeInternal).GetDataProvider();
            // Only the solution id, the group and the case tasks are sent; a reset names no target
            // role or user.
            var failedActions = dataProvider.ResetTasksAssignments(
                operationContext.Solution.Id, 
                operationContext.GroupId,
                operationContext.CaseTasks);

            // CaseTasks is enumerated again here, so a lazily built sequence is read twice.
            operationContext.TasksActionResults = CreateTaskActionResults(
                operationContext.CaseTasks.Select(ct => ct.TaskId), 
                failedActions);
        }
    }
}
