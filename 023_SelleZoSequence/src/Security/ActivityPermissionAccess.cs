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
        View = Read,
        Resubmit = 2,
        Execute = Resubmit,
        FullControl = 3,
        Modify = FullControl,
        // The designer's names; Undefined (no permission at all) makes the group permission
        // editor delete the permission.
        NoAccess = None,
        ReadWrite = Resubmit,
        Undefined = -1,
        // The studio's group permission pages (002).
        ReadOnly = Read,
        Write = Resubmit,
        ReadAndWrite = Resubmit,
    }
}
