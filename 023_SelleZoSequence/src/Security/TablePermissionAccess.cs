namespace SelleZo.Sequence.Security
{
    public enum TablePermissionAccess
    {
        None = 0,
        Read = 1,
        Write = 2,
    }
}
