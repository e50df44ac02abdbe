using System.Collections.Generic;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Data;

namespace SelleZo.Sequence.HotOperations
{
  /// <summary>
  /// Represents the result of the allocation rule execution.
  /// </summary>
  internal interface IPlanExecutionResult
  {
    /// <summary>
    /// Gets the list of groups allocated to this instance.
    /// </summary>
    ICollection<Group> Allocations { get; }


    /// <summary>
    /// Gets the master workflow instance that holds the dynamic task. 
    /// </summary>
    long MasterWorkflowInstanceId { get; }
  }
}
