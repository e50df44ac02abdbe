namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Someone a role can be bound to.
    /// </summary>
    public abstract class PrincipalReference
    {
        internal abstract RoleAssignmentEntry CreateEntry(Role role);

        internal abstract bool Matches(RoleAssignmentEntry entry);
    }
}
