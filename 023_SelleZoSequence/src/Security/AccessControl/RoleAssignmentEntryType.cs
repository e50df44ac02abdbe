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
        /// <summary>A group's members (GroupId).</summary>
        Group = 2,
        /// <summary>The group's members and those of the groups below it.</summary>
        GroupWithChildren = 3,
        /// <summary>The members of the group who hold a role in it (RoleInGroupId).</summary>
        GroupCompositeRole = 4,
        GroupWithChildrenCompositeRole = 5,
        /// <summary>Everyone.</summary>
        Anonymous = 6,
    }
}
