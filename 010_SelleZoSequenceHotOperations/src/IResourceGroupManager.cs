using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.HotOperations
{
  /// <summary>
  /// Represents a manager of resource groups of the Hot Operations solutions.
  /// </summary>
  public interface IResourceGroupManager
  {
    /// <summary>
    /// Gets the resource group with the specified id, throwing an exception if not found.
    /// </summary>
    /// <param name="resourceGroupId">The id of the resource group to return.</param>
    /// <returns>The found IResourceGroupInfo.</returns>
    ResourceGroup GetResource(int resourceGroupId);

    /// <summary>
    /// Gets the resource group info with the specified id, throwing an exception if not found.
    /// </summary>
    /// <param name="resourceGroupId">The id of the resource group to return.</param>
    /// <returns>The found ResourceGroupInfo.</returns>
    ResourceGroupInfo GetResourceInfo(int resourceGroupId);

    /// <summary>
    /// Gets the collection of resource groups children of the resource group with the specified id.
    /// </summary>
    /// <param name="groupId">The parent resource group of the resources to return.</param>
    IEnumerable<ResourceGroupInfo> GetResourcesInfo(int groupId);

    /// <summary>
    /// Gets the resource groups of the solution matching the role and userId.
    /// </summary>
    /// <param name="solutionId">The solution to seach resources.</param>
    /// <param name="roleName">The role of the resources to search.</param>
    /// <param name="userId">The user of the role to find</param>
    /// <returns>Return a collection of resources matching the criteria</returns>
    IEnumerable<ResourceGroupInfo> GetResourcesInfoByRole(Guid solutionId, string roleName, int userId);

    /// <summary>
    /// Gets if the user is member of any resource group.
    /// </summary>
    /// <param name="solutionId">The solution to search.</param>
    /// <param name="userId">The user to find</param>
    /// <returns>Return true if the user is member of any resource group.</returns>
    bool IsUserMemberOf(Guid solutionId, int userId);

    /// <summary>
    /// Gets if the user have a role assigned in a resource group.
    /// </summary>
    /// <param name="resourceGroupId">The resourceGroupId to search.</param>
    /// <param name="roleName">The role of the resources to search.</param>
    /// <param name="userId">The user to find</param>
    /// <returns>Return true if the user is member of any resource group.</returns>
    bool IsUserInRole(int resourceGroupId, string roleName, int userId);

    /// <summary>
    /// Gets if the user have a role assigned in any resource groups.
    /// </summary>
    /// <param name="solutionId">The solutionId to search.</param>
    /// <param name="roleName">The role of the resources to search.</param>
    /// <param name="userId">The user to find</param>
    /// <returns>Return true if the user is member of any resource group.</returns>
    bool IsUserInRole(Guid solutionId, string roleName, int userId);

    /// <summary>
    /// Gets if the user has the team leader role in any of the resource groups of the solution.
    /// </summary>
    /// <param name="solutionId">The solution to search.</param>
    /// <param name="resourceGroupId">The resource group to search.</param>
    /// <param name="userId">The user to find</param>
    /// <returns>Return true if the user is a team leader.</returns>
    bool IsUserTeamLeader(Guid solutionId, int resourceGroupId, int userId);

    /// <summary>
    /// Gets if the user has the operation manager role in any of the resource groups of the solution.
    /// </summary>
    /// <param name="solutionId">The solution to search.</param>
    /// <param name="groupId">The resource group to search.</param>
    /// <param name="userId">The user to find</param>
    /// <returns>Return true if the user is an operation manager.</returns>
    bool IsUserOperationMananger(Guid solutionId, int groupId, int userId);

  }
}
