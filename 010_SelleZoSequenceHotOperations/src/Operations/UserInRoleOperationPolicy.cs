/*
 * Grants an operation when the current user holds a named organization role in the group the
 * context reports through IGroupOperation. The role title used in the denial message is looked up
 * once from the IObsService3 service and cached on the instance. On denial it returns false and
 * sets the ref exception to an OperationAccessException built from Rs.ExRoleCannotPerformAction
 * and that title. On success the exception is left unchanged.
 */
using System;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.HotOperations.Properties;
using SelleZo.Sequence.HotOperations.Runtime;
using SelleZo.Sequence.HotOperations.Utility;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal class UserInRoleOperationPolicy<T> : IOperationPolicy where T : OperationContext, IGroupOperation, IServiceProvider
    {
        private string roleName;
        /// <summary>
        /// Cached role title, null until the first access check.
        /// </summary>
        private string roleAlias;

        internal UserInRoleOperationPolicy(string roleName)
        {
            // Rejects a null or empty role name at construction.
            Guard.ArgumentNotNullOrEmpty("roleName", roleName);
            this.roleName = roleName;
        }

        private bool CheckAccess(T operationContext, ref Exception exception)
        {
            // Resolved before the role check so the title is ready for the denial message. Because
            // OpsManagerReAllocateCasesOperationHandler holds one policy instance for its whole
            // life, the lookup normally happens once.
            EnsureRoleAlias(operationContext);

            AuthenticatedUser user = WorkflowEngineExtensions.GetCurrentUserWithCheck(operationContext.GetService(typeof(IWorkflowEngine)) as IWorkflowEngine);

            // The role is checked by its name, not its title, within the group from
            // IGroupOperation.GroupId.
            if (!(operationContext.GetService(typeof(IHotOperationRuntimeInternal)) as IHotOperationRuntimeInternal).ResourceGroupManager.IsUserInRole(operationContext.GroupId, roleName, user.UserId))
            {
                string message = string.Format(Rs.ExRoleCannotPerformAction, roleAlias);
                exception = new OperationAccessException(message);
                return false;
            }

            return true;
        }

        private void EnsureRoleAlias(IServiceProvider provider)
        {
            // Only the first call queries the service; later calls reuse the cached title.
            if (roleAlias == null)
            {
                OrganizationRole role = (provider.GetService(typeof(IObsService3)) as IObsService3).GetOrganizationRoleByName(this.roleName);
                roleAlias = role.RoleTitle;
            }
        }

        bool IOperationPolicy.CheckAccess(OperationContext operationContext, ref Exception exception)
        {
            return CheckAccess((T)(object)operationContext, ref exception);
        }
    }
}
