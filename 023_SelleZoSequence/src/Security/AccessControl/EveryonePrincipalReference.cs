/*
 * Stands for everyone as a single principal whose assignments are stored with the Anonymous entry
 * type.
 */
namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Everyone: a role bound so is held by every user.
    /// </summary>
    public sealed class EveryonePrincipalReference : PrincipalReference
    {
        internal override RoleAssignmentEntry CreateEntry(Role role)
        {
            return new RoleAssignmentEntry { Type = RoleAssignmentEntryType.Anonymous, RoleInternalId = role.InternalId };
        }

        internal override bool Matches(RoleAssignmentEntry entry)
        {
            // Matches any Anonymous entry, whatever its other fields hold.
            return entry.Type == RoleAssignmentEntryType.Anonymous;
        }

        public override bool Equals(object obj)
        {
            // All instances are equal and share one hash code, so collections treat them as one.
            return obj is EveryonePrincipalReference;
        }

        public override int GetHashCode()
        {
            return typeof(EveryonePrincipalReference).GetHashCode();
        }
    }
}
