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

        public long Id
        {
            get { return Entry.Id; }
        }

        public RoleAssignmentEntry Entry { get; private set; }
    }
}
