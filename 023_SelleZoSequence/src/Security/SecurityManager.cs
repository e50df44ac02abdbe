using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Gives the signed-in user of the current thread and runs code as another user: as an
    /// application user (security contexts) or as a Windows account (impersonation).
    /// </summary>
    public static class SecurityManager
    {
        public static AuthenticatedUser CurrentAuthenticatedUser
        {
            get
            {
                var context = SecurityContext.Current;
                return context != null ? context.User : null;
            }
        }

        /// <summary>
        /// The principal of the current security context, else the thread's own.
        /// </summary>
        public static IPrincipal CurrentUser
        {
            get
            {
                var context = SecurityContext.Current;
                return context != null ? context.Principal : SecurityContextStore.Current.OriginalUser;
            }
        }

        /// <summary>
        /// Acts as <paramref name="user"/> for permission checks until the result is disposed;
        /// the thread's principal is left as it is.
        /// </summary>
        public static SecurityContext CreateContext(IPrincipal user)
        {
            return new SecurityContext(user, false, false);
        }

        /// <summary>
        /// Acts as <paramref name="user"/> until the result is disposed, and makes the user the
        /// thread's principal meanwhile.
        /// </summary>
        public static SecurityContext Impersonate(AuthenticatedUser user)
        {
            return Impersonate(user, false);
        }

        /// <summary>
        /// As <see cref="Impersonate(AuthenticatedUser)"/>; with <paramref name="unrestricted"/>
        /// no permission checks are made meanwhile.
        /// </summary>
        public static SecurityContext Impersonate(AuthenticatedUser user, bool unrestricted)
        {
            return new SecurityContext(user, unrestricted, true);
        }

        /// <summary>
        /// Keeps the current user but makes no permission checks until the result is disposed.
        /// </summary>
        public static SecurityContext Unrestricted()
        {
            return new SecurityContext(CurrentUser, true, false);
        }

        /// <summary>
        /// Drops the security contexts of the current store (sign-out).
        /// </summary>
        public static void UndoImpersonation()
        {
            SecurityContextStore.Current.UndoImpersonation();
        }

        /// <summary>
        /// Runs as the Windows account <paramref name="userToken"/> (a logon token) until the
        /// result is disposed.
        /// </summary>
        public static IDisposable Impersonate(SafeHandle userToken)
        {
            return WindowsIdentity.Impersonate(userToken.DangerousGetHandle());
        }

        /// <summary>
        /// Runs as the process account (no Windows impersonation) until the result is disposed.
        /// Threads impersonate only on Windows; elsewhere nothing changes.
        /// </summary>
        public static IDisposable RevertToSelf()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return new NoImpersonation();
            return WindowsIdentity.Impersonate(IntPtr.Zero);
        }

        /// <summary>
        /// Runs as the Windows account the thread had before any security context (the caller
        /// of the request) until the result is disposed; when that user is not a Windows account,
        /// nothing changes.
        /// </summary>
        public static IDisposable RevertToOriginal()
        {
            var originalUser = SecurityContextStore.Current.OriginalUser;
            var identity = originalUser != null ? originalUser.Identity as WindowsIdentity : null;
            if (identity == null)
                return new NoImpersonation();
            return identity.Impersonate();
        }

        private sealed class NoImpersonation : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
