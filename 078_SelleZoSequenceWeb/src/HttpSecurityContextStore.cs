/*
 * Routes security-context operations to a store kept for each HTTP request. A single process-wide
 * instance is registered as the default store by EnsureInitialized. Each of its overrides finds
 * the current request's store in HttpContext.Items, keyed by this type, and delegates to it. The
 * configured mode decides which store is created: the shared thread store in thread mode,
 * otherwise an HttpContextSecurityContextStore that also updates HttpContext.User. Outside a
 * request the thread store is always used.
 */
using System.Threading;
using System.Web;
using System.Security.Principal;

using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web
{
    public sealed class HttpSecurityContextStore : SecurityContextStore
    {
        /// <summary>
        /// Process-wide singleton that EnsureInitialized hands to SetDefaultSecurityContextStore.
        /// </summary>
        private static HttpSecurityContextStore instance;

        private HttpSecurityContextStore()
        {
        }

        internal override SecurityContext SecurityContext
        {
            get { return GetOrCreateStore(true).SecurityContext; }
        }

        internal override IPrincipal OriginalUser
        {
            get { return GetOrCreateStore(true).OriginalUser; }
        }

        /// <summary>
        /// Several threads may pass the null check at once; CompareExchange keeps only the first
        /// instance created, and each such thread then registers that surviving instance.
        /// </summary>
        public static void EnsureInitialized()
        {
            if (instance == null)
            {
                Interlocked.CompareExchange(ref instance, new HttpSecurityContextStore(), null);

                SetDefaultSecurityContextStore(instance);
            }
        }

        internal static void ImpersonateInternal(HttpContext context, AuthenticatedUser user)
        {
            SecurityManager.Impersonate(user);
        }

        internal static void CreateContextInternal(HttpContext context, AuthenticatedUser user)
        {
            SecurityManager.CreateContext(user);
        }

        internal static void UndoImpersonationInternal()
        {
            SecurityManager.UndoImpersonation();
        }

        internal override void SetCurrentSecurityContext(SecurityContext context)
        {
            GetOrCreateStore(true).SetCurrentSecurityContext(context);
        }

        internal override void UndoImpersonation()
        {
            // Passes false so undoing impersonation never creates a store for a request that has
            // none yet; in that case nothing happens.
            var store = GetOrCreateStore(false);
            if (store != null)
            {
                store.UndoImpersonation();
            }
        }

        private SecurityContextStore GetOrCreateStore(bool create)
        {
            return GetOrCreateStore(HttpContext.Current, create);
        }

        private SecurityContextStore GetOrCreateStore(HttpContext httpContext, bool create)
        {
            SecurityContextStore store = null;

            if (httpContext != null)
            {
                store = httpContext.Items[typeof(HttpSecurityContextStore)] as SecurityContextStore;

                if (store == null && create)
                {
                    // The lookup is repeated under the Items lock so two threads touching the same
                    // request agree on a single store.
                    lock (httpContext.Items.SyncRoot)
                    {
                        store = httpContext.Items[typeof(HttpSecurityContextStore)] as SecurityContextStore;

                        if (store == null)
                        {
                            if (ConfigUtil.GetAuthentication().SecurityContextStoreMode == SecurityContextStoreMode.ThreadMode)
                            {
                                store = ThreadStore;
                            }
                            else
                            {
                                store = new HttpContextSecurityContextStore();
                            }
                            // Storing under the type as key means every later lookup in this
                            // request returns this same store.
                            httpContext.Items[typeof(HttpSecurityContextStore)] = store;
                        }
                    }
                }
            }
            else
            {
                // Without an HTTP context, such as on a background thread, the base thread store
                // is returned whatever create says.
                store = ThreadStore;
            }

            return store;
        }
    }
}
