using SelleZo.Sequence.Providers;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Decides a user's rights on a resource: first the rights stored for the roles assigned to the
    /// user (<see cref="GetPersistedAccessRights"/>), then rules of the policy itself
    /// (<see cref="GetEffectiveAccessRights"/>). An action is granted when its bit is allowed and not denied.
    /// </summary>
    public class DefaultResourceAuthorizationPolicy
    {
        internal void GetAccessRights(ResourceAuthorizationPolicyContext context, ref int allowMask, ref int denyMask)
        {
            GetPersistedAccessRights(context, ref allowMask, ref denyMask);
            GetEffectiveAccessRights(context, ref allowMask, ref denyMask);
        }

        internal string DeniedMessage
        {
            get { return GetDeniedMessage(); }
        }

        protected virtual void GetPersistedAccessRights(ResourceAuthorizationPolicyContext context, ref int allowMask, ref int denyMask)
        {
            IAccessControlDataProvider provider = context.Module.Context.DataProvider;
            if (provider == null || context.ResourceId == null)
                return;

            int allow, deny;
            provider.GetAccessRights(context.Module.Id, context.Component.Id, context.ResourceId, context.User.UserId, out allow, out deny);
            allowMask |= allow;
            denyMask |= deny;
        }

        protected virtual void GetEffectiveAccessRights(ResourceAuthorizationPolicyContext context, ref int allowMask, ref int denyMask)
        {
        }

        protected virtual string GetDeniedMessage()
        {
            return "You don't have sufficient permissions to execute this action.";
        }
    }
}
