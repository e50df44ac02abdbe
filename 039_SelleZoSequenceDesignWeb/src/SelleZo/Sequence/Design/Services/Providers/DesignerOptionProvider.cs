/*
 * Provides designer option services per user and page, cached in a cache of capacity 30 keyed by
 * (userId, pageName). GetDesigner uses the current user. On a cache miss it loads stored options
 * from the data provider, or creates a default service from the designer type registered for the
 * page, then caches the result. UpdateDesigner passes the current user's options to the data
 * provider. The static constructor resolves the provider from WorkflowRuntime.Engine once, so the
 * engine must be available before first use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence;

namespace SelleZo.Sequence.Design.Services.Providers
{
    internal class DesignerOptionProvider
    {
        private static IDesignerOptionDataProvider designerOptionDataProvider;
        private static DesignerOptionCache deisgnerOptionCache;
        private static object designerLocker;

        static DesignerOptionProvider()
        {
            designerLocker = new object();
            // The cache holds 30 entries, and all users and pages share it.
            deisgnerOptionCache = new DesignerOptionCache(30);
            designerOptionDataProvider = WorkflowRuntime.Engine.GetDataProvider<IDesignerOptionDataProvider>();
        }

        internal static DesignerOptionServiceBase GetDesigner(string pageName)
        {
            SelleZo.Sequence.Security.AuthenticatedUser currentUser = WorkflowRuntime.Engine.GetCurrentUser();
            return GetDesignerFromCache(currentUser.UserId, pageName);
        }

        internal static void UpdateDesigner(DesignerOptionServiceBase designerOptionService)
        {
            int userId = WorkflowRuntime.Engine.GetCurrentUser().UserId;
            // Only the data provider is called here; the cached entry for this user and page is
            // left as it is.
            designerOptionDataProvider.UpdateDesignerOptionAsync(userId, designerOptionService);
        }

        private static DesignerOptionServiceBase GetDesignerFromCache(int userId, string pageName)
        {
            DesignerOptionServiceBase result;
            // Pair combines user id and page name, so each user has a separate entry per page.
            var key = new Pair<int, string>(userId, pageName);
            // The read happens outside the lock, and only a miss takes the lock. Two threads
            // missing at the same time each load in turn, and the later write to the cache wins.
            deisgnerOptionCache.TryGetValue(key, out result);
            if (result == null)
            {
                lock (designerLocker)
                {
                    result = designerOptionDataProvider.GetDesignerOption(userId, pageName);
                    if (result == null)
                    {
                        // With throwOnError set to true, a type name that cannot be resolved
                        // throws instead of giving null.
                        result = DesignerOptionServiceBase.CreateDesignerOptionService(Type.GetType(designerOptionDataProvider.GetDesignerType(pageName), true));
                    }
                }
                if (result != null)
                {
                    AddDesignerToCache(result, userId, pageName);
                }
            }
            return result;
        }

        private static void AddDesignerToCache(DesignerOptionServiceBase designer, int userId, string pageName)
        {
            lock (designerLocker)
            {
                var key = new Pair<int, string>(userId, pageName);
                // The indexer adds the entry or replaces an existing one for the same key.
                deisgnerOptionCache[key] = designer;
            }
        }

        private class DesignerOptionCache : LruCache<Pair<int, string>, DesignerOptionServiceBase>
        {
            internal DesignerOptionCache(int capacity)
                : base(capacity)
            {
            }

            internal DesignerOptionCache(int capacity, IEqualityComparer<Pair<int, string>> comparer)
                : base(capacity, comparer)
            {
            }
        }
    }
}
