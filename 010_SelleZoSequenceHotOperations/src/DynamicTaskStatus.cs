namespace SelleZo.Sequence.HotOperations
{
  /// <summary>
  /// Represents the status of a dynamic task proced by the user.  
  /// </summary>
  public enum DynamicTaskStatus : byte
  {
    /// <summary>
    /// The dynamic task is waiting for resources to allocate. 
    /// </summary>
    Pending = 0,

    /// <summary>
    /// The dynamic task was fetched by a resource user and is on work progress.
    /// </summary>
    Fetched = 1,

    /// <summary>
    /// The dynamic task was finished. It's not longer possible to modify any of these tasks.
    /// </summary>
    Completed = 2
  }
}
