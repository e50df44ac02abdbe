namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Adds roles the engine assigns by itself while checking (e.g. the recipients of a step).
    /// </summary>
    public interface IVirtualRoleProvider
    {
        void Populate(RoleCollection roles);
    }
}
