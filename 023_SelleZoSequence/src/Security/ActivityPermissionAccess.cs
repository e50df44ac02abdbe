namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Access to a workflow or step, ordered from least to most: callers compare with &lt; and &gt;.
    /// The organization-based and the role-based checks name the same levels differently.
    /// </summary>
    public enum ActivityPermissionAccess
    {
        None = 0,
        Read = 1,
        Resubmit = 2,
        FullControl = 3,
        // Undefined (no permission at all) makes the group permission
        // editor delete the permission.
        Undefined = -1,
    }
}
