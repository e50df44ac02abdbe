/*
 * Decides whether a user may perform an action on a resource by combining the access masks from
 * every policy of the action's component. All overloads end in CheckAccessCore. VerifyAccess
 * differs only in that it throws with the deciding policy's message instead of returning false.
 * Each manager works on one module and holds no other state.
 */
using System;
using System.Linq;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Checks actions of a module's components against its policies.
    /// </summary>
    public sealed class ResourceAuthorizationManager
    {
        private readonly AccessControlModule module;

        internal ResourceAuthorizationManager(AccessControlModule module)
        {
            this.module = module;
        }

        public bool CheckAccess(AuthorizedActionQualifiedName action, object resource, UserPrincipal user)
        {
            return CheckAccess(action, new ResourceAuthorizationContext(resource, user));
        }

        /// <summary>
        /// Checks the action for the user the session acts as.
        /// </summary>
        public bool CheckAccess(AuthorizedActionQualifiedName action, object resource, AuthenticatedUser user)
        {
            // The session's current user info becomes the principal that is checked.
            return CheckAccess(action, resource, new UserPrincipal(user.CurrentUserInfo));
        }

        public bool CheckAccess(AuthorizedActionQualifiedName action, ResourceAuthorizationContext context)
        {
            DefaultResourceAuthorizationPolicy deciding;
            return CheckAccessCore(action, context, out deciding);
        }

        /// <summary>
        /// Throws <see cref="UnauthorizedAccessException"/> with the policy's message when the action is not granted.
        /// </summary>
        public void VerifyAccess(AuthorizedActionQualifiedName action, ResourceAuthorizationContext context)
        {
            DefaultResourceAuthorizationPolicy deciding;
            if (!CheckAccessCore(action, context, out deciding))
                throw new UnauthorizedAccessException(deciding.DeniedMessage);
        }

        private bool CheckAccessCore(AuthorizedActionQualifiedName action, ResourceAuthorizationContext context, out DefaultResourceAuthorizationPolicy deciding)
        {
            // Null arguments and unknown components or actions throw, so a false result always
            // means the policies refused.
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            // The component is found by qualified name, taking the first match.
            AuthorizedComponent component = module.Components.FirstOrDefault(c => c.QualifiedName == action.ComponentQualifiedName);
            if (component == null)
                throw new ArgumentException(string.Format("The module '{0}' has no component '{1}'.", module.QualifiedName, action.ComponentQualifiedName), nameof(action));

            AuthorizedAction authorizedAction = component.FindAction(action.Name);
            if (authorizedAction == null)
                throw new ArgumentException(string.Format("The component '{0}' has no action '{1}'.", component.QualifiedName, action.Name), nameof(action));

            // The resource is resolved to its id once and shared with all policies through the
            // policy context.
            var policyContext = new ResourceAuthorizationPolicyContext(module, component, context, module.ResourceIdResolver.Resolve(context.Resource));
            int allowMask = 0, denyMask = 0;
            foreach (var policy in component.Policies)
            {
                // Every policy runs in list order and updates the same two masks, so later
                // policies see, and may change, earlier results.
                policy.GetAccessRights(policyContext, ref allowMask, ref denyMask);
            }
            // The first policy supplies the denied message; the list is never empty because the
            // builder adds a default policy.
            deciding = component.Policies[0];
            // Deny wins. With action value 4, allow 6 and deny 0, the action is granted; deny 4
            // refuses it, and so does allow 2.
            return (allowMask & authorizedAction.Value) != 0 && (denyMask & authorizedAction.Value) == 0;
        }
    }
}
