namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Someone a role can be bound to.
    /// </summary>
    public abstract class PrincipalReference
    {
        internal abstract RoleAssignmentEntry CreateEntry(Role role);

        internal abstract bool Matches(RoleAssignmentEntry entry);

        /// <summary>
        /// The principal a stored assignment names: a user, a group or everyone; null for the
        /// engine's own (dynamic role) entries.
        /// </summary>
        internal static PrincipalReference FromEntry(RoleAssignmentEntry entry)
        {
            switch (entry.Type)
            {
                case RoleAssignmentEntryType.User:
                    return entry.UserId.HasValue ? new UserPrincipalReference(entry.UserId.Value) : null;
                case RoleAssignmentEntryType.Group:
                case RoleAssignmentEntryType.GroupWithChildren:
                case RoleAssignmentEntryType.GroupCompositeRole:
                case RoleAssignmentEntryType.GroupWithChildrenCompositeRole:
                    return entry.GroupId.HasValue ? new GroupPrincipalReference(entry.GroupId.Value, GroupPrincipalReference.IncludesChildren(entry.Type), entry.RoleInGroupId) : null;
                case RoleAssignmentEntryType.Anonymous:
                    return new EveryonePrincipalReference();
                default:
                    return null;
            }
        }
    }
}
