/*
 * Builds the per-request view of one user's Hot Operations work: the solutions they see, the
 * groups under the selected solution's root group for the operation-manager and team-leader roles,
 * and whether they hold each role. Each value is resolved lazily from the query string, the
 * engine's view services or the Hot Operations runtime. Each value is then copied into a per-user
 * item in the ASP.NET cache, keyed by user id. A getter resolves again when its field differs from
 * the cached copy, so a value stored by another context of the same user makes this one re-read.
 * Resolve drops the cached item before building a fresh context, and pages set RoleName and
 * IncludeRootGroup afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.HotOperations.Web
{
    /// <summary>
    /// Handle details of the Hot Operations solution, including:
    /// - List of all the available solutions related to the current user.
    /// - List of all the operation manager/team leader groups (related to each solution) related to the current user.
    /// - Hot Operation Role management.
    /// </summary>
    public sealed class HotOperationSolutionContext
    {
        /// <summary>
        /// Fetched once per instance. The double-checked lock on the shared cacheItemLockObject
        /// makes concurrent requests of one user end up with the same item instead of each storing
        /// its own.
        /// </summary>
        private HotOperationSolutionStateCacheItem CacheItem
        {
            get
            {
                if (cacheItem == null)
                {
                    string cacheKey = "HotOperationSolutionState_" + user.UserId;
                    cacheItem = context.Cache[cacheKey] as HotOperationSolutionStateCacheItem;
                    if(cacheItem == null)
                    {
                        lock(cacheItemLockObject)
                        {
                            cacheItem = context.Cache["HotOperationSolutionState_" + user.UserId] as HotOperationSolutionStateCacheItem;
                            if(cacheItem == null)
                            {
                                // Stored through the indexer, so it has no explicit expiry and
                                // stays until Resolve removes it or the cache evicts it.
                                cacheItem = new HotOperationSolutionStateCacheItem();
                                context.Cache[cacheKey] = cacheItem;
                            }
                        }
                    }
                }
                return cacheItem;
            }
        }

        /// <summary>
        /// Static, so it serializes item creation and Resolve's removal across all users.
        /// </summary>
        private static object cacheItemLockObject = new object();
        /// <summary>
        /// Also static: every write into any user's cache item goes through this one lock.
        /// </summary>
        private static object lockObject = new object();
        /// <summary>
        /// Guid.Empty or 0 in these id fields means not yet resolved, and the getters then read the
        /// query string.
        /// </summary>
        private Guid solutionId;
        private int opsManagerGroupId;
        private int teamLeaderGroupId;
        private SolutionData[] solutions;  
        private IDictionary<int, string> solutionOpsManagerGroups;
        private IDictionary<int, string> solutionTeamLeaderGroups;
        private IWorkflowEngine engine;
        private HttpContext context;
        private AuthenticatedUser user;
        private HotOperationSolution solution;
        /// <summary>
        /// Role flags are cached only in this instance, never in the cache item, so each new
        /// context asks the runtime again.
        /// </summary>
        private bool? isOpsManager;
        private bool? isTeamLeader;
        private bool? isTeamMember;
        private HotOperationSolutionStateCacheItem cacheItem;

        /// <summary>
        /// Used by Resolve; chains to the main constructor with Guid.Empty.
        /// </summary>
        internal HotOperationSolutionContext(IWorkflowEngine engine, HttpContext context)            
            : this(engine, context, Guid.Empty)
        { }

        /// <summary>
        /// solutionId may be Guid.Empty, as Resolve passes it; the SolutionId getter then resolves
        /// it.
        /// </summary>
        internal HotOperationSolutionContext(IWorkflowEngine engine, HttpContext context, Guid solutionId)
        {
            this.solutionId = solutionId;
            this.engine = engine;
            this.context = context;
            // Fetched once here: user.UserId keys the cache item and user.OriginalUserId is passed
            // to the role checks and view queries.
            this.user = engine.GetCurrentUserWithCheck();
            // Writing solutionId into the cache item makes field and cache match. The SolutionId
            // getter therefore keeps a non-empty id given here until another context of the same
            // user stores a different one.
            lock (lockObject)
            {
                // save these for later for consistency
                this.CacheItem.SolutionId = solutionId;
                this.CacheItem.GroupId = this.opsManagerGroupId;
            }
        }

        public HotOperationSolution Solution
        {
            get
            {
                if (solution == null)
                {
                    // Loaded once per instance through the definition service; reading SolutionId
                    // here may first resolve it.
                    solution = (HotOperationSolution)engine.GetService<IWorkflowDefinitionService>()
                        .GetSolution(SolutionId);
                }
                return solution;
            }
        }

        public Guid SolutionId
        {
            get
            {
                // A null cached id counts as Guid.Empty. Example: field G and cache G returns G as
                // is; field G and cache H reads the query string again.
                if (solutionId == Guid.Empty || solutionId != (CacheItem.SolutionId ?? Guid.Empty)) 
                {
                    var solutionIdText = HttpContext.Current.Request.QueryString["solutionId"];
                    // Fallback order: a parseable non-empty ?solutionId, else the first of
                    // Solutions, else Guid.Empty when the user has no solutions.
                    if (!GuidUtil.TryParse(solutionIdText, out solutionId) || solutionId == Guid.Empty)
                    {
                        // select the first solution for the user as the starting solution.
                        var defaultSolution = Solutions.FirstOrDefault();
                        solutionId = defaultSolution != null ? defaultSolution.SolutionId : Guid.Empty;
                    }

                    lock (lockObject)
                    {
                        // save these for later for consistency
                        this.CacheItem.SolutionId = solutionId;
                    }
                }
                return solutionId;
            }
        }

        public int OpsManagerGroupId
        {
            get
            {
                // The cache item's GroupId slot is shared with TeamLeaderGroupId, so resolving one
                // overwrites what the other is compared against. Example: this field holds 5 and
                // TeamLeaderGroupId then stores 7, so the next read here sees 5 ≠ 7 and parses
                // ?groupId again.
                if ((opsManagerGroupId == 0) || (opsManagerGroupId != CacheItem.GroupId.GetValueOrDefault()))
                {
                    // try to get from QueryString
                    string groupIdText = HttpContext.Current.Request.QueryString["groupId"];
                    // Both group ids parse the same ?groupId parameter; a missing or non-numeric
                    // value leaves the field 0 after TryParse.
                    if (!int.TryParse(groupIdText, out opsManagerGroupId) || opsManagerGroupId == 0)
                    {
                        var defaultGroup = SolutionOpsManagerGroups.FirstOrDefault();
                        if (!defaultGroup.Equals(default(KeyValuePair<string, int>)))
                        {
                            // assign default as first in list.
                            opsManagerGroupId = defaultGroup.Key;
                        }
                    }

                    lock (lockObject)
                    {
                        this.CacheItem.GroupId = opsManagerGroupId;
                    }
                }
                return opsManagerGroupId;
            }
        }

        public int TeamLeaderGroupId
        {
            get
            {
                // Same rules as OpsManagerGroupId, with the team-leader group list and the same
                // shared GroupId slot.
                if ((teamLeaderGroupId == 0) || (teamLeaderGroupId != CacheItem.GroupId.GetValueOrDefault()))
                {
                    // try to get from QueryString
                    string groupIdText = HttpContext.Current.Request.QueryString["groupId"];
                    if (!int.TryParse(groupIdText, out teamLeaderGroupId) || teamLeaderGroupId == 0)
                    {
                        var defaultGroup = SolutionTeamLeaderGroups.FirstOrDefault();
                        if (!defaultGroup.Equals(default(KeyValuePair<string, int>)))
                        {
                            // assign default as first in list.
                            teamLeaderGroupId = defaultGroup.Key;
                        }
                    }

                    lock (lockObject)
                    {
                        this.CacheItem.GroupId = teamLeaderGroupId;
                    }
                }
                return teamLeaderGroupId;
            }
        }

        public SolutionData[] Solutions
        {
            get
            {
                // Compared by reference: the array is rebuilt whenever the cache item holds
                // another instance, for example one stored by another context of the same user.
                if (solutions == null || (solutions != null && CacheItem.Solutions != solutions))
                {
                    // Store ids when empty in cache.
                    var user = engine.GetCurrentUserWithCheck();
                    var objectDataRecords = ResolveSolutions(engine, user);
                    // Each record must carry SolutionId, SolutionName and SolutionDescription; a
                    // null description becomes an empty string.
                    solutions = objectDataRecords
                        .Select(r => new SolutionData
                            {
                                SolutionId = (Guid)r["SolutionId"],
                                SolutionName = (string)r["SolutionName"],
                                SolutionDescription = (string)r["SolutionDescription"] ?? String.Empty })
                        .ToArray();

                    lock (lockObject)
                    {
                        this.CacheItem.Solutions = solutions;
                    }
                }

                return solutions;
            }
        }
        
        public IDictionary<int, string> SolutionOpsManagerGroups
        {
            get 
            {
                // Also compared by reference, so a different dictionary in the cache triggers a
                // new query.
                if (solutionOpsManagerGroups == null || (solutionOpsManagerGroups != null && CacheItem.SolutionOpsManagerGroups != solutionOpsManagerGroups))
                    // Store groups when empty in cache.
                {
                    // SolutionGroups switches on this same role string to return this list.
                    solutionOpsManagerGroups = ResolveSolutionGroups("HotOpsOperationManager");

                    lock (lockObject)
                    {
                        this.CacheItem.SolutionOpsManagerGroups = solutionOpsManagerGroups;
                    }
                }
                return solutionOpsManagerGroups;
            }
        }

        public IDictionary<int, string> SolutionTeamLeaderGroups
        {
            get
            {
                if (solutionTeamLeaderGroups == null || (solutionTeamLeaderGroups != null && CacheItem.SolutionTeamLeaderGroups != solutionTeamLeaderGroups))
                    // Store groups when empty in cache.
                {
                    // The same role string is queried by ResolveIsTeamLeader and mapped to this
                    // list by SolutionGroups.
                    solutionTeamLeaderGroups = ResolveSolutionGroups("HotOpsGroupManager");

                    lock (lockObject)
                    {
                        this.CacheItem.SolutionTeamLeaderGroups = solutionTeamLeaderGroups;
                    }
                }
                return solutionTeamLeaderGroups;
            }
        }


        /// <summary>
        /// Filters by the selected solution's root resource group, so SolutionId must name a
        /// solution the definition service can load.
        /// </summary>
        private IDictionary<int, string> ResolveSolutionGroups(string roleName)
        {
            var user = engine.GetCurrentUserWithCheck();
            int rootId = Solution.RootResourceGroup.Id;

            var records = ResolveSolutionGroups(engine, user, rootId, roleName);

            // ToDictionary throws on a repeated GroupId, so each group must appear once per role.
            return records.ToDictionary(r => (int)r["GroupId"], r => (string)r["GroupName"]);
        }

        public bool IsOpsManager
        {
            get
            {
                if (!isOpsManager.HasValue)
                {
                    // Reading OpsManagerGroupId here can re-resolve it and rewrite the shared
                    // GroupId in the cache item.
                    isOpsManager = ResolveIsOpsManager(engine, SolutionId, OpsManagerGroupId, user.OriginalUserId);
                }
                return isOpsManager.Value;
            }
        }

        public bool IsTeamLeader
        {
            get
            {
                if (!isTeamLeader.HasValue)
                {
                    // Reads the SolutionId property, so an id not yet resolved is resolved first.
                    isTeamLeader = ResolveIsTeamLeader(engine, SolutionId, user.OriginalUserId);
                }
                return isTeamLeader.Value;
            }
        }

        public bool IsTeamMember
        {
            get 
            { 
                if(!isTeamMember.HasValue)
                {                    
                    // Membership is checked per solution only, with no group.
                    isTeamMember = ResolveIsTeamMember(engine, SolutionId, user.OriginalUserId);
                }
                return isTeamMember.Value;
            }
        }

        /// <summary>
        /// Set by the page right after construction; it picks which group list and id
        /// SolutionGroups and GroupId return.
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        /// Copied from the page's IncludeRootGroup when the page builds the context.
        /// </summary>
        public bool IncludeRootGroup { get; set; }

        public IDictionary<int, string> SolutionGroups
        {
            get 
            {
                // Any other RoleName, including null, yields an empty dictionary here and a
                // GroupId of 0, as on team-member pages.
                switch(RoleName)
                {
                    case "HotOpsOperationManager":
                        return SolutionOpsManagerGroups;
                    case "HotOpsGroupManager":
                        return SolutionTeamLeaderGroups;
                    default:
                        return new Dictionary<int, string>();
                }
            }
        }

        public int GroupId
        {
            get 
            {
                switch (RoleName)
                {
                    case "HotOpsOperationManager":
                        return OpsManagerGroupId;
                    case "HotOpsGroupManager":
                        return TeamLeaderGroupId;
                    default:
                        return 0;
                }
            }
        }

        private static bool ResolveIsOpsManager(IWorkflowEngine engine, Guid solutionId, int groupId, int userId)
        {
            var opsManager = engine.GetService<IHotOperationRuntime>().ResourceGroupManager
                .IsUserOperationMananger(solutionId, groupId, userId);
            return opsManager;
        }

        /// <summary>
        /// True when the runtime returns at least one resource for the user under the
        /// "HotOpsGroupManager" role in the solution; only the first element is inspected.
        /// </summary>
        private static bool ResolveIsTeamLeader(IWorkflowEngine engine, Guid solutionId, int userId)
        {
            var resources = engine.GetService<IHotOperationRuntime>().ResourceGroupManager
                 .GetResourcesInfoByRole(solutionId, "HotOpsGroupManager", userId);
            var teamLeader = resources.FirstOrDefault();
            return teamLeader != null;
        }

        private static bool ResolveIsTeamMember(IWorkflowEngine engine, Guid solutionId, int userId)
        {
            var teamMember = engine.GetService<IHotOperationRuntime>().ResourceGroupManager
                .IsUserMemberOf(solutionId, userId);
            return teamMember;
        }

        /// <summary>
        /// The view is filtered by OriginalUserId, the same id the role checks use.
        /// </summary>
        private static ObjectDataRecord[] ResolveSolutions(IWorkflowEngine engine, AuthenticatedUser user)
        {
            var service = engine.GetService<IHotOperationSolutionsViewService>();
            var viewSettings = service.CreateViewSettings() as HotOperationSolutionsViewSettings;
            viewSettings.HotOperationUserId = user.OriginalUserId;

            using (var reader = service.GetUsersSolutionsView(viewSettings))
            {
                // ToArray runs inside the using block because Cast is lazy; the records must be
                // read before the reader is disposed.
                return reader.Cast<ObjectDataRecord>().ToArray();
            }
        }
        
        /// <summary>
        /// groupId receives the root resource group id from the instance overload; the view is
        /// filtered by user, that id and the role name.
        /// </summary>
        private static ObjectDataRecord[] ResolveSolutionGroups(IWorkflowEngine engine, AuthenticatedUser user, int groupId, string roleName)
        {
            var service = engine.GetService<IHotOperationSolutionGroupsViewService>();
            var viewSettings = service.CreateViewSettings() as HotOperationSolutionGroupsViewSettings;
            viewSettings.HotOperationUserId = user.OriginalUserId;
            viewSettings.GroupId = groupId;
            viewSettings.RoleName = roleName;
            using (var reader = service.GetUserSolutionGroupsWithRoleView(viewSettings))
            {
                return reader.Cast<ObjectDataRecord>().ToArray();
            }
        }

        /// <summary>
        /// Per-user state shared by every context of the same user through the ASP.NET cache; the
        /// writes shown here are all made under lockObject.
        /// </summary>
        class HotOperationSolutionStateCacheItem
        {
            internal bool? HasMoreThanOneSolution { get; set; }
            internal Guid? SolutionId { get; set; }
            internal int? GroupId { get; set; }
            internal IEnumerable<SolutionData> Solutions { get; set; }
            internal IDictionary<int, string> SolutionOpsManagerGroups { get; set; }
            internal IDictionary<int, string> SolutionTeamLeaderGroups { get; set; }            
        }

        /// <summary>
        /// Removing the cached item under cacheItemLockObject makes the new context start from an
        /// empty item, dropping solution and group choices of earlier requests. The context is
        /// built with Guid.Empty, so its SolutionId comes from ?solutionId or the first solution.
        /// </summary>
        internal static HotOperationSolutionContext Resolve(IWorkflowEngine engine, HttpContext context)
        {
            lock (cacheItemLockObject)
            {
                var user = engine.GetCurrentUserWithCheck();
                string cacheKey = "HotOperationSolutionState_" + user.UserId;
                context.Cache.Remove(cacheKey);
            }

            var currentUser = engine.GetCurrentUserWithCheck();
            return new HotOperationSolutionContext(engine, context);
        }

        /// <summary>
        /// One row of the user's solutions view; the internal constructor means only this assembly
        /// creates instances.
        /// </summary>
        public class SolutionData
        {
            public Guid    SolutionId          { get; set; }
            public string  SolutionName        { get; set; }
            public string  SolutionDescription { get; set; }

            internal SolutionData() { }
        }
    }
}
