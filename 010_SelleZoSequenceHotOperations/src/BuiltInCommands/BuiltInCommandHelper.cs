/*
 * Switches the ambient security context to a given user id by authenticating a user token through
 * the IAuthenticationService found in the supplied service provider, and returns the disposable
 * context for callers to scope with using.
 */
namespace SelleZo.Sequence.HotOperations.BuiltInCommands
{
    using System;

    using SelleZo.Sequence.HotOperations.Utility;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Security.Tokens;

    internal static class BuiltInCommandHelper
    {
        internal static IDisposable Impersonate(IServiceProvider ctx, int userId)
        {
            var authenticationToken = new UserAuthenticationToken(userId);
            var authenticationService = (IAuthenticationService)ctx.GetService(typeof(IAuthenticationService));
            var userIdentity = (AuthenticatedUser)authenticationService.Authenticate(authenticationToken);

            // A null identity raises the impersonation error instead of handing back a context.
            if (userIdentity == null)
            {
                throw ThrowUtil.CannotImpersonateToUserWithProvidedId(userId);
            }

            return SecurityManager.CreateContext(userIdentity);
        }
    }
}
