using System;
using System.Security.Principal;
using System.Threading;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Keeps the current <see cref="Security.SecurityContext"/> and the principal the thread had
    /// before the first one (<see cref="OriginalUser"/>). By default each thread has its own store;
    /// a host (the web module) may put its own in place with <see cref="SetDefaultSecurityContextStore"/>.
    /// </summary>
    public class SecurityContextStore
    {
        [ThreadStatic]
        private static SecurityContextStore threadStore;

        private static SecurityContextStore defaultStore;

        private SecurityContext securityContext;
        private IPrincipal originalUser;

        protected SecurityContextStore()
        {
        }

        internal static SecurityContextStore Current
        {
            get { return defaultStore ?? ThreadStore; }
        }

        internal static SecurityContextStore ThreadStore
        {
            get { return threadStore ?? (threadStore = new SecurityContextStore()); }
        }

        internal virtual SecurityContext SecurityContext
        {
            get { return securityContext; }
        }

        /// <summary>
        /// The thread's principal before any security context was set.
        /// </summary>
        internal virtual IPrincipal OriginalUser
        {
            get { return securityContext != null ? originalUser : Thread.CurrentPrincipal; }
        }

        protected static void SetDefaultSecurityContextStore(SecurityContextStore store)
        {
            defaultStore = store;
        }

        /// <summary>
        /// Makes <paramref name="context"/> current. The thread's principal follows the nearest
        /// impersonating context, and goes back to <see cref="OriginalUser"/> when there is none.
        /// </summary>
        internal virtual void SetCurrentSecurityContext(SecurityContext context)
        {
            var before = securityContext != null ? securityContext.ImpersonatedUser : null;
            var after = context != null ? context.ImpersonatedUser : null;

            if (securityContext == null)
                originalUser = Thread.CurrentPrincipal;

            securityContext = context;

            if (before != after)
                Thread.CurrentPrincipal = after ?? originalUser;

            if (context == null)
                originalUser = null;
        }

        /// <summary>
        /// Drops every security context of this store.
        /// </summary>
        internal virtual void UndoImpersonation()
        {
            SetCurrentSecurityContext(null);
        }
    }
}
