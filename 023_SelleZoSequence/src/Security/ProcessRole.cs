namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// The part a user plays in an activity that a permission is granted through: the one who
    /// created the instance (Creator, Requestor) or a recipient of the activity. NA: the permission
    /// is not granted through a role.
    /// </summary>
    public enum ProcessRole
    {
        None,
        Creator,
        Requestor,
        Recipient,
        NA,
    }
}
