using System.Security.Principal;

namespace SelleZo.Sequence.Security.Tokens
{
    /// <summary>
    /// A user already identified by the host (Windows, claims ...).
    /// </summary>
    public class IdentityAuthenticationToken : AuthenticationToken
    {
        private readonly IIdentity identity;

        public IdentityAuthenticationToken(IIdentity identity)
        {
            this.identity = identity;
        }

        public IIdentity Identity
        {
            get { return identity; }
        }

        public override string AuthenticationType
        {
            get { return identity.AuthenticationType; }
        }

        public override string Name
        {
            get { return identity.Name; }
        }
    }
}
