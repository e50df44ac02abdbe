/*
 * Stands for one user by id, stored as a User entry; matching, equality and hashing use only the
 * user id.
 */
namespace SelleZo.Sequence.Security.AccessControl
{
    public sealed class UserPrincipalReference : PrincipalReference
    {
        public UserPrincipalReference(int userId)
        {
            UserId = userId;
        }

        public int UserId { get; private set; }

        internal override RoleAssignmentEntry CreateEntry(Role role)
        {
            return new RoleAssignmentEntry { UserId = UserId, Type = RoleAssignmentEntryType.User, RoleInternalId = role.InternalId };
        }

        internal override bool Matches(RoleAssignmentEntry entry)
        {
            // Both type and user id must match, so a group or everyone entry never matches, even
            // with the same number.
            return entry.Type == RoleAssignmentEntryType.User && entry.UserId == UserId;
        }

        public override bool Equals(object obj)
        {
            var other = obj as UserPrincipalReference;
            return other != null && other.UserId == UserId;
        }

        public override int GetHashCode()
        {
            return UserId;
        }
    }
}
