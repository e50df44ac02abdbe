using System;
using System.Security.Principal;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// The user the current thread acts as, and whether permission checks are skipped
    /// (<see cref="Unrestricted"/>). Contexts nest: disposing one restores the one before it.
    /// An impersonating context also makes its user the thread's principal meanwhile.
    /// </summary>
    public sealed class SecurityContext : IDisposable
    {
        private readonly SecurityContextStore store;
        private readonly SecurityContext previous;
        private readonly bool impersonating;
        private bool disposed;

        internal SecurityContext(IPrincipal principal, bool unrestricted, bool impersonating)
        {
            Principal = principal;
            Unrestricted = unrestricted;
            this.impersonating = impersonating;
            store = SecurityContextStore.Current;
            previous = store.SecurityContext;
            store.SetCurrentSecurityContext(this);
        }

        public static SecurityContext Current
        {
            get { return SecurityContextStore.Current.SecurityContext; }
        }

        public IPrincipal Principal { get; private set; }

        public AuthenticatedUser User
        {
            get { return Principal as AuthenticatedUser; }
        }

        public bool Unrestricted { get; private set; }

        /// <summary>
        /// The principal of the nearest impersonating context, this one included.
        /// </summary>
        internal IPrincipal ImpersonatedUser
        {
            get
            {
                for (var context = this; context != null; context = context.previous)
                {
                    if (context.impersonating)
                        return context.Principal;
                }
                return null;
            }
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            if (store.SecurityContext == this)
                store.SetCurrentSecurityContext(previous);
        }
    }
}
