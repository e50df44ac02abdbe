namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// One role assignment of a resource (ResourceSecurity.RoleAssignments): the stored entry and its id.
    /// </summary>
    public sealed class RoleAssignment
    {
        public RoleAssignment(RoleAssignmentEntry entry)
        {
            Entry = entry;
        }

        internal RoleAssignment(RoleAssignmentEntry entry, Role role)
            : this(entry)
        {
            Role = role;
        }

        public long Id
        {
            get { return Entry.Id; }
        }

        public RoleAssignmentEntry Entry { get; private set; }

        /// <summary>The role assigned; null when the resource's roles have none of the entry's id.</summary>
        public Role Role { get; private set; }

        /// <summary>Who holds the role: the user, group (with its children or role in it) or everyone of the entry.</summary>
        public PrincipalReference Principal
        {
            get { return new EntryPrincipalReference(Entry); }
        }
    }
}
