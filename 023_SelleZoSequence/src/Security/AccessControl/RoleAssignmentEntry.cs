namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// A role bound to a user (or group) on a resource, as the access control data provider stores it.
    /// </summary>
    public class RoleAssignmentEntry
    {
        public long Id { get; set; }

        public int RoleInternalId { get; set; }

        public RoleAssignmentEntryType Type { get; set; }

        public int? UserId { get; set; }

        public int? GroupId { get; set; }

        public int? RoleInGroupId { get; set; }

        public long? AssignedByActivityInstanceId { get; set; }

        public int? AssignedByUserId { get; set; }
    }
}
