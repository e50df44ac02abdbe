using System;
using System.Collections.Generic;
using System.Resources;
using SelleZo.Sequence.HotOperations.Operations;

namespace SelleZo.Sequence.HotOperations
{
  /// <summary>
  /// Represents the Hot Operations runtime service.
  /// </summary>
  public interface IHotOperationRuntime
  {
    /// <summary>
    /// Gets the <see cref="IResourceGroupManager"/> for the runtime.
    /// </summary>
    IResourceGroupManager ResourceGroupManager { get; }

    /// <summary>
    /// Gets the resources group allocated in the system.
    /// </summary>
    /// <param name="rootGroupId">The id of the root group in which find resources.</param>
    /// <returns>Return the collection of resources group allocated in the system. </returns>
    IEnumerable<ResourceGroupInfo> GetResourceGroups(int rootGroupId);

    /// <summary>
    /// Gets the <see cref="ResourceManager"/> for the Hot Operations runtime.
    /// </summary>
    ResourceManager ResourceManager { get; }

    /// <summary>
    /// Gets a <see cref="IHotOperationExecutor"/> used to execute the operations of the specified Hot Operation Solution.
    /// </summary>
    /// <param name="solutionId">The id of the Solution in which executes it's operations.</param>
    /// <returns>A IHotOperationExecutor for the solution.</returns>
    IHotOperationExecutor GetExecutor(Guid solutionId);

    /// <summary>
    /// Gets the <see cref="ResourceGroupMetadata"/> of a specific resource group.
    /// </summary>
    /// <param name="solutionId">The id of the Solution containing the resource group.</param>
    /// <param name="groupId">The groupId of the resource group </param>
    /// <returns>The <see cref="ResourceGroupMetadata"/> of the resource group.</returns>
    ResourceGroupMetadata GetResourceGroupMetadata(Guid solutionId, int groupId);
  }
}
