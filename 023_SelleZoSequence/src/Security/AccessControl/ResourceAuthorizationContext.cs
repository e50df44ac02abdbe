using System.Collections;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// A resource and the user whose access to it is checked; <see cref="State"/> carries data for
    /// the policies, keyed by type (a missing key reads as null).
    /// </summary>
    public sealed class ResourceAuthorizationContext
    {
        private readonly Hashtable state = new Hashtable();

        public ResourceAuthorizationContext(object resource, UserPrincipal user)
        {
            Resource = resource;
            User = user;
        }

        public object Resource { get; private set; }

        public UserPrincipal User { get; private set; }

        public IDictionary State
        {
            get { return state; }
        }
    }
}
