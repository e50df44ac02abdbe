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

        /// <summary>
        /// The signed-in user is checked as the user acting (the delegate's principal while a
        /// delegate acts for someone else).
        /// </summary>
        public ResourceAuthorizationContext(object resource, AuthenticatedUser user)
            : this(resource, user == null ? null : new UserPrincipal(user.CurrentUserInfo))
        {
        }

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
