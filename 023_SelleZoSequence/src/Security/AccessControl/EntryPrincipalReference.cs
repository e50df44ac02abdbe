namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The principal of a stored role assignment (RoleAssignment.Principal): its type with the user,
    /// group and role-in-group ids, so that the same principal can be given a role elsewhere.
    /// </summary>
    internal sealed class EntryPrincipalReference : PrincipalReference
    {
        private readonly RoleAssignmentEntry entry;

        internal EntryPrincipalReference(RoleAssignmentEntry entry)
        {
            this.entry = entry;
        }

        internal override RoleAssignmentEntry CreateEntry(Role role)
        {
            return new RoleAssignmentEntry
            {
                RoleInternalId = role.InternalId,
                Type = entry.Type,
                UserId = entry.UserId,
                GroupId = entry.GroupId,
                RoleInGroupId = entry.RoleInGroupId
            };
        }

        internal override bool Matches(RoleAssignmentEntry other)
        {
            return other.Type == entry.Type && other.UserId == entry.UserId && other.GroupId == entry.GroupId
                && other.RoleInGroupId == entry.RoleInGroupId;
        }

        public override bool Equals(object obj)
        {
            var other = obj as EntryPrincipalReference;
            return other != null && Matches(other.entry);
        }

        public override int GetHashCode()
        {
            return entry.Type.GetHashCode() ^ (entry.UserId ?? 0) ^ ((entry.GroupId ?? 0) << 8) ^ ((entry.RoleInGroupId ?? 0) << 16);
        }
    }
}
