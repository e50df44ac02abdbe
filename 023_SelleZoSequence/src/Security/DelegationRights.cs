namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// What a delegate may do in a workflow space of the user who delegated.
    /// </summary>
    public enum DelegationRights
    {
        None = 0,
        /// <summary>The delegate sees the process and its steps and acts on messages only.</summary>
        ViewProcessAndActivity = 1,
        AllowProcessAndInstance = 2,
    }
}
