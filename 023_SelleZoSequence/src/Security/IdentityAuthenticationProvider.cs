using System.Security.Principal;
using System.Threading;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.Tokens;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Signs in the user the host has already identified: the identity of the thread's principal,
    /// when it is a <typeparamref name="TIdentity"/>, becomes a token that the authentication data
    /// provider resolves to a user.
    /// </summary>
    public abstract class IdentityAuthenticationProvider<TIdentity> : AuthenticationProvider where TIdentity : class, IIdentity
    {
        public override bool CanCreateToken()
        {
            var principal = Thread.CurrentPrincipal;
            return principal != null && principal.Identity is TIdentity;
        }

        public override AuthenticationToken CreateToken()
        {
            return CreateToken((TIdentity)Thread.CurrentPrincipal.Identity);
        }

        protected abstract AuthenticationToken CreateToken(TIdentity identity);

        public override bool CanAuthenticate(AuthenticationToken token)
        {
            return token is IdentityAuthenticationToken;
        }

        public override IUserInfo Authenticate(AuthenticationToken token)
        {
            var provider = WorkflowRuntime.Engine.GetDataProvider<IAuthenticationDataProvider>();
            return provider.Authenticate((IdentityAuthenticationToken)token);
        }
    }
}
