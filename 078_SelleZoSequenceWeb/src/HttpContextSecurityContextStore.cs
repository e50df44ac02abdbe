/*
 * Per-request security context store that, after the base class sets a context, copies a changed
 * thread principal onto HttpContext.Current.User so the ASP.NET user matches the thread.
 */
using System.Web;
using System.Security.Principal;

using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Web
{
    internal sealed class HttpContextSecurityContextStore : SecurityContextStore
    {
        internal HttpContextSecurityContextStore()
        {
        }

        internal override void SetCurrentSecurityContext(SecurityContext context)
        {
            var prev = System.Threading.Thread.CurrentPrincipal;

            base.SetCurrentSecurityContext(context);

            var current = System.Threading.Thread.CurrentPrincipal;
            // Compared by reference; when nothing changed, HttpContext.User is left alone.
            if (prev != current)
            {
                HttpContext.Current.User = current;
            }
        }
    }
}
