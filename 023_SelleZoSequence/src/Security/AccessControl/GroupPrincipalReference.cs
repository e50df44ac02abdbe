/*
 * Maps a group principal to one of four assignment entry types, chosen by whether child groups are
 * included and whether a role in group is required. It matches stored entries on type, group and
 * role in group.
 */
namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The members of a group, optionally with those of the groups below it, and optionally only
    /// those who hold a role in the group (a role in group id of null or -1 means any member).
    /// </summary>
    public sealed class GroupPrincipalReference : PrincipalReference
    {
        public GroupPrincipalReference(int groupId, bool includeChildren, int? roleInGroupId)
        {
            GroupId = groupId;
            IncludeChildren = includeChildren;
            // -1 is stored as null, so the two ways of saying any member compare equal.
            RoleInGroupId = roleInGroupId == -1 ? null : roleInGroupId;
        }

        public int GroupId { get; private set; }

        public bool IncludeChildren { get; private set; }

        public int? RoleInGroupId { get; private set; }

        private RoleAssignmentEntryType EntryType
        {
            get
            {
                // For example, group 5 with children and role in group -1 gives GroupWithChildren;
                // the same with role 3 gives GroupWithChildrenCompositeRole.
                if (RoleInGroupId.HasValue)
                    return IncludeChildren ? RoleAssignmentEntryType.GroupWithChildrenCompositeRole : RoleAssignmentEntryType.GroupCompositeRole;
                return IncludeChildren ? RoleAssignmentEntryType.GroupWithChildren : RoleAssignmentEntryType.Group;
            }
        }

        internal static bool IncludesChildren(RoleAssignmentEntryType type)
        {
            return type == RoleAssignmentEntryType.GroupWithChildren || type == RoleAssignmentEntryType.GroupWithChildrenCompositeRole;
        }

        internal override RoleAssignmentEntry CreateEntry(Role role)
        {
            return new RoleAssignmentEntry { GroupId = GroupId, RoleInGroupId = RoleInGroupId, Type = EntryType, RoleInternalId = role.InternalId };
        }

        internal override bool Matches(RoleAssignmentEntry entry)
        {
            // The entry's role in group gets the same -1 to null mapping before the comparison, so
            // a stored -1 matches a reference built with null.
            return entry.Type == EntryType && entry.GroupId == GroupId && (entry.RoleInGroupId == -1 ? null : entry.RoleInGroupId) == RoleInGroupId;
        }

        public override bool Equals(object obj)
        {
            var other = obj as GroupPrincipalReference;
            return other != null && other.GroupId == GroupId && other.IncludeChildren == IncludeChildren && other.RoleInGroupId == RoleInGroupId;
        }

        public override int GetHashCode()
        {
            // Hashing on GroupId alone stays consistent with Equals, since equal references always
            // share a group id.
            return GroupId;
        }
    }
}
