using System.Collections;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// What a policy decides on: the resource, its id, the component, the user, and state the
    /// caller attached to the check.
    /// </summary>
    public sealed class ResourceAuthorizationPolicyContext
    {
        internal ResourceAuthorizationPolicyContext(AccessControlModule module, AuthorizedComponent component, ResourceAuthorizationContext context, ResourceId resourceId)
        {
            Module = module;
            Component = component;
            Resource = context.Resource;
            User = context.User;
            State = context.State;
            ResourceId = resourceId;
        }

        public AccessControlModule Module { get; private set; }

        public AuthorizedComponent Component { get; private set; }

        public object Resource { get; private set; }

        public ResourceId ResourceId { get; private set; }

        public UserPrincipal User { get; private set; }

        public IDictionary State { get; private set; }
    }
}
