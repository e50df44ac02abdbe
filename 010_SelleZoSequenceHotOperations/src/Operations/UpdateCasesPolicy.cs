/*
 * Decides whether the current user may set variables on a batch of cases, trying three roles in
 * order. An operations manager of the context's group passes when the data provider's
 * CanUpdateCases agrees under "HotOpsOperationManager". The other two checks apply only when every
 * property key is "scmCaseImportance". A team leader of the group passes if the app setting
 * Portal.HotOperations.TeamLeader.EnableSetImportance parses as true and CanUpdateCases agrees
 * under "HotOpsGroupManager". A user reported as a member of the solution passes under the
 * matching TeamMember setting with an empty role name. Every other path returns false without
 * setting the exception.
 */
using System;
using System.Linq;
using SelleZo.Sequence.HotOperations.Properties;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal class UpdateCasesPolicy<T> : IOperationPolicy where T : OperationContext, IGroupOperation, IServiceProvider
    {
        internal UpdateCasesPolicy()
        {
        }

        /// <summary>
        /// Works only for UpdateCasesOperationContext; any other context type is denied at once.
        /// </summary>
        private bool CheckAccess(T operationContext, ref Exception exception)
        {
            var context = operationContext as UpdateCasesOperationContext;
            if (context == null) return false;

            AuthenticatedUser user = WorkflowEngineExtensions.GetCurrentUserWithCheck(operationContext.GetService(typeof(IWorkflowEngine)) as IWorkflowEngine);
            var runtime = operationContext.GetService(typeof(IHotOperationRuntimeInternal)) as IHotOperationRuntimeInternal;
            var provider = runtime.GetDataProvider();

            // Check Op Management
            var userIsOpsManager = runtime.ResourceGroupManager.IsUserOperationMananger(context.Solution.Id, operationContext.GroupId, user.UserId);

            // CanUpdateCases is queried only when the user is an ops manager, because &&
            // short-circuits.
            if (userIsOpsManager && provider.CanUpdateCases(context.Solution.Id, operationContext.GroupId, context.CaseIds, user.UserId, "HotOpsOperationManager"))
            {
                return true;
            }


            // EnableSetImportance
            if (!context.Properties.Keys.Any(k => k != "scmCaseImportance"))
            {
                // Check TeamLeader
                var userIsTeamLeader = runtime.ResourceGroupManager.IsUserTeamLeader(context.Solution.Id, operationContext.GroupId, user.UserId);

                // Reached only when no key differs from "scmCaseImportance", which also holds for
                // an empty dictionary. Keys {scmCaseImportance} qualify, while {scmCaseImportance,
                // x} go straight to the final false.
                if (userIsTeamLeader)
                {
                    var enableSetImportance = false;
                    // The setting defaults to "False" when absent. A value that does not parse as
                    // a boolean leaves this tier disabled.
                    if (Boolean.TryParse(ConfigUtil.GetAppVariablesValue("Portal.HotOperations.TeamLeader.EnableSetImportance", Boolean.FalseString), out enableSetImportance))
                    {
                        if (enableSetImportance && provider.CanUpdateCases(context.Solution.Id, operationContext.GroupId, context.CaseIds, user.UserId, "HotOpsGroupManager"))
                            return true;
                    }
                }

                // Check TeamMember
                var userIsTeamMember = runtime.ResourceGroupManager.IsUserMemberOf(context.Solution.Id, user.UserId);
                // Membership is checked against the solution rather than the group. This check
                // runs whenever the team leader tier did not return true.
                if (userIsTeamMember)
                {
                    var enableSetImportance = false;
                    if (Boolean.TryParse(ConfigUtil.GetAppVariablesValue("Portal.HotOperations.TeamMember.EnableSetImportance", Boolean.FalseString), out enableSetImportance))
                    {
                        // This tier passes an empty role name to CanUpdateCases.
                        if (enableSetImportance && provider.CanUpdateCases(context.Solution.Id, operationContext.GroupId, context.CaseIds, user.UserId, string.Empty))
                            return true;
                    }
                }
            }

            // On denial the ref exception is left untouched.
            return false;
        }

        bool IOperationPolicy.CheckAccess(OperationContext operationContext, ref Exception exception)
        {
            // The double cast through object lets a generic T be cast from OperationContext. It
            // throws InvalidCastException if the context is not a T.
            return CheckAccess((T)(object)operationContext, ref exception);
        }
    }
}
