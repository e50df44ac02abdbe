using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.HotOperations.Utility;

namespace SelleZo.Sequence.HotOperations
{
    /// <summary>
    /// This class represents an access point to the Obs functionality.
    /// </summary>
    internal sealed class ObsResourceGroupManager : IResourceGroupManager
    {
        #region Fields

        /// <summary>
        /// IObsService
        /// </summary>
        private IObsService obsService = null;
        /// <summary>
        /// IObsService 3
        /// </summary>
        private IObsService3 obsService3 = null;
        /// <summary>
        /// IWorkflowDefinitionService
        /// </summary>
        private IWorkflowDefinitionService definitionService;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ObsResourceGroupManager class.
        /// </summary>
        /// <param name="provider">The IServiceProvider</param>
        public ObsResourceGroupManager(IServiceProvider provider)
        {
            // All three services are resolved once, here. A missing service shows up later as a
            // null member, not at construction.
            Guard.ArgumentNotNull("provider", provider);

            // The direct casts throw if a provider returns an object of another type.
            this.obsService = (IObsService)provider.GetService(typeof(IObsService));
            this.obsService3 = (IObsService3)provider.GetService(typeof(IObsService3));
            this.definitionService = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Walks the group tree depth first, with members sorted by display name. Each name is the
        /// parent path plus '/' and the group name, for example parent "/Ops" and child "Team" give
        /// "/Ops/Team".
        /// </summary>
        private static void LoadMembers(List<ResourceGroupInfo> groupInfos, Group group, string parentGroupPath)
        {
            // Only members that are groups are followed; other member kinds are skipped.
            foreach (Group item in group.Members.OfType<Group>().OrderBy(g => g.DisplayName))
            {
                groupInfos.Add(new ResourceGroupInfo { Id = item.GroupId, Name = parentGroupPath + '/' + item.DisplayName });
                LoadMembers(groupInfos, item, parentGroupPath + '/' + item.DisplayName);
            }
        }

        /// <summary>
        /// Checks if the current user is in role inside a group or not.
        /// </summary>
        /// <remarks>
        /// Calls the proper interface method of Obs service to check if the user is in the given role inside the resource group.
        /// <para>Checks only direct roles, it means the role should be directly assigned to the user for it to be found.</para>
        /// </remarks>
        /// <param name="resourceGroupId">Id of the resource group.</param>
        /// <param name="roleName">The name of the role in reference.</param>
        /// <param name="userId">The user id</param>
        /// <returns>True if the user has the role inside the resource group object. Otherwise returns false.</returns>
        private bool IsUserInRole(int resourceGroupId, string roleName, int userId)
        {
            return this.obsService3.IsUserInRoleInGroup(resourceGroupId, userId, roleName);
        }

        #endregion

        /// <summary>
        /// Gets the <see cref="ResourceGroup"/> object by its ID.
        /// </summary>
        /// <remarks>
        /// Simply creates a new instance of the one implementation.
        /// </remarks>
        /// <param name="resourceGroupId">The <see cref="ResourceGroup"/> object ID</param>
        /// <returns>A <see cref="ResourceGroup"/> object matching the ID.</returns>
        ResourceGroup IResourceGroupManager.GetResource(int resourceGroupId)
        {
            // No lookup is done, so an id that does not exist still yields an object.
            return new ObsResourceGroup{GroupId = resourceGroupId};
        }

        /// <summary>
        /// Gets the basic information about <see cref="ResourceGroup"/> object by its ID.
        /// </summary>
        /// <remarks>
        /// The method uses the Sqx IObsService to retrieve the  Group from the data source by the given ID.
        /// Then map.
        /// </remarks>
        /// <param name="resourceGroupId">The <see cref="ResourceGroup"/> object ID</param>
        /// <returns>A <see cref="ResourceGroupInfo"/> object matching the ID.</returns>
        ResourceGroupInfo IResourceGroupManager.GetResourceInfo(int resourceGroupId)
        {
            // The group is used without a null check, so an unknown id depends on what
            // GetGroupById does for it.
            var obsGroup = this.obsService.GetGroupById(resourceGroupId);
            return new ResourceGroupInfo { Id = obsGroup.GroupId, Name = obsGroup.DisplayName  };
        }

        /// <summary>
        /// See <see cref="IResourceGroupManager.GetResourcesInfo"/>
        /// </summary>
        IEnumerable<ResourceGroupInfo> IResourceGroupManager.GetResourcesInfo(int groupId)
        {
            // The subtree includes the requested group itself, so it is filtered out and only
            // descendants are returned.
            return this.obsService3.GetGroupObsSubTree(groupId).
                Where(group => group.GroupId != groupId).
                Select(group => new ResourceGroupInfo
                {
                    Id = group.GroupId,
                    Name = group.DisplayName,
                    Path = group.Path
                });
        }

        /// <summary>
        /// Gets the groups in the tree (solution master group) in which the current user has the given role. 
        /// </summary>
        /// <remarks>
        /// Calls the proper interface method of Obs service to get the groups inside the Solution's master group
        /// in which the user has the given role.
        /// </remarks>
        /// <param name="solutionId">The solution id.</param>
        /// <param name="roleName">The name of the role in reference.</param>
        /// <param name="userId">The user id</param>
        /// <returns>
        /// The information about the matching groups.
        /// </returns>
        IEnumerable<ResourceGroupInfo> IResourceGroupManager.GetResourcesInfoByRole(Guid solutionId, string roleName, int userId)
        {
            // Starts as an empty list, so a solution without a root group gives an empty result,
            // not null.
            IEnumerable<ResourceGroupInfo> GroupsInfo = new List<ResourceGroupInfo>();

            ResourceGroup groupRoot;
            if (this.TryGetSolutionRootGroup(solutionId, out groupRoot))
            {
                // The query is deferred, so the service is called when the result is enumerated.
                GroupsInfo = this.obsService3.GetGroupsInObsSubTreeByUserRole(groupRoot.Id, userId, roleName).Select(g => new ResourceGroupInfo
                {
                    Id = g.GroupId,
                    Name = g.DisplayName
                });
            }

            return GroupsInfo;
        }

        /// <summary>
        /// Checks if the current user is in the given role inside the given Resource Group.
        /// </summary>
        /// <param name="resourceGroupId">The Id of the group object.</param>
        /// <param name="roleName">The name of the role in reference.</param>
        /// <param name="userId">The user id</param>
        /// <returns>True if the user has the given role. Otherwise, False.</returns>
        bool IResourceGroupManager.IsUserInRole(int resourceGroupId, string roleName, int userId)
        {
            return this.IsUserInRole(resourceGroupId, roleName, userId);
        }

        /// <summary>
        /// Checks if the current user is member of any group in solution master group.
        /// </summary>
        /// <remarks>
        /// Calls the proper interface method of Obs service to check if the user is in any group inside the master resource group.
        /// </remarks>
        /// <param name="solutionId">The solution id.</param>
        /// <param name="userId">The user id</param>
        /// <returns>True if the user is found to belong to at least one group from the master tree group. Otherwise, False.</returns>
        bool IResourceGroupManager.IsUserMemberOf(Guid solutionId, int userId)
        {
            ResourceGroup groupRoot;
            // A solution that is not found, or has no root group, counts as "not a member".
            return this.TryGetSolutionRootGroup(solutionId, out groupRoot) ? this.obsService3.IsUserMemberInObsSubTree(groupRoot.Id, userId) : false;
        }

        /// <summary>
        /// Checks the given role the current user has in any group in the tree (solution master group). 
        /// </summary>
        /// <remarks>
        /// Calls the proper interface method of Obs service to check the given role
        /// the user has in any group inside th master resource group.
        /// </remarks>
        /// <param name="solutionId">The solution id.</param>
        /// <param name="roleName">The name of the role in reference.</param>
        /// <param name="userId">The user id</param>
        /// <returns>True if the user has the requested role in any group inside the master resource group. Othrwise, False.</returns>
        bool IResourceGroupManager.IsUserInRole(Guid solutionId, string roleName, int userId)
        {
            ResourceGroup groupRoot;
            // Same rule as above: with no root group the answer is false without calling the
            // service.
            return this.TryGetSolutionRootGroup(solutionId, out groupRoot) ? this.obsService3.IsUserInRoleInObsSubTree(groupRoot.Id, userId, roleName) : false;
        }

        /// <summary>
        /// Determines whether a user is a team leader or not for the given resource group.
        /// </summary>
        /// <remarks>
        /// Calls the proper interface method of Obs service to check the user is recognized as team leader for the given resource group.
        /// </remarks>
        /// <param name="solutionId">The solution id.</param>
        /// <param name="resourceGroupId">The resource group id.</param>
        /// <param name="userId">The user id</param>
        /// <returns>True if the user has team leader role for the resource group object. Otherwise returns false.</returns>
        bool IResourceGroupManager.IsUserTeamLeader(Guid solutionId, int resourceGroupId, int userId)
        {
            // Team leader means a direct role with this fixed name in the group. The solution id
            // is not used.
            return this.obsService3.IsUserInRoleInGroup(resourceGroupId, userId, "HotOpsGroupManager");
        }

        /// <summary>
        /// Determines whether a user is a site operation manager or not. For a given group.
        /// </summary>
        /// <param name="solutionId">The solution id.</param>
        /// <param name="groupId">The resource group id.</param>
        /// <param name="userId">The user id</param>
        /// <returns>True if the user has operation manager role for the resource group object. Otherwise returns false.</returns>
        bool IResourceGroupManager.IsUserOperationMananger(Guid solutionId, int groupId, int userId)
        {
            ResourceGroup groupRoot;
            // The check is made in the scope of the solution's root group, with a fixed role name.
            // With no root group the answer is false.
            return this.TryGetSolutionRootGroup(solutionId, out groupRoot) ? this.obsService3.IsUserInRoleForSolutionAndGroup(userId, groupId, groupRoot.Id, "HotOpsOperationManager") : false;
        }

        /// <summary>
        /// Succeeds only for a known solution that is a HotOperationSolution with a root resource
        /// group. In every other case the out value is null.
        /// </summary>
        private bool TryGetSolutionRootGroup(Guid solutionId, out ResourceGroup rootGroup)
        {
            rootGroup = null;
            Solution solution;

            if (this.definitionService.TryGetSolution(solutionId, out solution))
            {
                HotOperationSolution currentSolution = solution as HotOperationSolution;
                if (currentSolution != null && currentSolution.RootResourceGroup != null)
                {
                    rootGroup = currentSolution.RootResourceGroup;
                    return true;
                }
            }

            return false;
        }
    }
}
