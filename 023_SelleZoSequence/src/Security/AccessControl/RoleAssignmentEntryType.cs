namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Who a stored role assignment binds the role to.
    /// </summary>
    public enum RoleAssignmentEntryType : byte
    {
        User = 0,
        /// <summary>A role the engine assigns itself while checking (virtual roles).</summary>
        CustomDynamicRole = 1,
    }
}
