namespace SelleZo.Sequence.Security
{
    public enum TablePermissionAccess
    {
        None = 0,
        Read = 1,
        Write = 2,
        // The designer's names for the same levels.
        NoAccess = None,
        View = Read,
        Update = Write,
        Modify = Write,
        Edit = Write,
        UpdateAccess = Write,
        AdvancedAccess = Write,
        All = Write,
        FullControl = Write,
        Select = Read,
        Execute = Write,
        Manage = Write,
        Administration = Write,
        // The studio's names (002): no access, reading, and the levels that write (data entry, editing, adding).
        Disable = None,
        Reader = Read,
        ReadWrite = Write,
        DataEntry = Write,
        Editor = Write,
        DirectEdit = Write,
        Add = Write,
        // The data streams designer's (035) name for the writing level.
        Full = Write,
    }
}
