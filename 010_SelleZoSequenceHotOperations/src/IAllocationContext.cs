using System;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.HotOperations
{
  /// <summary>
  /// Represents a context services for evaluating group allocations.
  /// </summary>
  public interface IAllocationContext : IServiceProvider
  {
    /// <summary>
    /// Gets the RuntimeExpression used to evaluate the allocation expressions
    /// </summary>
    RuntimeExpression Runtime { get; }

    /// <summary>
    /// Gets a value that indicates whether the current evaluation should be stopped. 
    /// </summary>
    bool StopEvaluation { get; }

    /// <summary>
    /// Gets a GroupAllocations object, used to save the assigned users for this evaluation context.
    /// </summary>
    GroupAllocations Allocations { get; }
  }
}
