namespace SelleZo.Sequence.HotOperations
{
  /// <summary>
  /// Represents a Role Names.
  /// </summary>
  public static class HotOperationRoles
  {
    /// <summary>
    /// Represent Operation Manager role for a space.
    /// </summary>
    public const string OperationManager = "HotOpsOperationManager";

    /// <summary>
    /// Represent a GroupManager roleName.
    /// </summary>
    public const string GroupManager = "HotOpsGroupManager";
  }
}
